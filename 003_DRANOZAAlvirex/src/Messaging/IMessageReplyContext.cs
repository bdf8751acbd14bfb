/*
 * Declares reply handling for messages. Callers register a typed callback for a reply, and the
 * internal side binds to a parent context and stores the reply value.
 */
using System;
using DRANOZA.Alvirex.Misc;

namespace DRANOZA.Alvirex.Messaging
{
    public interface IMessageReplyContext
    {
        /// <summary>
        /// Returns an IMessageContext, so registration can be chained.
        /// </summary>
        IMessageContext OnResult<T>(Action<T> action);
    }

    internal interface IMessageReplyContextInternal : IMessageReplyContext
    {
        IMessageReplyContextInternal Initialize(IMessageContext parent);
        void SetReply(object value);
    }


    public delegate void MessagePublish(object sender, IMessageContext context);

    public enum SendAlgorithm
    {
        Sequential
    }
}
