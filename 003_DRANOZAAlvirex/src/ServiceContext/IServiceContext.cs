using System;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Messaging;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// Root scope of a service; disposing it ends the lifetime of everything resolved through it.
    /// </summary>
    public interface IServiceContext : IDisposable
    {
        /// <summary>
        /// Gets a scoped per-context object collection which allows changing the things related to this context only
        /// </summary>
        IObjectCollection Objects { get; }

        /// <summary>
        /// Each generic layer below re-declares this member with a narrower type, so the untyped
        /// form stays for non-generic callers.
        /// </summary>
        IContextConfiguration Configuration { get; }

        /// <summary>
        /// Gets a dynamic property bag put on machine lifetime (scope), which supports configuration helper
        /// </summary>
        IContextUtility Utils { get; }

        /// <summary>
        /// Gets a dynamic property bag put on machine lifetime (scope), whose keys start with Res: word 
        /// </summary>
        IContextResources Resources { get; }

        /// <summary>
        /// The class constraint allows a cast that yields null instead of throwing when the context
        /// is not of the requested type.
        /// </summary>
        TContext As<TContext>() where TContext : class, IServiceContext;

        /// <summary>
        /// Returns an instance from current resolver
        /// </summary>
        T GetService<T>(string key = null);

        /// <summary>
        /// Returns an instance of a singleton dependency from current container
        /// </summary>
        /// <typeparam name="T">Type of dependency</typeparam>
        /// <param name="key">Key of registered instance</param>
        /// <returns>Requested instance, may raise exception if doesn't exist</returns>
        T Resolve<T>(string key = null);

        /// <summary>
        /// This function should be called before context begins doing any job, this method is responsible for registering all services in the DI container itself and leting all extensions modify these registrations
        /// </summary>
        bool InitializeContext(IDependencyRegistrar registrar);

        /// <summary>
        /// This is an internal API for context extensions to call setup methods
        /// </summary>
        bool InternalInitializeContext(IDependencyRegistrar registrar);

        /// <summary>
        /// Used only during InitializeContext to register services; Resolver reads them afterwards.
        /// </summary>
        IDependencyRegistrar Registrar { get; }

        IDependencyResolver Resolver { get; }

        /// <summary>
        /// With push set, a child context is created, optionally running as newUser, instead of
        /// returning the current one.
        /// </summary>
        TContext GetContext<TContext>(bool push = false, IContextUser newUser = null) where TContext : IServiceContext;

        /// <summary>
        /// Creates a child scope; leaving newUser null keeps the current user.
        /// </summary>
        TContext Push<TContext>(IContextUser newUser = null) where TContext : IServiceContext;

        IContextExtension Extensions { get; }

        IContextDomainServices DomainServices { get; }

        IContextApplication ApplicationServices { get; }

        /// <summary>
        /// Message bus shared by services in this context.
        /// </summary>
        IMessageBus Bus { get; }

        /// <summary>
        /// Setting this changes the user for the whole context, unlike Push, which scopes it to a
        /// child.
        /// </summary>
        IContextUser User { get; set; }

        IContextData Data { get; }

        IObjectFactory ObjectFactory { get; }
    }

    /// <summary>
    /// The layered generic interfaces below each add one typed slot; the order is context,
    /// configuration, utilities, resources, application and domain services.
    /// </summary>
    public interface IServiceContext<T> : IServiceContext where T : IServiceContext
    {
        new IContextConfiguration<T> Configuration { get; }
        new IContextUtility<T> Utils { get; }
        new IContextDomainServices<T> DomainServices { get; }
        new IContextApplication<T> ApplicationServices { get; }
        new IContextExtension<T> Extensions { get; }
        new IContextResources<T> Resources { get; }
    }


    /// <summary>
    /// Every generic level hides the previous member with new, so a context must return the same
    /// instance through every view.
    /// </summary>
    public interface IServiceContext<TContext, TConfig> : IServiceContext<TContext> where TContext : IServiceContext
                                                                                    where TConfig : IContextConfiguration
    {
        new TConfig Configuration { get; }
    }

    public interface IServiceContext<TContext, TConfig, TUtil> : IServiceContext<TContext, TConfig>
        where TContext : IServiceContext
        where TConfig : IContextConfiguration<TContext>
        where TUtil : IContextUtility<TContext>
    {
        new TUtil Utils { get; }
    }

    public interface IServiceContext<TContext, TConfig, TUtil, TResources> : IServiceContext<TContext, TConfig, TUtil>
        where TContext : IServiceContext
        where TConfig : IContextConfiguration<TContext>
        where TUtil : IContextUtility<TContext>
        where TResources : IContextResources<TContext>
    {
        new TResources Resources { get; }
    }

    public interface IServiceContext<TContext, TConfig, TUtil, TResources, TApplication> : IServiceContext<TContext, TConfig, TUtil, TResources>
        where TContext : IServiceContext
        where TConfig : IContextConfiguration<TContext>
        where TUtil : IContextUtility<TContext>
        where TResources : IContextResources<TContext>
        where TApplication : IContextApplication<TContext>
    {
        new TApplication ApplicationServices { get; }
    }

    /// <summary>
    /// Complete form used by concrete contexts such as the platform and Lib20 contexts.
    /// </summary>
    public interface IServiceContext<TContext, TConfig, TUtil, TResources, TApplication, TServices> :
        IServiceContext<TContext, TConfig, TUtil, TResources, TApplication>
        where TContext : IServiceContext
        where TConfig : IContextConfiguration<TContext>
        where TUtil : IContextUtility<TContext>
        where TResources : IContextResources<TContext>
        where TApplication : IContextApplication<TContext>
        where TServices : IContextDomainServices<TContext>
    {
        new TServices DomainServices { get; }
    }
}
