namespace DRANOZA.Alvirex.Commands
{
    /// <summary>
    /// Has no members and does not derive from Command.
    /// </summary>
    public class HelloWorldCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelloWorldCommand"/> class.
        /// </summary>
        public HelloWorldCommand()
        {
        }
    }
}
