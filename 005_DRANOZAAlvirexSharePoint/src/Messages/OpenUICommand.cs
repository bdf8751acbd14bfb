/*
 * Marks this class as a command through the attribute's parameterless form; it has no properties.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command]
    class OpenUICommand
    {
        public OpenUICommand()
        {
        }
    }
}
