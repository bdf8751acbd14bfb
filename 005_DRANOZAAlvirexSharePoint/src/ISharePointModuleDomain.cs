/*
 * Combines the module's application, services and context-bound interfaces for
 * ISharePointModuleContext into one domain contract. It adds getters for the installation helper,
 * the module-status object, the localization service context and the installation context.
 */
using DRANOZA.Alvirex.SharePoint.Installation;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using System.Diagnostics.Contracts;

namespace DRANOZA.Alvirex.SharePoint
{
    public interface ISharePointModuleDomain : ISharePointModuleApplication,
                                               ISharePointModuleServices,
                                               IContextApplication<ISharePointModuleContext>,
                                               IContextDomainServices<ISharePointModuleContext>
    {
        IInstallationServices InstallationHelper { get; }
        IParnianModuleEx ParnianModule { get; }
        Localization.ILocalzationServiceContext LocalizationServiceContext { get; }
        IInstallationContext InstallationContext { get; }
    }
}
