using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Messaging;

namespace DRANOZA.Parnian.Tests.SharePoint
{
    /// <summary>A command as the console hands it to its handler.</summary>
    class Msg<T> : IMessageContext<T>
    {
        readonly T _message;
        public object Replied;
        public Msg(T message) { _message = message; }
        public T GetMessage() => _message;
        object IMessageContext.GetMessage() => _message;
        public IPropertyBag Properties => null;
        public IMessageReplyContext ReplyContext => null;
        public IMessageBus Bus => null;
        public void Reply(object value) { Replied = value; }
        public TR GetReply<TR>() => (TR)Replied;

        public static object Send(object handler, T message)
        {
            var ctx = new Msg<T>(message);
            ((IMessageHandler<T>)handler).Handle(ctx);
            return ctx.Replied;
        }
    }
}
