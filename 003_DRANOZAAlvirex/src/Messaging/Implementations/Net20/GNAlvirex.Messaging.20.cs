/*
 * Dispatches a message object to handlers resolved from the dependency container and to filtered
 * runtime subscriptions, carrying it in a property-bag context. A send builds a base context for
 * the message, runs the caller's configure callback on a typed clone, and then collects one action
 * for each resolved handler followed by one for each matching subscription. The actions run in
 * that order on the calling thread (or on a TaskNet20 for SendAsync), and OnMessagePublish fires
 * afterwards. The subscription list is shared across threads and guarded by a lock on the list
 * itself.
 */
using DRANOZA.Alvirex.Bus;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Collections.Implementations.Net20;
using DRANOZA.Alvirex.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;


#pragma warning disable 

namespace DRANOZA.Alvirex.Messaging.Implementations.Net20
{
    /// <summary>
    /// Pairs a callback with an optional filter; a null Selector makes the subscription match every
    /// message in GetSubscriptions.
    /// </summary>
    class BusSubscription:IBusSubscriptionNet20
    {
        Action<IMessageContext> invoke;
        public Action<IMessageContext> Invoke { get => invoke; set => invoke=value; }

        FuncNet20<IMessageContext, bool> selector;
        public FuncNet20<IMessageContext, bool> Selector { get => selector; set => selector=value; }
    }
}

namespace DRANOZA.Alvirex.Messaging.Implementations.Net20
{
    class BusSubscriptionCollection : IBusSubscriptionCollection
    {
        List<IBusSubscriptionNet20> _Subscriptions = new List<IBusSubscriptionNet20>();

        // Methods
        public List<IBusSubscriptionNet20> GetSubscriptions(IMessageContext context)
        {
            // The filter runs under the lock, and ToList returns a snapshot, so callers can invoke
            // the matched callbacks without holding the lock while Add or Remove change the list.
            lock (_Subscriptions)
            return this._Subscriptions.Where<IBusSubscriptionNet20>((x) =>
            {
                return (x.Selector == null || x.Selector(context));
            }).ToList<IBusSubscriptionNet20>();
        }

        public void Add(IBusSubscriptionNet20 subscription)
        {
            // Duplicates are allowed, and List.Remove takes out only the first occurrence of a
            // subscription.
            lock(_Subscriptions)
            this._Subscriptions.Add(subscription);
        }
        public void Remove(IBusSubscriptionNet20 subscription)
        {
            lock (_Subscriptions)
                this._Subscriptions.Remove(subscription);
        }
    }
}

namespace DRANOZA.Alvirex.Messaging.Implementations.Net20
{
    public class SendContext
    {
    }
    public class MessageBusNet20 : IMessageBus
    {
        protected static readonly ILogger log = GNExtensions.GetLogger(typeof(MessageBusNet20));
        ObjectCollection m_Properties;
        BusSubscriptionCollection _subscriptions1 = new BusSubscriptionCollection();
        public MessageBusNet20()
        {
            m_Properties = new ObjectCollection();
        }

