using DRANOZA.Alvirex.Library.Services;

namespace DRANOZA.Alvirex.Library.Commands
{
    public class ParnianProcessEvent
    {
        /// <summary>
        /// Gets or sets the process.
        /// </summary>
        /// <value>The process.</value>
        public IAlvirexProcess Process { get; set; }

        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        /// <value>The event.</value>
        public EventType Event { get; set; }

        /// <summary>
        /// Codes are explicit and out of order: Deactivated (1010) sits below Activated (1011), so
        /// match exact values, not ranges.
        /// </summary>
        public enum EventType
        {
            NewProcess = 1001 ,
            Activated = 1011 ,
            Deactivated = 1010 ,
            ActivationFailed = 1012,
            LicenseFailed = 1013,

        }

    }
}
