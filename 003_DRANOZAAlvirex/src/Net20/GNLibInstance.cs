using System;
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Messaging.Implementations.Net20;
using DRANOZA.Alvirex.Misc;
using DRANOZA.Alvirex.Serialization;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Net20
{
    /// <summary>
    /// Static entry of the library: Initialize registers the core services, applies the caller's
    /// settings to the library configuration and creates the root context. The state is held here
    /// once for all the generic forms.
    /// </summary>
    public class GNLibInstance
    {
        static ILib20Context _context;
        static readonly object _lock = new object();
        static bool _initializing;

        /// <summary>
        /// With force false a second call only applies configure to the existing configuration.
        /// </summary>
        public static void Initialize(bool force, Action<ILib20Configuration> configure)
        {
            lock (_lock)
            {
                var registrar = DependencyScope.GetRegistrar();
                if (_context == null || force)
                {
                    registrar.Register<IMessageBus, MessageBusNet20>(DependencyLifetime.Singleton);
                    registrar.Register<IMessageReplyContextInternal, MessageReplyContext>(DependencyLifetime.Transient);
                    registrar.Register<ICommandParser, CommandParser.Implementations.CommandParser>(DependencyLifetime.Singleton);
                    registrar.Register<IJsonSerializer, JsonSerializer>(DependencyLifetime.Singleton);
                    registrar.Register<IJobScheduler, JobScheduler>(DependencyLifetime.Singleton);
                    registrar.Register<ILib20Application, Lib20Application>(DependencyLifetime.Singleton);
                    registrar.Register<IContextApplication<ILib20Context>, Lib20Application>(DependencyLifetime.Singleton);
                    registrar.Register<ILib20Services, Lib20Services>(DependencyLifetime.Singleton);
                    registrar.Register<IContextDomainServices<ILib20Context>, Lib20Services>(DependencyLifetime.Singleton);
                }
                if (configure != null)
                    configure(SimpleConfiguration<Lib20Configuration>.Current);
                if (_context == null || force)
                {
                    _initializing = true;
                    try
                    {
                        _context = ServiceContextBase<Lib20Context, ILib20Context>.Instance;
                    }
                    finally
                    {
                        _initializing = false;
                    }
                }
            }
        }

        public static ILib20Context Context
        {
            get
            {
                if (_context == null && !_initializing)
                    Initialize(false, null);
                return _context;
            }
        }

        public static IContextExtension Extensions
        {
            get { return ((IServiceContext)Context).Extensions; }
        }

        public static ILib20Configuration Configuration
        {
            get { return SimpleConfiguration<Lib20Configuration>.Current; }
        }

        public static DRANOZA.ILogger GetLogger(Type type)
        {
            return EVLogManager.GetLogger(type, null);
        }

        public static ILogManager GetLogManager()
        {
            return EVLogManager.Instance;
        }
    }

    public class GNLibInstance<T> : GNLibInstance
    {
    }

    /// <summary>
    /// T names the library class (GNLib20) and TI its instance contract; the instance members are
    /// the same services as the statics.
    /// </summary>
    public class GNLibInstance<T, TI> : GNLibInstance<T>, IGNLibInstance
    {
        bool IGNLibInstance.PreInitialize(ILib20Configuration config)
        {
            return config != null;
        }

        bool IGNLibInstance.Initailize(ILib20Configuration config)
        {
            Initialize(false, null);
            return Context != null;
        }

        DRANOZA.ILogger IGNLibInstance.GetLogger(Type type)
        {
            return GetLogger(type);
        }

        ILogManager IGNLibInstance.GetLogManager()
        {
            return GetLogManager();
        }

        IDependencyRegistrar IGNLibInstance.Registrar
        {
            get { return DependencyScope.GetRegistrar(); }
        }

        IDependencyResolver IGNLibInstance.Resolver
        {
            get { return DependencyScope.GetCurrentScope(); }
        }

        ILib20Configuration IGNLibInstance.Configuration
        {
            get { return Configuration; }
        }

        void IDisposable.Dispose()
        {
        }
    }

    public static class GN_Library_Net20
    {
        public static void Initialize(bool force, Action<ILib20Configuration> configure)
        {
            GNLibInstance.Initialize(force, configure);
        }

        public static ILib20Context GetLibraryNet20(IContextExtension extension)
        {
            return GNLibInstance.Context;
        }

        public static T GetContext<T>(object owner) where T : IServiceContext
        {
            return GNLibInstance.Context.GetContext<T>();
        }
    }
}

namespace DRANOZA.Alvirex.Helper
{
    using DRANOZA.Alvirex.DI;
    using DRANOZA.Alvirex.DI.Implementations.Net20;

    public static class GNLibDefaultManager
    {
        public static IDependencyResolver Resolver
        {
            get { return DependencyScope.GetCurrentScope(); }
        }
    }
}
