/*
 * Installation services that fetch the latest or default translation zip and hand out an installer
 * saga for a KnownOperations value. They also expose the module, options and utilities.
 */
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public interface IInstallationServices
    {
        TranslationZipFile GetLatestTranslationZip();
        TranslationZipFile GetDefaultTranslationZip();
        IAlvirexModule AlvirexModule { get; }
        IInstallerSaga GetInstallerTask(KnownOperations operation);
        InstallationOptions Options { get; }
        ICrmModuleUtils Utils { get; }   
    }
}
