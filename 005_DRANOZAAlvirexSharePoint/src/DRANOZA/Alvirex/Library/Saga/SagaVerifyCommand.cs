/*
 * Declares the Verify command, which checks that an operation was already committed. The operation
 * name arrives as the single string Args.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.Library.Saga
{
    [Command("Verify", "Verifies an opertaion. ",
        @"
Verfiy that an opertaion has already been successfully commited.
Usage Verify [operation]
Where 
    'Operation' is the name of the operation to execute.
To get a list of valid operations enter 'Verify ' without arguments.
")]
    class SagaVerifyCommand
    {
        [CommandArgument(true)]
        public string Args { get; set; }

        /// <summary>
        /// Returns an empty string; the attribute holds the usage text.
        /// </summary>
        public string GetHelp()
        {
            return "";
        }
    }
}
