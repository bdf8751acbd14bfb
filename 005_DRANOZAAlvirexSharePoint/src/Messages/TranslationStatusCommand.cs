/*
 * Marks this public class as the TransStatus command, with an empty description; it declares no
 * properties, so the command takes no input.
 */
using DRANOZA.Alvirex.Attributes;
using System.Xml.Xsl;
using DRANOZA.Alvirex.SharePoint.Localization;
using DRANOZA.Alvirex.SharePoint.BeldeTo;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command("TransStatus", "")]
    public class TranslationStatusCommand
    {
        public TranslationStatusCommand()
        {
        }
    }
}
