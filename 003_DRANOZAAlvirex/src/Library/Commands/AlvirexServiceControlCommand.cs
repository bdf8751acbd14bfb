namespace DRANOZA.Alvirex.Library.Commands
{
    /// <summary>
    /// Until set, CommandName is null and FromProcessId is 0.
    /// </summary>
    public class ParnianServiceControlCommand 
    {
        /// <summary>
        /// Gets or sets the name of the command.
        /// </summary>
        /// <value>The name of the command.</value>
        public string CommandName { get; set; }

        /// <summary>
        /// Gets or sets from process id.
        /// </summary>
        /// <value>From process id.</value>
        public int FromProcessId { get; set; }
    }
}
