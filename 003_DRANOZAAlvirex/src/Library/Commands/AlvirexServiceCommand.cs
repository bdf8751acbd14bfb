using DRANOZA.Alvirex.CommandParser.Implementations;

namespace DRANOZA.Alvirex.Library.Commands
{
    public class AlvirexServiceCommand : CommandType
    {
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public ActionTypes Action { get; set; }

        /// <summary>
        /// Action Type of AlvirexServiceCommand
        /// </summary>
        public enum ActionTypes
        {
            /// <summary>
            /// Install is 0, so a command whose Action was never set means Install.
            /// </summary>
            Install = 0,
            UnInstall = 1,
            Start = 2,
            Stop = 3
        }
    }
}
