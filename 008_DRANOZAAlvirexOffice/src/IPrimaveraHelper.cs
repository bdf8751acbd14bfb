using DRANOZA.Alvirex.Library.Services;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Office
{
    public interface IPrimaveraHelper
    {
        bool IsPrimaveraInstalled();
        string GetInstalledProductName();
        string GetInstallationDirectory();
        string GetPrimaveraExePath();
        FileVersionInfo GetFileVersion();
        string GetInstalledProductVersion();
        string[] GetSupportedVersions();
        bool IsSupportedVersion();
        Process GetPrimaveraRunningInstance();
        bool TryInject();
        ParnianProcessRemoteInfo GetRemoteInfo();
    }
}
