/*
 * Native helpers bound to the platform context: COM ProgID and CLSID conversion both ways, and a
 * WOW64 check on a process handle. The nullable results allow for no answer.
 */
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Services.Platform
{
    public interface INativeServices : IContextService<IPlatformServiceContext>
    {
        string ProgIDFromCLSID(System.Guid classId);

        System.Guid? CLSIDFromProgID(string progId);

        bool? IsProcessWow64(System.IntPtr handle);
    }
}