        protected IMessageSendContext _SendAsync(object message, Action<IMessageContext> configure = null)
        {
            var pipe = new List<Action<IMessageContext>>();
            // Clone with the runtime type yields a MessageContextNet20<T> for that type; a null
            // message throws here, at message.GetType().
            var result = new MessageContextNet20((object)message, this).Clone(message.GetType());
            if (configure != null) configure(result);

            var handlerType = typeof(IMessageHandler<>).MakeGenericType(message.GetType());
            var handlers = GlobalContextNet20.Current.Resolver.ResolveAll(handlerType, null, false, null);
            foreach (var handler in handlers)
            {
                var methodDef = handler.GetType().GetMethod("Handle", BindingFlags.Instance | BindingFlags.Public);
                pipe.Add((x) =>
                {
                    methodDef?.Invoke(handler, new[] { x });
                });
            }
            pipe.AddRange(_subscriptions1.GetSubscriptions(result).Select(x => x.Invoke).ToList());

            // The actions are only wrapped, not run, and OnMessagePublish below fires before any
            // of them execute.
            var m = new MessageSendContext(result, pipe.ToArray());

            if (OnMessagePublish != null)
            {
                OnMessagePublish(this, result);
            }
            return m;
        }
        public IMessageContext _Send(object message, Action<IMessageContext> configure = null)
        {
            var actions = new List<Action<IMessageContext>>();
            // For a message of runtime type Order, the context passed to configure and to every
            // action is a MessageContextNet20<Order> holding a copy of the base context's
            // properties.
            var result = new MessageContextNet20((object)message, this).Clone(message.GetType());

            if (configure != null) configure(result);

            var handlerType = typeof(IMessageHandler<>).MakeGenericType(message.GetType());
            var handlers = GlobalContextNet20.Current.Resolver.ResolveAll(handlerType, null, false, null);
            foreach (var handler in handlers)
            {
                // A handler method is chosen only if it is named Handle, is public, and has
                // exactly one parameter that accepts the cloned context; handlers without one are
                // skipped.
                var methodDef = handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(x => x.Name == "Handle" && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsAssignableFrom(result.GetType()))
                    .FirstOrDefault();
                if (methodDef != null)
                    actions.Add((x) =>
                    {
                        // MethodInfo.Invoke wraps a handler's exception in
                        // TargetInvocationException, which stops the remaining actions and skips
                        // OnMessagePublish.
                        methodDef?.Invoke(handler, new[] { x });
                    });
            }

            // Subscriptions are matched against the already configured context, so values set by
            // configure can influence a Selector.
            actions.AddRange(_subscriptions1.GetSubscriptions(result).Select(x => x.Invoke).ToList());
            // The full action list goes into the context's property bag, marked non-persistable,
            // before any action runs, so it is already present while handlers execute.
            result.Properties.Get<List<Action<IMessageContext>>>(setting: (x) =>
            {
                x.Construtor = () => actions;
                x.IsPersistable = false;
                x.Operation = GetOperations.Set;
            });


            foreach (var item in actions)
            {
                item?.Invoke(result);
            }


            if (OnMessagePublish != null)
            {
                OnMessagePublish(this, result);
            }

            return result;
        }

        public IMessageContext Send(object message, Action<IMessageContext> configure = null)
        {
            return _Send(message, configure);
        }
        public IMessageContext Send<T>(T message, Action<IMessageContext<T>> configure = null)
        {
            // The wrapper casts with as, so configure receives null if the context does not
            // implement IMessageContext<T>.
            return _Send(message, configure: x =>
            {
                if (configure != null)
                {
                    configure.Invoke(x as IMessageContext<T>);
                }
            });
        }

        public event MessagePublish OnMessagePublish;

        public IBusSubscriptionNet20 Subscribe(Action<IBusSubscriptionNet20> configure)
        {
            BusSubscription subscription = new BusSubscription();
            // Configure runs before the subscription is added, so it is never matched
            // half-configured; a null configure throws before anything is added.
            configure(subscription);
            _subscriptions1.Add(subscription);
            return subscription;

        }

        public void UnSubscribe(IBusSubscriptionNet20 subscription)
        {
            _subscriptions1.Remove(subscription);
        }

        public TaskNet20<IMessageContext> SendAsync(object message, Action<IMessageContext> configure = null)
        {
            return TaskNet20.StartNew(() =>
           {
               // The whole send, including handler resolution and OnMessagePublish, runs on the
               // task rather than on the caller's thread.
               return this._Send(message, configure);
           });
        }
    }
}

namespace DRANOZA.Alvirex.Messaging.Implementations.Net20
{
    public class MessageContextNet20 : IMessageContext
    {
        public const string MESSAGE_TAG = "$Message";
        public const string REPLY_CONTEXT_TAG = "$ReplyContext";
        public const string REPLY_TAG = "$Reply";


        [Newtonsoft.Json.JsonProperty("Properties")]
        ObjectCollection m_Properties;

