using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.Installation;
using DRANOZA.Alvirex.SharePoint.Installation.Saga;
using DRANOZA.Alvirex.SharePoint.Localization;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// Module entry point. Registers the SharePoint module's services and creates its installation
    /// and localization contexts during start-up.
    /// </summary>
    internal class SharePointModuleContext : ModuleBase<SharePointModuleContext, ISharePointModuleContext, SharePointModuleConfiguration, SharePointModuleUtility, SharePointModuleResources, ISharePointModuleApplication, ISharePointModuleDomain>, ISharePointModuleContext
    {
        protected override bool Initialize(IDependencyRegistrar registrar)
        {
            // One SharePointModuleApplication serves the application and domain interfaces and
            // their context counterparts.
            registrar.Register<ISharePointModuleApplication, SharePointModuleApplication>(DependencyLifetime.Singleton);
            registrar.Register<IContextApplication<ISharePointModuleContext>, SharePointModuleApplication>(DependencyLifetime.Singleton);
            registrar.Register<ISharePointModuleDomain, SharePointModuleApplication>(DependencyLifetime.Singleton);
            registrar.Register<IContextDomainServices<ISharePointModuleContext>, SharePointModuleApplication>(DependencyLifetime.Singleton);

            registrar.Register<IContextConfiguration<ISharePointModuleContext>, SharePointModuleConfiguration>(DependencyLifetime.Transient);
            registrar.Register<IContextResources<ISharePointModuleContext>, SharePointModuleResources>(DependencyLifetime.Transient);
            registrar.Register<IContextUtility<ISharePointModuleContext>, SharePointModuleUtility>();

            registrar.Register<IInstallationServices, InstallationServices>(DependencyLifetime.Singleton);
            registrar.Register<IInstallationContext, InstallationContext>(DependencyLifetime.Singleton);
            registrar.Register<IAdvancedOperationsSaga, AdvancedOperationsSaga>(DependencyLifetime.Transient, configure: cfg => cfg.Factory = ctx => new AdvancedOperationsSaga(InstallationOptions.Instance, Instance));

            // The localization service has its own context; its services are registered with it.
            registrar.Register<ILocalzationServiceContext, LocalizationServiceContext>(DependencyLifetime.Singleton);
            registrar.Register<ILocalizationApplication, LocalizationServices>(DependencyLifetime.Singleton);
            registrar.Register<ILocalizationServices, LocalizationServices>(DependencyLifetime.Singleton);
            registrar.Register<ILocalizationDomainServices, LocalizationServices>(DependencyLifetime.Singleton);
            registrar.Register<IContextApplication<ILocalzationServiceContext>, LocalizationServices>(DependencyLifetime.Singleton);
            registrar.Register<IContextDomainServices<ILocalzationServiceContext>, LocalizationServices>(DependencyLifetime.Singleton);
            registrar.Register<IContextConfiguration<ILocalzationServiceContext>, LocalizationConfiguration>(DependencyLifetime.Transient);
            registrar.Register<IContextUtility<ILocalzationServiceContext>, LocalizationUtils>();
            registrar.Register<IContextResources<ILocalzationServiceContext>, LocalizationResources>(DependencyLifetime.Transient);

            GetContext<ILocalzationServiceContext>();
            return true;
        }

        protected DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(SharePointModuleContext));
    }
}
