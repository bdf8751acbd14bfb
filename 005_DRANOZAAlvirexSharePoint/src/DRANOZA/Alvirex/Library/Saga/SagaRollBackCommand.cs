/*
 * Declares the RollBack command through its attribute, which gives its name, summary and usage
 * text. The operation to roll back arrives as the string Args.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.Library.Saga
{
    [Command("RollBack", "Roll back an opertaion. ",
        @"
Rolls back an opertaion 
Usage RollBack [operation] 
Where 
    'Operation' is the name of the operation to execute.
To get a list of valid operations enter 'Run ' without arguments.
Note that many opertaions require a valid connection. 
Use 'Connect' to connect to an organization before trying to roll back the operation.
")]
    class SagaRollBackCommand
    {
        /// <summary>
        /// The class has no access modifier, so it is internal to its assembly, unlike the public
        /// Commit command.
        /// </summary>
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
