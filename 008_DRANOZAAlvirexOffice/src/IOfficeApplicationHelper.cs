using System;

namespace DRANOZA.Alvirex.Office
{
    public interface IOfficeApplicationHelper : IHealthServiceMethod, IDisposable
    {
        IOfficeApplicationHelper Initialize(OfficeApplicationNames name, OfficeApplicationVersions version, Bitness bitness);
        IAddinRegistryHelper CurrentUser { get; }
        IAddinRegistryHelper LocalMachine { get; }
        OfficeApplicationNames Name { get; }
        Bitness Bitness { get; }
        OfficeApplicationVersions Version { get; }
        IAddinRegistryHelper GetCurrentUserRegistrySettings(bool refresh = false, bool create = false);
        IAddinRegistryHelper GetLocalMachineRegistrySettings(bool refresh = false, bool create = false);
        string GetInstallationPath(bool refresh = false);
        bool IsInstalled { get; }
        bool EnableAddin();
        bool DisableAddin();
        bool IsAddinEnabled();
        void Test();
    }
}
