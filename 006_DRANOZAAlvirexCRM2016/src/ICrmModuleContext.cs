/*
 * Binds the module's configuration, utilities, resources, application and domain interfaces into
 * one generic module context, and adds installation and translation sub-contexts plus the extended
 * module.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface ICrmModuleContext : IModuleContext<ICrmModuleContext, ICrmModuleConfiguration, ICrmModuleUtils, ICrmModuleResources, ICrmModuleApplication, ICrmModuleDomain>
    {
        IInstallationContext InstallationContext { get; }
        ITranslationContext TranslationContext { get; }
        IAlvirexModuleEx AlvirexModule { get; }
    }
}
