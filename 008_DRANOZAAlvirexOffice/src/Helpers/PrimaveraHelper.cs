using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Library.Services;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Office.Helpers
{
    /// <summary>
    /// Finds the Primavera P6 desktop client (PM.exe): its install folder from the registry, its
    /// version from the file, and its running process.
    /// </summary>
    public class PrimaveraHelper : IPrimaveraHelper
    {
        public const string PrimaveraRegistryKey = @"SOFTWARE\Oracle\Primavera P6\P6 Professional";
        public const string InstallDirValue = "InstallDir";
        public const string ExeName = "PM.exe";

        public string GetInstallationDirectory()
        {
            foreach (var path in new[] { PrimaveraRegistryKey, PrimaveraRegistryKey.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\") })
            {
                using (var key = Registry.LocalMachine.OpenSubKey(path, false))
                {
                    var dir = key?.GetValue(InstallDirValue) as string;
                    if (!string.IsNullOrEmpty(dir)) return dir;
                }
            }
            return null;
        }

        public string GetPrimaveraExePath()
        {
            var dir = GetInstallationDirectory();
            return dir == null ? null : Path.Combine(dir, ExeName);
        }

        public bool IsPrimaveraInstalled()
        {
            var exe = GetPrimaveraExePath();
            return exe != null && File.Exists(exe);
        }

        public FileVersionInfo GetFileVersion()
            => IsPrimaveraInstalled() ? FileVersionInfo.GetVersionInfo(GetPrimaveraExePath()) : null;

        public string GetInstalledProductName() => GetFileVersion()?.ProductName;

        public string GetInstalledProductVersion() => GetFileVersion()?.ProductVersion;

        /// <summary>
        /// Major versions the add-in supports; the dongle module is PRIMAVERA17.
        /// </summary>
        public string[] GetSupportedVersions() => new[] { "17" };

        public bool IsSupportedVersion()
        {
            var version = GetFileVersion();
            return version != null && GetSupportedVersions().Contains(version.FileMajorPart.ToString());
        }

        public Process GetPrimaveraRunningInstance()
            => Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExeName)).FirstOrDefault();

        /// <summary>
        /// Hands the running PM.exe to the library's process monitor, which injects the module.
        /// </summary>
        public bool TryInject()
        {
            var process = GetPrimaveraRunningInstance();
            return process != null && ParnianOfficeContext.Instance.GetParnianContext().ProcessMonitor.AddProcessById(process.Id) != null;
        }

        public ParnianProcessRemoteInfo GetRemoteInfo()
        {
            var process = GetPrimaveraRunningInstance();
            return process == null ? null : ParnianOfficeContext.Instance.GetParnianContext().ProcessMonitor.AddProcessById(process.Id).GetRemoteInfo2(-1, false);
        }
    }
}
