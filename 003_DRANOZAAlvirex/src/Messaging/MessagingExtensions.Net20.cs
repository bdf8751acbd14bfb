/*
 * Adds GetSendOptions, which fetches the SendOptions kept under the "$sendoptions" key of a
 * context's properties, giving a SendOptions constructor, the Get operation and persistence
 * switched off.
 */
using DRANOZA.Alvirex.Messaging.Implementations;
using DRANOZA.Alvirex.Collections;

namespace DRANOZA.Alvirex.Messaging
{
    public static class MessagingExtensionsNet20
    {
        public static SendOptions GetSendOptions(this IMessageContext context)
        {
            return context.Properties.Get <SendOptions>("$sendoptions", x=>
            {
                x.Construtor = () => new SendOptions();
                x.IsPersistable = false;
                x.Operation = GetOperations.Get;
            });
        }
    }
}
