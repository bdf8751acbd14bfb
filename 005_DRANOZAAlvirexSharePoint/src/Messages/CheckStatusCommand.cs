/*
 * Marks this class as the CheckStatus command, with an empty description and no arguments.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command("CheckStatus", "")]
    class CheckStatusCommand
    {
        public CheckStatusCommand()
        {
        }
    }
}