        public MessageContextNet20() : this(null)
        {
        }
        public string this[String index]
        {
            get
            {
                return "ROBIN";
            }
        }
        public MessageContextNet20(object msg) : this(msg, null)
        {
        }
        public MessageContextNet20(object msg, IMessageBus bus)
        {
            this.m_Properties = new ObjectCollection();
            // Without an explicit bus, the context falls back to the global context's bus.
            this.Bus = bus ?? GlobalContextNet20.Current.Bus;

            if (msg != null) SetMessage(msg);
        }

        internal IMessageReplyContextInternal ReplyContext
        {
            get
            {
                // The reply context is resolved and initialized on first access and cached under
                // REPLY_CONTEXT_TAG, so later reads return the same instance.
                return m_Properties.GetOrAdd<IMessageReplyContextInternal>(REPLY_CONTEXT_TAG,
                    (x) =>
                    {
                        return (IMessageReplyContextInternal)GlobalContextNet20.Current.Resolver.Resolve<IMessageReplyContextInternal>().Initialize(this);
                    });
            }
            set
            {
            }
        }
        IMessageReplyContext IMessageContext.ReplyContext
        {
            get
            {
                return this.ReplyContext;
            }

        }
        IMessageBus m_Bus;
        public IMessageBus Bus { get => m_Bus; private set => m_Bus = value; }

        public object GetMessageObject()
        {
            return GetMessage();
        }
        public object GetMessage()
        {
            return this.m_Properties.GetFirst<object>(MESSAGE_TAG);
        }

        public T GetMessage<T>()
        {
            return this.m_Properties.GetFirst<T>(MESSAGE_TAG);
        }
        public Type GetMessageType()
        {
            // Returns null when no message is stored, rather than throwing.
            return this.GetMessage() != null ? this.GetMessage().GetType() : null;
        }

        public void SetMessage(object message)
        {
            // The Set operation with a constructor returning the message replaces any message
            // already stored under MESSAGE_TAG, and the entry is marked persistable.
            this.m_Properties.Get<object>(MESSAGE_TAG, setuo =>
            {
                setuo.IsPersistable = true;
                setuo.Operation = GetOperations.Set;
                setuo.Construtor = () => message;
            });
        }

        public void Reply(object value)
        {
            // The reply is stored in this context's bag first, then forwarded to the reply
            // context, which is created here if it does not exist yet.
            m_Properties.Update<object>(REPLY_TAG, value);
            ReplyContext.SetReply(value);
        }
        public T GetReply<T>()
        {
            return this.m_Properties.Get<T>(REPLY_TAG);
        }
        public IMessageContext Clone(Type messageType = null, IMessageBus bus = null)
        {
            MessageContextNet20 result;

            // The generic subtype is built by reflection; its constructor does not store the
            // message, which reaches the clone through the property collection copied below.
            if (messageType != null)
                result = Activator.CreateInstance(typeof(MessageContextNet20<>).MakeGenericType(messageType), new object[] { GetMessage() }) as MessageContextNet20;
            else result = new MessageContextNet20(GetMessage());

            if (result == null) throw new InvalidOperationException(string.Format("Invalid cast. Failed to instantiate a new MessageContext for this message type:{0}", messageType));
            // The clone's property collection replaces whatever the constructor created, so
            // message, reply and other entries all come from this context.
            result.m_Properties = this.m_Properties.Clone(null) as ObjectCollection;
            result.Bus = bus ?? this.Bus;

            return result;
        }
        public IMessageContext<T> Clone<T>(IMessageBus bus)
        {
            // Returns null when the clone does not implement IMessageContext<T>.
            return this.Clone(typeof(T), bus) as IMessageContext<T>;
        }


        // Properties
        [Newtonsoft.Json.JsonIgnore]
        public IPropertyBag Properties
        {
            get
            {
                return m_Properties;
            }
        }
    }



    /// <summary>
    /// The typed variant used by Clone; GetMessage reads the stored message as T.
    /// </summary>
    internal class MessageContextNet20<T> : MessageContextNet20, IMessageContext<T>, IMessageContext
    {
        public MessageContextNet20(object value)
        {

        }

        public T GetMessage()
        {
            return this.GetMessage<T>();
        }
    }

}
