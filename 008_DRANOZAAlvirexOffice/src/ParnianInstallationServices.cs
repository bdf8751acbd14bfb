using System;
using System.IO;
using DRANOZA.Alvirex.Library;
using OpenSource;

namespace DRANOZA.Alvirex.Office
{
    /// <summary>
    /// Installs, starts, stops and removes the Parnian Windows service (Parnian32.exe beside the
    /// module) through the service control manager.
    /// </summary>
    public class ParnianInstallationServices : IParnianInstallationServices
    {
        public const string ServiceName = "ParnianService";
        public const string ServiceDisplayName = "Parnian Service";

        public bool IsWindowsServiceInstalled() => ServiceInstaller.ServiceIsInstalled(ServiceName);

        public bool IsWindowsServiceRunning() => ServiceInstaller.GetServiceStatus(ServiceName) == ServiceState.Running;

        /// <summary>
        /// Runs the requested action; true when the service ends in the state the action asks for.
        /// </summary>
        public bool InstallWindowsService(Action<InstallationServiceOptions> configure)
        {
            var options = new InstallationServiceOptions
            {
                Action = InstallationServiceOptions.Actions.InstallAndStart,
                AlvirexServiceFileName = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ParnianOfficeResources.Constants.PanianExe)
            };
            configure?.Invoke(options);
            switch (options.Action)
            {
                case InstallationServiceOptions.Actions.InstallAndStart:
                    if (!File.Exists(options.AlvirexServiceFileName)) return false;
                    ServiceInstaller.InstallAndStart(ServiceName, ServiceDisplayName, options.AlvirexServiceFileName);
                    return IsWindowsServiceRunning();
                case InstallationServiceOptions.Actions.StopAndUnstall:
                    if (IsWindowsServiceRunning()) ServiceInstaller.StopService(ServiceName);
                    if (IsWindowsServiceInstalled()) ServiceInstaller.Uninstall(ServiceName);
                    return !IsWindowsServiceInstalled();
                default:
                    if (IsWindowsServiceInstalled()) ServiceInstaller.Uninstall(ServiceName);
                    return !IsWindowsServiceInstalled();
            }
        }
    }
}
