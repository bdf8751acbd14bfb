/*
 * Builds a chain of generic context classes, each level adding one typed facet to the one before:
 * configuration, utilities, resources, application services, then domain services. Each static
 * constructor registers TC as the implementation of TI in DependencyScope's registrar with the
 * PerScope lifetime. Configuration, utilities and resources come from static per-type holders.
 * Application and domain services are fetched from Resolver on each read. The InitializeContext
 * overrides read facet properties around the base call, so those facets are obtained during
 * initialization.
 */
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// TC must implement TI, so registering TI to TC lets anything asking for the context interface
    /// receive this concrete class.
    /// </summary>
    public class ServiceContextBase<TC, TI, TConfig> : ServiceContextBase<TC, TI>, IServiceContext<TI, TConfig> where TC : class, TI where TI: IServiceContext where TConfig : class, IContextConfiguration<TI>
    {
        public TConfig Configuration
        {
            get
            {
                // SimpleConfiguration<TConfig>.Current is a static member keyed only by TConfig,
                // not by this context instance.
                return SimpleConfiguration<TConfig>.Current;
            }
        }

        /// <summary>
        /// Runs once per closed generic type, before its first instance or static member is used,
        /// so the registration happens before this context is first created or touched.
        /// </summary>
        static ServiceContextBase()
        {
            DependencyScope.GetRegistrar().Register<TI, TC>(DependencyLifetime.PerScope);
        }


        /// <summary>
        /// Reads Configuration and Utils only for their effect of being obtained before base
        /// initialization runs; the locals are never used and the base result is returned
        /// unchanged.
        /// </summary>
        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            var t = Configuration;
            var u = Utils;
            return base.InitializeContext(registrar);
        }
    }

    public class ServiceContextBase<TC, TI, TConfig, TUtil> : ServiceContextBase<TC, TI, TConfig>, IServiceContext<TI, TConfig, TUtil> where TC : class, TI where TI : IServiceContext where TConfig : class, IContextConfiguration<TI> where TUtil : class, IContextUtility<TI>, IContextUtility
    {
        public TUtil Utils
        {
            get
            {
                // Taken from the static Instance of ContextUtility<TUtil, TI>, so the object is
                // keyed by the utility and context interface types rather than by this context.
                return ContextUtility<TUtil, TI>.Instance;
            }
        }

        /// <summary>
        /// Repeats the TI to TC PerScope registration for this closed generic type.
        /// </summary>
        static ServiceContextBase()
        {
            DependencyScope.GetRegistrar().Register<TI, TC>(DependencyLifetime.PerScope);
        }

        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            var t = Configuration;
            var u = Utils;
            return base.InitializeContext(registrar);
        }
    }
    public class ServiceContextBase<TC, TI, TConfig, TUtil, TResources> : ServiceContextBase<TC, TI, TConfig, TUtil>, IServiceContext<TI, TConfig, TUtil, TResources> where TC : class, TI where TI : IServiceContext where TConfig : class, IContextConfiguration<TI> where TUtil : class, IContextUtility<TI>, IContextUtility where TResources : class, IContextResources<TI>
    {
        public TResources Resources
        {
            get
            {
                // Like Utils, this comes from a static Instance keyed by the resources and context
                // interface types.
                return ContextResources<TResources, TI>.Instance;
            }
        }

        static ServiceContextBase()
        {
            DependencyScope.GetRegistrar().Register<TI, TC>(DependencyLifetime.PerScope);
        }

        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            var t = Configuration;
            var u = Utils;
            return base.InitializeContext(registrar);
        }
    }

    public class ServiceContextBase<TC, TI, TConfig, TUtil, TResources, TApplication> : ServiceContextBase<TC, TI, TConfig, TUtil, TResources>, IServiceContext<TI, TConfig, TUtil, TResources, TApplication> where TC : class, TI where TI : IServiceContext where TConfig : class, IContextConfiguration<TI> where TUtil : class, IContextUtility<TI>, IContextUtility where TResources : class, IContextResources<TI> where TApplication : IContextApplication<TI>
    {
        public TApplication ApplicationServices
        {
            get
            {
                // Fetched from Resolver on every read, so what each read returns depends on how
                // TApplication is registered.
                return Resolver.GetService<TApplication>();
            }
        }
    }
    public class ServiceContextBase<TC, TI, TConfig, TUtil, TResources, TApplication, TServices> : ServiceContextBase<TC, TI, TConfig, TUtil, TResources, TApplication>, IServiceContext<TI, TConfig, TUtil, TResources, TApplication, TServices> where TC : class, TI where TI : IServiceContext where TConfig : class, IContextConfiguration<TI> where TUtil : class, IContextUtility<TI>, IContextUtility where TResources : class, IContextResources<TI> where TApplication : IContextApplication<TI> where TServices : IContextDomainServices<TI>
    {
        public TServices DomainServices
        {
            get
            {
                return Resolver.GetService<TServices>();
            }
        }

        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            // Base initialization runs first, then both service facets are resolved; any exception
            // from those reads propagates, otherwise the base result is returned as is.
            var t = base.InitializeContext(registrar);
            var a = ApplicationServices;
            var u = DomainServices;
            return t;
        }
    }
}
