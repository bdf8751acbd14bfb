/*
 * Declares module-wide operations: running the default installation saga or a given one, running a
 * command line, checking the license and asking whether preliminary fixups need a restart. It also
 * gives access to the localization and installation services.
 */
using System;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using DRANOZA.Alvirex.SharePoint.Installation;

namespace DRANOZA.Alvirex.SharePoint
{
    public interface ISharePointModuleServices
    {
		bool ExcecuteDefaultInstallationSaga(Action<InstallationOptions> configure);
		void ExcuteCommandLine(string cmdLine);
		bool ExecuteInstallationSaga(ISagaAction sagaAction, Action<SagaExecutionContext> configureContext);
		bool CheckLicense();
        DRANOZA.Alvirex.SharePoint.Localization.ILocalizationServices LocalizationServices { get; }
        IInstallationServices InstallationServices { get; }
        bool ShouldRestartDueToPriliminrayFixups();
    }
}
