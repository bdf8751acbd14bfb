/*
 * Holds the reply callback for a parent message context: Initialize records the parent, OnResult
 * stores a wrapped typed callback, and SetReply passes a value to it.
 */
using System;

namespace DRANOZA.Alvirex.Messaging.Implementations.Net20
{
    class MessageReplyContext : IMessageReplyContextInternal
    {
        IMessageContext m_context;
        public IMessageReplyContextInternal Initialize(IMessageContext parent)
        {
            m_context = parent;
            return this;
        }
        Action<object> m_action;
        public IMessageContext OnResult<T>(Action<T> action)
        {
            if (action != null)
                m_action = new Action<object>(x => {
                    try
                    {
                        T value = (T)x;
                        action(value);
                    }
                    catch { }
                });
            else
                m_action = null;
            return m_context;
        }
        public void SetReply(object value)
        {
            if (m_action != null)
                m_action(value);
        }
    }
}
