using System.Runtime.InteropServices;

namespace DRANOZA.Alvirex.Office
{
    [Guid("EAA4976A-45C3-4CC5-BC0B-E474F4C3C83F")]
    [ComVisible(true)]
    public interface IOfficeManagedComHelper
    {
        void ShowHelp();
        int Execute(string args);
    }
}
