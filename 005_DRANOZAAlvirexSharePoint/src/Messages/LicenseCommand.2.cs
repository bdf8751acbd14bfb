/*
 * Holds a Create flag and a File string as a command's message data.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command(null, "", null)]
    internal class LicenseCommand
    {
        public bool Create { get; set; }
        public string File { get; set; }
    }
}
