/*
 * Operation codes used to pick installer sagas, for example through GetInstallerTask. Values cover
 * connection tests, language-pack building and deployment, post-deploy steps, date-module enabling
 * and disabling, IISRESET and translation upload. No member has an explicit value, so Unkown, the
 * first one, is the default.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public enum KnownOperations
    {
        Unkown,
        TestConnection,
        InstallLangPack,
        CreateTranslationArchive,
        BuildLangPack,
        EnablePersianDate,
        DisablePersianDate,
        Unspecifies,
        Synch,
        SyncApply,
        BuildArchiveFromRepository,
        BuildXmlFiles,
        BuildAssemblies,
        DeployFiles,
        DeployAssemblies,
        PostDeployWebResources,
        PostDeployUpdateLangPackVersion,
        PostDeployFixOfficeTemplates,
        PostDeployStaticFiles,
        PersianDateEnableModule,
        PersianDateFixDateJs,
        PersianDateSqlClr,
        IISRESET,
        ProvisionPersianLanguage,
        UploadTranslation,
        AppUIFixup,
        DateJsFixup
    }
}
