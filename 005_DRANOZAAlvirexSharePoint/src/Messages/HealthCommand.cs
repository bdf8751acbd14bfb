/*
 * Marks this class as the Health command, with an empty description and no properties or
 * arguments.
 */
using DRANOZA.Alvirex.Attributes;
using System.Xml.Xsl;
using DRANOZA.Alvirex.SharePoint.BeldeTo;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command("Health", "")]
    class HealthCommand
    {
        public HealthCommand()
        {
        }
    }
}
