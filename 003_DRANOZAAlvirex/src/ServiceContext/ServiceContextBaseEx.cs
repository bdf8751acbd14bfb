/*
 * Offers an alternative context base that takes each facet as an interface and implementation
 * pair. Its static constructor registers every implementation under both its own type and its
 * interface. Configuration and resources get the Singleton lifetime; domain services, application
 * services and utilities get Transient. The public properties resolve concrete types from the
 * container on each read. The explicit interface members return those same results under the
 * interface types that IServiceContext expects.
 */
using DRANOZA.Alvirex.DI;

namespace DRANOZA.Alvirex.ServiceContext
{

    public class ServiceContextBaseEx<TC,TI,TServices,TIServices,TIApplication, TApplication, TIUtiles, TUtils,TIResources, TResources,TIConfig, TConfig> : ServiceContextBase<TC, TI>, IServiceContext<TI, TIConfig, TIUtiles, TIResources, TIApplication, TIServices> where TC: class, TI where TI:IServiceContext where TServices:class,TIServices where TIServices : IContextDomainServices<TI> where TIApplication: IContextApplication<TI> where TApplication:class,TIApplication where TIUtiles : IContextUtility<TI> where TUtils : class, TIUtiles where TIResources : IContextResources<TI> where TResources : class, TIResources where TIConfig : IContextConfiguration<TI> where TConfig : class, TIConfig
    {

        /// <summary>
        /// Casts ServiceContextBase&lt;TC, TI&gt;.Instance with as, so it yields null when that
        /// instance is null or is not a TC.
        /// </summary>
        public static TC LocalInstance
        {
            get
            {
                return ServiceContextBase<TC,TI>.Instance as TC;
            }
        }
         /// <summary>
         /// DomainServices goes through Resolver.GetService, while the other facets use
         /// this.Resolve. Because TServices is registered Transient below, separate reads may
         /// return separate objects.
         /// </summary>
         public TServices DomainServices
        {
            get
            {
                return Resolver.GetService<TServices>();
            }
        }
        public TApplication ApplicationServices
        {
            get
            {
                return this.Resolve<TApplication>();
            }
        }

        public TUtils Utils
        {
            get
            {
                return this.Resolve<TUtils>();
            }
        }
        public TConfig Configuration
        {
            get
            {
                return this.Resolve<TConfig>();
            }
        }

        public TResources Resources
        {
            get
            {
                return this.Resolve<TResources>();
            }
        }

        /// <summary>
        /// Each explicit member returns the matching concrete property. This compiles because the
        /// constraints make TServices a TIServices, TUtils a TIUtiles, TConfig a TIConfig,
        /// TResources a TIResources and TApplication a TIApplication.
        /// </summary>
        TIServices IServiceContext<TI, TIConfig, TIUtiles, TIResources, TIApplication, TIServices>.DomainServices
        {
            get { return DomainServices; }
        }

        TIUtiles IServiceContext<TI, TIConfig, TIUtiles>.Utils
        {
            get { return Utils; }
        }

        TIConfig IServiceContext<TI, TIConfig>.Configuration
        {
            get { return Configuration; }
        }

        TIResources IServiceContext<TI, TIConfig, TIUtiles, TIResources>.Resources
        {
            get { return Resources; }
        }

        TIApplication IServiceContext<TI, TIConfig, TIUtiles, TIResources, TIApplication>.ApplicationServices
        {
            get { return ApplicationServices; }
        }

        static ServiceContextBaseEx()
        {
            // Each facet is registered twice, under its concrete type and under its interface,
            // both mapping to the same implementation, so either type can be resolved.
            Registrar.Register<TConfig, TConfig>(DependencyLifetime.Singleton);
            Registrar.Register<TIConfig, TConfig>(DependencyLifetime.Singleton);


            Registrar.Register<TServices, TServices>(DependencyLifetime.Transient);
            Registrar.Register<TIServices, TServices>(DependencyLifetime.Transient);

            Registrar.Register<TApplication, TApplication>(DependencyLifetime.Transient);
            Registrar.Register<TIApplication, TApplication>(DependencyLifetime.Transient);

            Registrar.Register<TUtils, TUtils>(DependencyLifetime.Transient);
            Registrar.Register<TIUtiles, TUtils>(DependencyLifetime.Transient);

            Registrar.Register<TResources, TResources>(DependencyLifetime.Singleton);
            Registrar.Register<TIResources, TResources>(DependencyLifetime.Singleton);
        }
        /// <summary>
        /// Only delegates to the base. Unlike the ServiceContextBase overrides, it reads no facet,
        /// so each facet is first resolved when its property is read.
        /// </summary>
        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            return base.InitializeContext(registrar);
        }
    }
}
