using DRANOZA.Alvirex.Misc;

namespace DRANOZA.Alvirex.Messaging
{
    /// <summary>
    /// Each application or service contains a message processor, all many to one messages can be communicated here
    /// </summary>
    public interface IMessageHandler<T> : IMessageHandler
    {
        /// <summary>
        /// Receives the typed message context; the message is read through GetMessage.
        /// </summary>
        void Handle(IMessageContext<T> context);
    }
}
