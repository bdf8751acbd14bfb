/*
 * Exposes context resources as lazily resolved singletons backed by the current DependencyScope.
 * Each generic level's static constructor registers an implementation before Instance is first
 * resolved: ContextResources<TI> falls back to itself, and ContextResources<T, TContext> forces T.
 * ContextDomaiServices resolves domain services and contexts from global library contexts.
 */
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using DRANOZA.Alvirex.Helper;
using DRANOZA.Alvirex.Net20;

namespace DRANOZA.Alvirex.ServiceContext
{
#pragma warning disable 0693
    public class ContextResources : IContextResources
    {
        #region Properties
        /// <summary>
        /// Read from DependencyScope on every access, so registrations and lookups go to whatever
        /// scope is current.
        /// </summary>
        protected static DependencyRegistrar _Registrar
        {
            get
            {
                return DependencyScope.GetRegistrar();
            }
        }

        protected static DependencyResolver _Resolver
        {
            get
            {
                return DependencyScope.GetCurrentScope();
            }
        }
        #endregion

        public static ContextResources Instance = new ContextResources();
    }

    public class ContextResources<TI> : ContextResources, IContextResources<TI>
        where TI : IServiceContext
    {
        #region Properties
        /// <summary>
        /// Caches the first resolved instance for the type's lifetime, so later scope changes are
        /// not seen through this property.
        /// </summary>
        public static IContextResources<TI> Instance
        {
            get
            {
                if (_instance == null)
                    _instance = _Resolver.Resolve<IContextResources<TI>>();
                return _instance;
            }
        }

        static IContextResources<TI> _instance;

        #endregion
        #region constructor
        /// <summary>
        /// Tries AutoRegister first; ContextResources&lt;TI&gt; itself is registered as the
        /// implementation only when that returns null.
        /// </summary>
        static ContextResources()
        {
            bool isRegistered = _Resolver.IsRegistered<IContextResources<TI>>();
            if (!isRegistered)
            {
                if (_Registrar.AutoRegister<IContextResources<TI>>() == null)
                    _Registrar.Register<IContextResources<TI>, ContextResources<TI>>();
            }
        }
        #endregion
    }

    public class ContextResources<T, TContext> : ContextResources<TContext>
        where T : class, IContextResources<TContext>
        where TContext : IServiceContext
    {
        #region Properties

        public new static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = _Resolver.Resolve<IContextResources<TContext>>() as T;
                return _instance;
            }
        }

        static T _instance;

        #endregion
        #region constructor

        static ContextResources()
        {
            // Re-registers T when nothing is registered or when the resolved service is not a T;
            // the check itself resolves an instance once.
            if (!_Resolver.IsRegistered<IContextResources<TContext>>() || !(_Resolver.Resolve<IContextResources<TContext>>() is T))
                _Registrar.Register<IContextResources<TContext>, T>();
        }

        #endregion
    }
#pragma warning restore 0693





    #region ContextDomaiServices
    public class ContextDomaiServices<TContext> : IContextDomainServices<TContext>
        where TContext : IServiceContext
    {
        #region Methods

        public static IContextDomainServices<TContext> GetInstance()
        {
            // The cast to IServiceContext throws InvalidCastException if the library context does
            // not implement that interface.
            return ((IServiceContext)GNLibInstance<GNLib20, IGNLibInstance>.Context).Resolve<IContextDomainServices<TContext>>();
        }
        protected TContext GetContext()
        {
            return GlobalContextNet20.Current.Resolve<TContext>();
        }

        #endregion
    }
    #endregion
}
