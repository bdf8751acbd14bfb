using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Office
{
    public interface IParnianOfficeApplication : IContextApplication<IParnianOfficeContext>
    {
        void ExecuteDefaultInstallationSaga();
        ISagaAction GetInstallFontsSaga();
        IParnianModuleEx GetOfficeModule();
        bool IsParnianOnStartup();
    }
}
