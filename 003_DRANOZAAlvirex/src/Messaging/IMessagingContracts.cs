using System;
using System.Collections.Generic;
using System.Threading;
using DRANOZA.Alvirex.Collections;

namespace DRANOZA.Alvirex.Messaging
{
    /// <summary>
    /// A message on its way through the bus, with its properties and reply.
    /// </summary>
    public interface IMessageContext
    {
        IPropertyBag Properties { get; }
        IMessageReplyContext ReplyContext { get; }
        IMessageBus Bus { get; }
        object GetMessage();
        void Reply(object value);
        T GetReply<T>();
    }

    /// <summary>
    /// Marker of the handlers the bus resolves by IMessageHandler&lt;T&gt;.
    /// </summary>
    public interface IMessageHandler { }

    public interface IMessageSendContext { }

    public interface IBusSubscriptionNet20
    {
        Action<IMessageContext> Invoke { get; set; }
        FuncNet20<IMessageContext, bool> Selector { get; set; }
    }

    public interface IBusSubscriptionCollection
    {
        List<IBusSubscriptionNet20> GetSubscriptions(IMessageContext context);
        void Add(IBusSubscriptionNet20 subscription);
        void Remove(IBusSubscriptionNet20 subscription);
    }

    public interface IMessageBus
    {
        IMessageContext Send(object message, Action<IMessageContext> configure = null);
        TaskNet20<IMessageContext> SendAsync(object message, Action<IMessageContext> configure = null);
        IBusSubscriptionNet20 Subscribe(Action<IBusSubscriptionNet20> configure);
        void UnSubscribe(IBusSubscriptionNet20 subscription);
        event MessagePublish OnMessagePublish;
    }
}
