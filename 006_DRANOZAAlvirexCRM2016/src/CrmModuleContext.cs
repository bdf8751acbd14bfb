/*
 * Sets up the CRM 2016 module. It installs the Microsoft.Xrm.Sdk assembly resolver, maps the
 * module's interfaces to implementations in the dependency registrar, resolves the installation
 * and translation contexts, and then checks that the SDK assembly loads. The application class is
 * registered behind the application, domain and several message-handler interfaces, so the
 * connect, saga and translation export and upload commands arrive there. Explicit interface
 * members expose the base class's configuration, utils, resources, application and domain services
 * through the typed context interface. Properties hand out the installation and translation
 * contexts and the shared Alvirex module.
 */
using DRANOZA.Alvirex.CRM2016.Health;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Messages;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Xrm.Sdk;
using Modules = DRANOZA.Alvirex.Modules;

namespace DRANOZA.Alvirex.CRM2016 {
  internal class CrmModuleContext : ModuleBase<CrmModuleContext, ICrmModuleContext, CrmModuleConfiguration, CrmModuleUtils, CrmModuleResources, CrmModuleApplication, CrmModuleApplication>, ICrmModuleContext {
    protected override bool Initialize(IDependencyRegistrar registrar) {
      // Nothing in this method changes this value, so initialization reports success even when the
      // SDK check below fails and only logs a warning.
      bool toReturn = true;

      // The resolver is installed before any Microsoft.Xrm.Sdk type is used in this method,
      // including the check further down.
      GN_Alvirex_Crm2016.Initialize_Microsoft_Xrm_Sdk_AssemblyResolver();

      // One application class stands behind the application, domain and message-handler
      // interfaces. No lifetime is given here, so whether they share one instance depends on the
      // registrar's default.
      registrar.Register<ICrmModuleApplication, CrmModuleApplication>();
      registrar.Register<IContextApplication<ICrmModuleContext>, CrmModuleApplication>();
      registrar.Register<ICrmModuleDomain, CrmModuleApplication>();
      registrar.Register<IContextDomainServices<ICrmModuleContext>, CrmModuleApplication>();
      // The console commands reach the application through the message bus.
      registrar.Register<IMessageHandler<StatusCommmand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<ConnectCommand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<SagaCommand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<SagaCommitCommand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<SagaRollBackCommand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<SagaVerifyCommand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<ExportTranslationCommand>, CrmModuleApplication>();
      registrar.Register<IMessageHandler<UploadTranslationCommand>, CrmModuleApplication>();

      // Configuration and resources are transient, so each resolution gets a new object rather
      // than a shared one.
      registrar.Register<ICrmModuleConfiguration, CrmModuleConfiguration>(DependencyLifetime.Transient);
      registrar.Register<IContextConfiguration<ICrmModuleContext>, CrmModuleConfiguration>(DependencyLifetime.Transient);

      registrar.Register<ICrmModuleResources, CrmModuleResources>(DependencyLifetime.Transient);
      registrar.Register<IContextResources<ICrmModuleContext>, CrmModuleResources>(DependencyLifetime.Transient);

      registrar.Register<ICrmHealth, CrmHealth>();

      registrar.Register<ICrmModuleUtils, CrmModuleUtils>();
      registrar.Register<IContextUtility<ICrmModuleContext>, CrmModuleUtils>();

      // Installation, translation and the two organization-service types are singletons, so every
      // consumer shares one instance of each.
      registrar.Register<IInstallationContext, InstallationContext>(DependencyLifetime.Singleton);
      registrar.Register<ITranslationContext, TranslationContext>(DependencyLifetime.Singleton);

      registrar.Register<IOrganizationServiceEx, OrganizationServiceEx>(DependencyLifetime.Singleton);
      registrar.Register<IOrganizationServiceResolver, OrganizationServiceResolver>(DependencyLifetime.Singleton);

      // These requests must follow the Register calls that map the two interfaces. Their results
      // are discarded, so they only cause both contexts to be resolved during initialization.
      GetContext<IInstallationContext>();
      GetContext<ITranslationContext>();

      // Creating an OrganizationRequest forces Microsoft.Xrm.Sdk to load. If the load fails,
      // initialization still continues and a warning is logged instead.
      try {
        OrganizationRequest createRequest = new OrganizationRequest();
      }
      catch {
        logger.WarnFormat("An error occured while trying to load 'Microsoft.Xrm.Sdk' assembly. This often happens because of version conflicts. Plase consider calling 'Initialize_Microsoft_Xrm_Sdk_AssemblyResolver'.");
      }

      return toReturn;
    }

    #region explicit interface implementations
    /// <summary>
    /// Each explicit member returns the base class property under the narrower CRM interface type,
    /// so callers holding ICrmModuleContext get typed services.
    /// </summary>
    ICrmModuleApplication DRANOZA.Alvirex.ServiceContext.IServiceContext<ICrmModuleContext, ICrmModuleConfiguration, ICrmModuleUtils, ICrmModuleResources, ICrmModuleApplication>.ApplicationServices {
      get { return this.ApplicationServices; }
    }
    ICrmModuleConfiguration DRANOZA.Alvirex.ServiceContext.IServiceContext<ICrmModuleContext, ICrmModuleConfiguration>.Configuration {
      get { return this.Configuration; }
    }
    ICrmModuleDomain DRANOZA.Alvirex.ServiceContext.IServiceContext<ICrmModuleContext, ICrmModuleConfiguration, ICrmModuleUtils, ICrmModuleResources, ICrmModuleApplication, ICrmModuleDomain>.DomainServices {
      get { return this.DomainServices; }
    }
    ICrmModuleResources DRANOZA.Alvirex.ServiceContext.IServiceContext<ICrmModuleContext, ICrmModuleConfiguration, ICrmModuleUtils, ICrmModuleResources>.Resources {
      get { return this.Resources; }
    }
    ICrmModuleUtils DRANOZA.Alvirex.ServiceContext.IServiceContext<ICrmModuleContext, ICrmModuleConfiguration, ICrmModuleUtils>.Utils {
      get { return this.Utils; }
    }
    #endregion

    #region protected fields
    /// <summary>
    /// This logger is named after this type and is used for the SDK load warning.
    /// </summary>
    protected DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(CrmModuleContext));
    #endregion

    #region properties
    /// <summary>
    /// The context is fetched through GetContext on every access rather than cached in a field.
    /// </summary>
    public IInstallationContext InstallationContext {
      get { return GetContext<IInstallationContext>(); }
    }

    /// <summary>
    /// This comes from the static module instance, not from this context's registrations.
    /// </summary>
    public IAlvirexModuleEx AlvirexModule {
      get { return Modules.AlvirexModule.Instance; }
    }

    public ITranslationContext TranslationContext {
      get { return GetContext<ITranslationContext>(); }
    }

    #endregion
  }
}
