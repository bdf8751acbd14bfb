using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.Office.Helpers
{
    public interface IParnianStartUpHelper
    {
        bool IsParnianOnStartup();
        bool AddParnianToStartUp(string path = null, string args = "");
        bool RemoveParnianFromStartUp();
        ISagaAction GetSagaAction(bool removeFromStartUp);
        IParnianStartUpHelper init(IWindowsStartupHelper startUpHelper = null, string parnianPath = null);
    }
}
