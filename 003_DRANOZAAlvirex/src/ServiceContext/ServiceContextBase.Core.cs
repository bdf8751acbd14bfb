using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using DRANOZA.Alvirex.Messaging;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// Root of the service contexts. Each context type is created once per process and initialized
    /// (InitializeContext) on first request; Push gives a child context over a child resolver scope.
    /// </summary>
    public abstract class ServiceContextBase
    {
        static readonly Dictionary<Type, object> _contexts = new Dictionary<Type, object>();
        static readonly object _contextLock = new object();

        /// <summary>
        /// The root (library) context.
        /// </summary>
        public static IServiceContext Current
        {
            get { return GlobalContextNet20.Current; }
        }

        protected static IDependencyRegistrar Registrar
        {
            get { return DependencyScope.GetRegistrar(); }
        }

        internal bool _initialized;

        /// <summary>
        /// Returns the one context of type T, creating it through the resolver and initializing it
        /// the first time.
        /// </summary>
        internal static T GetOrCreateContext<T>(IDependencyResolver resolver)
        {
            object found;
            lock (_contextLock)
                if (_contexts.TryGetValue(typeof(T), out found))
                    return (T)found;
            lock (_contextLock)
            {
                if (_contexts.TryGetValue(typeof(T), out found))
                    return (T)found;
                object context = null;
                if (!typeof(T).IsInterface && !typeof(T).IsAbstract)
                {
                    // A concrete request is served by the instance already made for one of its interfaces.
                    context = _contexts.Values.FirstOrDefault(x => x.GetType() == typeof(T));
                }
                if (context == null)
                {
                    context = resolver.Resolve<T>();
                    object existing;
                    if (_contexts.TryGetValue(context.GetType(), out existing))
                        context = existing;
                }
                _contexts[typeof(T)] = context;
                _contexts[context.GetType()] = context;
                found = context;
            }
            EnsureInitialized(found);
            return (T)found;
        }

        internal static void EnsureInitialized(object context)
        {
            var ctx = context as ServiceContextBase;
            if (ctx == null)
                return;
            lock (ctx)
            {
                if (ctx._initialized)
                    return;
                ctx._initialized = true;
            }
            ((IServiceContext)context).InitializeContext(DependencyScope.GetRegistrar());
        }

        internal static bool IsContextType(Type type)
        {
            return typeof(IServiceContext).IsAssignableFrom(type);
        }
    }

    /// <summary>
    /// A context known by its interface TI. The typed parts (Configuration, Utils, Resources,
    /// ApplicationServices, DomainServices) are taken from the most derived public property of that
    /// name, else resolved as IContextX&lt;TI&gt;.
    /// </summary>
    public class ServiceContextBase<TI> : ServiceContextBase, IServiceContext<TI>
        where TI : IServiceContext
    {
        IDependencyResolver _resolver;
        IContextData _data;

        public static TI Instance
        {
            get { return GetOrCreateContext<TI>(DependencyScope.GetCurrentScope()); }
        }

        public ServiceContextBase()
        {
            _resolver = DependencyScope.GetCurrentScope();
        }

        public IDependencyResolver Resolver
        {
            get { return _resolver; }
        }

        IDependencyRegistrar IServiceContext.Registrar
        {
            get { return DependencyScope.GetRegistrar(); }
        }

        public virtual bool InitializeContext(IDependencyRegistrar registrar)
        {
            _initialized = true;
            return ((IServiceContext)this).InternalInitializeContext(registrar);
        }

        bool IServiceContext.InternalInitializeContext(IDependencyRegistrar registrar)
        {
            return true;
        }

        public T Resolve<T>(string key = null)
        {
            if (key == null && IsContextType(typeof(T)))
                return GetOrCreateContext<T>(_resolver);
            return _resolver.Resolve<T>(key);
        }

        public T GetService<T>(string key = null)
        {
            if (key == null && IsContextType(typeof(T)))
            {
                try { return GetOrCreateContext<T>(_resolver); }
                catch { return default(T); }
            }
            return _resolver.GetService<T>(key);
        }

        public TContext GetContext<TContext>(bool push = false, IContextUser newUser = null) where TContext : IServiceContext
        {
            if (push)
                return Push<TContext>(newUser);
            return GetOrCreateContext<TContext>(_resolver);
        }

        /// <summary>
        /// A new context of the type over a child scope of this context's resolver, acting for
        /// newUser (or this context's user).
        /// </summary>
        public TContext Push<TContext>(IContextUser newUser = null) where TContext : IServiceContext
        {
            // The module is set up once, through its shared context.
            GetOrCreateContext<TContext>(_resolver);
            var child = _resolver.Push();
            var result = child.Resolve<TContext>(null, false, true, x => x.ForceCreate = true);
            var ctx = result as ServiceContextBase<TI>;
            var baseCtx = result as ServiceContextBase;
            if (baseCtx != null) baseCtx._initialized = true;
            if (ctx != null) ctx._resolver = child;
            var user = newUser ?? User;
            if (user != null) result.User = user;
            return result;
        }

        TContext IServiceContext.As<TContext>()
        {
            return this as TContext;
        }

        public IObjectCollection Objects
        {
            get { return Data.Objects; }
        }

        public IContextData Data
        {
            get
            {
                if (_data == null) _data = new ContextData();
                return _data;
            }
        }

        public IContextUser User
        {
            get { return Data.User; }
            set { Data.User = value; }
        }

        public IMessageBus Bus
        {
            get { return _resolver.Resolve<IMessageBus>(); }
        }

        public IObjectFactory ObjectFactory
        {
            get { return _resolver as IObjectFactory ?? ObjectFactory_Default; }
        }

        static IObjectFactory ObjectFactory_Default
        {
            get { return DependencyScope.GetCurrentScope(); }
        }

        IContextExtension IServiceContext.Extensions
        {
            get { return ContextExtension<TI>.Instance; }
        }

        IContextExtension<TI> IServiceContext<TI>.Extensions
        {
            get { return ContextExtension<TI>.Instance; }
        }

        #region Typed parts
        static readonly Dictionary<string, PropertyInfo> _parts = new Dictionary<string, PropertyInfo>();

        /// <summary>
        /// The value of the most derived public property called name whose type is TR.
        /// </summary>
        protected TR GetPart<TR>(string name) where TR : class
        {
            PropertyInfo property;
            var key = GetType().FullName + "|" + name + "|" + typeof(TR).FullName;
            lock (_parts)
            {
                if (!_parts.TryGetValue(key, out property))
                {
                    for (var type = GetType(); type != null && property == null && !IsBaseDefinition(type); type = type.BaseType)
                        property = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0 && typeof(TR).IsAssignableFrom(x.PropertyType));
                    _parts[key] = property;
                }
            }
            if (property != null)
                return property.GetValue(this, null) as TR;
            return null;
        }

        static bool IsBaseDefinition(Type type)
        {
            if (!type.IsGenericType) return false;
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(ServiceContextBase<>) || definition == typeof(ServiceContextBase<,>);
        }

        protected TR GetPart<TR, TGeneric>(string name) where TR : class where TGeneric : class
        {
            return (GetPart<TR>(name) ?? GetPart<TGeneric>(name) as TR) ?? _resolver.TryResolve<TGeneric>() as TR;
        }

        IContextConfiguration IServiceContext.Configuration
        {
            get { return GetPart<IContextConfiguration, IContextConfiguration<TI>>("Configuration"); }
        }

        IContextConfiguration<TI> IServiceContext<TI>.Configuration
        {
            get { return GetPart<IContextConfiguration<TI>, IContextConfiguration<TI>>("Configuration"); }
        }

        IContextUtility IServiceContext.Utils
        {
            get { return GetPart<IContextUtility, IContextUtility<TI>>("Utils"); }
        }

        IContextUtility<TI> IServiceContext<TI>.Utils
        {
            get { return GetPart<IContextUtility<TI>, IContextUtility<TI>>("Utils"); }
        }

        IContextResources IServiceContext.Resources
        {
            get { return GetPart<IContextResources, IContextResources<TI>>("Resources"); }
        }

        IContextResources<TI> IServiceContext<TI>.Resources
        {
            get { return GetPart<IContextResources<TI>, IContextResources<TI>>("Resources"); }
        }

        IContextApplication IServiceContext.ApplicationServices
        {
            get { return GetPart<IContextApplication, IContextApplication<TI>>("ApplicationServices"); }
        }

        IContextApplication<TI> IServiceContext<TI>.ApplicationServices
        {
            get { return GetPart<IContextApplication<TI>, IContextApplication<TI>>("ApplicationServices"); }
        }

        IContextDomainServices IServiceContext.DomainServices
        {
            get { return GetPart<IContextDomainServices, IContextDomainServices<TI>>("DomainServices"); }
        }

        IContextDomainServices<TI> IServiceContext<TI>.DomainServices
        {
            get { return GetPart<IContextDomainServices<TI>, IContextDomainServices<TI>>("DomainServices"); }
        }
        #endregion

        public virtual void Dispose()
        {
            // Only a pushed context owns its resolver scope.
            var scope = _resolver as IDisposable;
            if (scope != null && !ReferenceEquals(_resolver, DependencyScope.GetCurrentScope()))
                scope.Dispose();
        }
    }

    /// <summary>
    /// A context class TC registered per scope under its interface TI.
    /// </summary>
    public class ServiceContextBase<TC, TI> : ServiceContextBase<TI>
        where TC : class, TI
        where TI : IServiceContext
    {
        static ServiceContextBase()
        {
            DependencyScope.GetRegistrar().Register<TI, TC>(DependencyLifetime.PerScope);
        }

        public static new TI Instance
        {
            get { return GetOrCreateContext<TI>(DependencyScope.GetCurrentScope()); }
        }

        /// <summary>
        /// The typed utility object, when the context has one.
        /// </summary>
        public IContextUtility Utils
        {
            get { return GetPart<IContextUtility, IContextUtility<TI>>("Utils"); }
        }
    }

    /// <summary>
    /// A module's root context: Initialize registers the module's services before the context
    /// resolves its application and domain services.
    /// </summary>
    public class ModuleBase<TC, TI, TConfig, TUtil, TResources, TApplication> : ServiceContextBase<TC, TI, TConfig, TUtil, TResources, TApplication>
        where TC : class, TI
        where TI : IServiceContext
        where TConfig : class, IContextConfiguration<TI>
        where TUtil : class, IContextUtility<TI>, IContextUtility
        where TResources : class, IContextResources<TI>
        where TApplication : IContextApplication<TI>
    {
        protected virtual bool Initialize(IDependencyRegistrar registrar)
        {
            return true;
        }

        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            var result = Initialize(registrar);
            return base.InitializeContext(registrar) && result;
        }
    }

    public class ModuleBase<TC, TI, TConfig, TUtil, TResources, TApplication, TServices> : ServiceContextBase<TC, TI, TConfig, TUtil, TResources, TApplication, TServices>
        where TC : class, TI
        where TI : IServiceContext
        where TConfig : class, IContextConfiguration<TI>
        where TUtil : class, IContextUtility<TI>, IContextUtility
        where TResources : class, IContextResources<TI>
        where TApplication : IContextApplication<TI>
        where TServices : IContextDomainServices<TI>
    {
        protected virtual bool Initialize(IDependencyRegistrar registrar)
        {
            return true;
        }

        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            var result = Initialize(registrar);
            return base.InitializeContext(registrar) && result;
        }
    }
}
