using DRANOZA.Alvirex.Library.Controls;
namespace DRANOZA.Alvirex.Library.Commands
{
    /// <summary>
    /// Carries the notification form and the object that raised the click.
    /// </summary>
    public class NotificationWindowClickedEvent
    {
        /// <summary>
        /// Gets or sets the form.
        /// </summary>
        /// <value>The form.</value>
        public NotificationForm Form { get; set; }
        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        /// <value>The sender.</value>
        public object Sender { get; set; }
    }
}
