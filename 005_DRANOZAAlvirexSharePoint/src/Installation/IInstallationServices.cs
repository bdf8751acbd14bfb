/*
 * Declares installation operations: building a named saga from options, installing, adding,
 * removing or detecting the Persian calendar in SPDateUtil, fixing workflow actions and verifying
 * the localization source folder.
 */
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.SharePoint.Installation
{
    public interface IInstallationServices
    {
        ISagaAction GetSaga(InstallationOptions context, string sagaName);
        bool Install(InstallationOptions options);
        bool AddPersianCalendarToSPDateUtil();
        bool RemovePersianCalendarToSPDateUtil();
        bool IsPersinCalendarAdded();
        bool FixWorkflowActions();
        bool VerifyLocalizationSourceFolder(InstallationOptions options);
     }


}
