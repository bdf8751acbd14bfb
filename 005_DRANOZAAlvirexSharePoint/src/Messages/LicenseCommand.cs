/*
 * Marks this class as a command that carries a Create flag and a File string.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command]
    class LicenseCommand
    {
        public bool Create { get; set; }

        public string File { get; set; }
    }
}
