using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Saga;
using System;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// Binds the SharePoint module's configuration, utilities, resources, application and domain
    /// services together, with the context type as its own first type argument.
    /// </summary>
    public interface ISharePointModuleContext : IModuleContext<ISharePointModuleContext, SharePointModuleConfiguration, SharePointModuleUtility, SharePointModuleResources, ISharePointModuleApplication, ISharePointModuleDomain>
    {
    }

    /// <summary>
    /// Application-level entry point of the module: the module services plus a saga runner that
    /// shows the default dialogue.
    /// </summary>
    public interface ISharePointModuleApplication : IContextApplication<ISharePointModuleContext>, ISharePointModuleServices
    {
        bool ExecuteInstallationSaga(ISagaAction sagaAction);
    }
}
