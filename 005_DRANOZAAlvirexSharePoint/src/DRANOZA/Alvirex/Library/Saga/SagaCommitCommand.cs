/*
 * Declares the Commit command through its attribute, which gives a name, a one-line summary and
 * usage text. The operation to commit is taken as the single string Args.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.Library.Saga
{
    [Command("Commit", "Commits an opertaion. ",
        @"
Commits an opertaion against an organization
Usage Commit [operation]
Where 
    'Operation' is the name of the operation to execute.
To get a list of valid operations enter 'Commit' without arguments.
Note that many opertaions require a valid connection. 
Use 'Connect' to connect to an organization before trying to roll back the operation.

")]
    public class SagaCommitCommand
    {
        [CommandArgument(true)]
        public string Args { get; set; }

        /// <summary>
        /// Returns an empty string, so the only usage text is the attribute's.
        /// </summary>
        public string GetHelp()
        {
            return "";
        }
    }
}
