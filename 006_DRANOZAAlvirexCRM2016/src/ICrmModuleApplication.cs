/*
 * Declares the CRM module's application surface, joining context-application access with
 * ICrmServives. Installation, build and generic work is handed out as sagas: each Get*Saga method
 * takes a configuration callback and returns an ISagaAction, while the Execute* methods return a
 * bool result. ShouldRestartDueToPriliminrayFixups returns a nullable bool, so callers must handle
 * null as well as true and false.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Saga;
using System;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface ICrmModuleApplication : IContextApplication<ICrmModuleContext>, ICrmServives
    {
        ITranslationApplicationServices TranslationServices { get; }
        IInstallationServices InstallationServices { get; }
        ISagaAction GetInstallationSaga(Action<GetInstallationSagaOptions> configure); 
        bool ExecuteDefaultInstallationSaga();
        bool ExecuteDefaultUninstallSaga();
        bool? ShouldRestartDueToPriliminrayFixups();    
        void DisplayLicenseManagementForm();
        bool CheckLicesne();
        bool IsModuleEnabled();
        bool EnableModule();
        bool DisableModule();
        bool ExceuteEnableAlvirexModuleSaga();
        ISagaAction GetGenericSaga(Action<InstallationOptions> configure); 
        bool ExportTranslation(string fileName, bool zipFile = false);
        ISagaAction GetBuildSaga(Action<GetInstallationSagaOptions> configure);
    }
}
