using DRANOZA.Alvirex.Messages;
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.Managers;
using DRANOZA.Alvirex.Utilities;
using DRANOZA.Library.Utilities;
using System.Xml.Xsl;
using DRANOZA.Alvirex.SharePoint.BeldeTo;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    /// <summary>
    /// Registered as "Health" with empty help text. The command declares no arguments.
    /// </summary>
    [Command("Health", "")]
    class HealthCommand
    {
        public HealthCommand()
        {
        }
    }
}
