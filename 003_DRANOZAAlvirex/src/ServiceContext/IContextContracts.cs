using System;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// Marks a module's root context; StartUp finds the classes implementing it and initializes them.
    /// </summary>
    public interface IModuleContext : IServiceContext { }

    public interface IModuleContext<TContext> : IServiceContext<TContext>, IModuleContext
        where TContext : IServiceContext { }

    public interface IModuleContext<TContext, TConfig, TUtil, TResources, TApplication> :
        IServiceContext<TContext, TConfig, TUtil, TResources, TApplication>, IModuleContext<TContext>
        where TContext : IServiceContext
        where TConfig : IContextConfiguration<TContext>
        where TUtil : IContextUtility<TContext>
        where TResources : IContextResources<TContext>
        where TApplication : IContextApplication<TContext>
    { }

    public interface IModuleContext<TContext, TConfig, TUtil, TResources, TApplication, TServices> :
        IServiceContext<TContext, TConfig, TUtil, TResources, TApplication, TServices>,
        IModuleContext<TContext, TConfig, TUtil, TResources, TApplication>
        where TContext : IServiceContext
        where TConfig : IContextConfiguration<TContext>
        where TUtil : IContextUtility<TContext>
        where TResources : IContextResources<TContext>
        where TApplication : IContextApplication<TContext>
        where TServices : IContextDomainServices<TContext>
    { }

    public interface IContextApplication { }
    public interface IContextApplication<TContext> : IContextApplication where TContext : IServiceContext { }

    public interface IContextDomainServices { }
    public interface IContextDomainServices<TContext> : IContextDomainServices where TContext : IServiceContext { }

    public interface IContextUtility { }
    public interface IContextUtility<TContext> : IContextUtility where TContext : IServiceContext { }

    public interface IContextResources { }
    public interface IContextResources<TContext> : IContextResources where TContext : IServiceContext { }

    public interface IContextService { }
    public interface IContextService<TContext> : IContextService where TContext : IServiceContext { }

    /// <summary>
    /// Extension point: modules hang their accessors on it as extension methods.
    /// </summary>
    public interface IContextExtension { }
    public interface IContextExtension<TContext> : IContextExtension where TContext : IServiceContext { }

    public interface IContextApplicationServiceExtension<TContext> where TContext : IServiceContext { }

    /// <summary>
    /// Receiver of utility extension methods.
    /// </summary>
    public interface IUtilityExtension { }

    public enum ConfigurationAppliesTo
    {
        SystemWide = 0,
        User = 1
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Field)]
    public class ConfigurationItemAttribute : Attribute
    {
        public string Name { get; private set; }
        public ConfigurationAppliesTo AppliesTo { get; private set; }

        public ConfigurationItemAttribute(string name, ConfigurationAppliesTo appliesTo = ConfigurationAppliesTo.SystemWide)
        {
            Name = name;
            AppliesTo = appliesTo;
        }
    }
}
