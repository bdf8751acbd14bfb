/*
 * Declares a class that carries a command attribute but has no members.
 */
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Library.Commands
{
    [DRANOZA.Alvirex.Attributes.Command(null, "List Processes", null)]
    internal class ListActiveProcessesCommand
    {
    }
}
