/*
 * Wraps each supplied action in a task made by TaskNet20.Create, whose body runs the action
 * against the message and returns true, and keeps these tasks in a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DRANOZA.Alvirex.Messaging.Implementations.Net20
{
    class MessageSendContext : IMessageSendContext
    {
        List<TaskNet20<bool>> _tasks = new List<TaskNet20<bool>>();
        IMessageContext _message;
        public MessageSendContext(IMessageContext message, Action<IMessageContext>[] actions)
        {
            _tasks = actions.Select(m => TaskNet20.Create((x) => { m(x); return true; }, message)).ToList();
        }
    }
}
