/*
 * Declares the console commands Status, Run, Commit, RollBack and Verify. Each is a class whose
 * Command attribute carries the command name, short text and help text. Each has a GetHelp that
 * returns an empty string. The saga commands expose an Args property marked with
 * CommandArgument(true); Run also has O for the organization.
 */
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.CRM2016.Messages
{
    /// <summary>
    /// Console command for the Status CLI command.
    /// </summary>
    [Command(Type="Status"
            ,ShortText = "Displays status report about curren installation."
            ,Help="Help of Status ")]
    public class StatusCommmand
    {
        /// <summary>
        /// Return help information for the Status command.
        /// </summary>
        /// <returns>The help string.</returns>
        public static string GetHelp()
        {
            // Returns an empty string, so any help text comes only from the attribute.
            string strings = "";

            return strings;
        }
    }

    /// <summary>
    /// Run takes an operation name and, with /o, an organization; per its help, "Run" with no
    /// arguments lists the valid operations.
    /// </summary>
    [Command(Type="Run"
            ,ShortText = "Runs an opertaion. Usage Run operation /o organization"
            ,Help = @"
Runs an opertaion against an organization
Usage Run [operation] /o [Organization]
Where 
    'Operation' is the name of the operation to execute.
    'Organization' is the name of the organization for the operation.
To get a list of valid operations enter 'Run ' without arguments.
")]
    internal class SagaCommand
    {
        /// <summary>
        /// Holds the command's argument text, which by the usage in Help is the operation name.
        /// </summary>
        [CommandArgument(true)]
        public string Args { get; set; }

        /// <summary>The organization given with /o.</summary>
        public string O { get; set; }

        public string GetHelp()
        {
            // Empty, like every GetHelp in this file.
            string strings = "";

            return strings;
        }
    }
    /// <summary>
    /// Commit takes only an operation name; its help says a connection made with Connect is often
    /// needed first.
    /// </summary>
    [Command(Type = "Commit"
            , ShortText = "Commits an opertaion. "
            , Help = @"
Commits an opertaion against an organization
Usage Commit [operation]
Where 
    'Operation' is the name of the operation to execute.
To get a list of valid operations enter 'Commit' without arguments.
Note that many opertaions require a valid connection. 
Use 'Connect' to connect to an organization before trying to roll back the operation.

")]
    internal class SagaCommitCommand
    {
        /// <summary>
        /// Operation name for the commit, as in the usage text.
        /// </summary>
        [CommandArgument(true)]
        public string Args { get; set; }

        public string GetHelp()
        {
            string strings = "";

            return strings;
        }
    }

    /// <summary>
    /// RollBack takes only an operation name and has no organization property.
    /// </summary>
    [Command(Type = "RollBack"
            , ShortText = "Roll back an opertaion. "
            , Help = @"
Rolls back an opertaion 
Usage RollBack [operation] 
Where 
    'Operation' is the name of the operation to execute.
To get a list of valid operations enter 'Run ' without arguments.
Note that many opertaions require a valid connection. 
Use 'Connect' to connect to an organization before trying to roll back the operation.
")]
    internal class SagaRollBackCommand
    {
        /// <summary>
        /// Operation name to roll back.
        /// </summary>
        [CommandArgument(true)]
        public string Args { get; set; }

        public string GetHelp()
        {
            string strings = "";

            return strings;
        }
    }

    /// <summary>
    /// Verify checks that an operation has already been committed; it takes the operation name
    /// only.
    /// </summary>
    [Command(Type = "Verify"
            , ShortText = "Verifues an opertaion. "
            , Help = @"
Verfiy that an opertaion has already been successfully commited.
Usage Verify [operation]
Where 
    'Operation' is the name of the operation to execute.
To get a list of valid operations enter 'Verify ' without arguments.
")]
    internal class SagaVerifyCommand
    {
        /// <summary>
        /// Operation name to verify.
        /// </summary>
        [CommandArgument(true)]
        public string Args { get; set; }

        public string GetHelp()
        {
            string strings = "";

            return strings;
        }
    }

}
