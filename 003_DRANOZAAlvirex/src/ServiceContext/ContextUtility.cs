/*
 * Provides context utilities as lazily resolved singletons from the current DependencyScope.
 * Static constructors register an implementation for each closed context type. ContextUtility<T,
 * TContext> registers T, and every instance resolves its context when it is constructed.
 */
using DRANOZA.Alvirex.ComponentModel.Alarm;
using DRANOZA.Alvirex.DataAnnotations;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;


namespace DRANOZA.Alvirex.ServiceContext
{
    public class ContextUtility : IContextUtility, IUtilityExtension
    {
        #region Properties 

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

        public static ContextUtility Instance = new ContextUtility();

        #endregion

    }

    #region ContextUtility<TI>
    public class ContextUtility<TI> : ContextUtility, IContextUtility<TI>
        where TI : IServiceContext
    {
        #region Properties
        public static IContextUtility<TI> Instance
        {
            get
            {
                // The first resolved value is kept for good, so later scopes or re-registrations
                // do not change what Instance returns.
                if (_instance == null)
                    _instance = _Resolver.Resolve<IContextUtility<TI>>();
                return _instance;
            }
        }

        private static IContextUtility<TI> _instance;
        #endregion

        #region Fields
        /// <summary>
        /// Field initializers run before the constructor body, so each new utility resolves TI from
        /// the scope current at construction, not at use.
        /// </summary>
        protected TI _context = _Resolver.Resolve<TI>();
        #endregion
        #region Constructors

        public ContextUtility()
        {

        }

        static ContextUtility()
        {
            // Registers ContextUtility<TI> only when nothing is registered yet, so an existing
            // mapping is kept.
            bool isRegistered = _Resolver.IsRegistered<IContextUtility<TI>>();
            if (!isRegistered)
                _Registrar.Register<IContextUtility<TI>, ContextUtility<TI>>();
        }
        #endregion

    }


    #endregion

    #region ContextUtility<T, TContext>
    public class ContextUtility<T, TContext> : ContextUtility<TContext>
        where T: class, IContextUtility<TContext>
        where TContext : IServiceContext
    {
        #region Properties

        public static new T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = _Resolver.Resolve<IContextUtility<TContext>>() as T;
                return _instance;
            }
        }

        private static T _instance;
        #endregion

        #region Methods
        public TContext GetContext()
        {
            // Resolves afresh on every call rather than using the _context field captured at
            // construction.
            return _Resolver.Resolve<TContext>();
        }


        #endregion

        #region constructor

        static ContextUtility()
        {
            // Registers T without checking for an existing mapping whenever T is a concrete type;
            // an interface T is skipped because it cannot be constructed.
            if (!typeof(T).IsInterface)
                _Registrar.Register<IContextUtility<TContext>, T>();
        }

        #endregion

    }
    #endregion
}
