/*
 * Command message registered under the name "Deploy", whose only data is the Build flag.
 */
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.Messaging;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command("Deploy")]
    public class InstallCommand : ICommand
    {
        public bool Build { get; set; }
    }
}
