using DRANOZA.Alvirex.CRM2016.Installation;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    public interface IWebResourceSaga : IInstallerSaga
    {
        IWebResourceSaga init(InstallationOptions options);
    }

    public interface IUploadTranslationInstallerTask : IInstallerSaga
    {
        IUploadTranslationInstallerTask Initialize();
    }

    public interface IProvisionPersianLanguageInstallerTask : IInstallerSaga
    {
        IProvisionPersianLanguageInstallerTask Initialize(ICrmModuleUtils utils, IOrganizationServiceEx organizationService);
    }

    public interface IAppJsFixupSaga : IInstallerSaga { }

    public interface IBuildXmlFilesSaga : IInstallerSaga { }

    public interface IStaticFilesSaga : IInstallerSaga { }
}
