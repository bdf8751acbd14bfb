using DRANOZA.Alvirex.Messages;
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.Managers;
using DRANOZA.Alvirex.Utilities;
using DRANOZA.Library.Utilities;
using System.Xml.Xsl;
using DRANOZA.Alvirex.SharePoint.Localization;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using DRANOZA.Alvirex.Messages.Trans;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    /// <summary>
    /// Declared as "TransStatus", a different name from the class name. Its help text is empty and
    /// it declares no arguments.
    /// </summary>
    [Command("TransStatus", "")]
    public class TranslationStatusCommand
    {
        public TranslationStatusCommand()
        {
        }
    }
}
