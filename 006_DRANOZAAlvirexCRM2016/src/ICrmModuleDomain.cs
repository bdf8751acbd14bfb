/*
 * Domain-layer contract that inherits the whole application surface, gains domain-service access
 * to the CRM context and StatusCommmand message handling, and exposes the installation and
 * translation contexts.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Messages;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface ICrmModuleDomain :    ICrmModuleApplication, 
                                                       IContextDomainServices<ICrmModuleContext>,
                                                       IMessageHandler<StatusCommmand>
    {
        IInstallationContext InstallationContext { get; }
        ITranslationContext TranslationContext { get; }
    }
}
