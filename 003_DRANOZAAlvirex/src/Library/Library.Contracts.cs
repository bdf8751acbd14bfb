using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library.Services;

namespace DRANOZA.Alvirex.Library
{
    #region Modules

    /// <summary>
    /// A module plug-in (CRM, Office, SharePoint, P6): what the home page, the licence form and the
    /// diagnostics show and run. IAlvirexModule is the same contract under its other name.
    /// </summary>
    public interface IParnianModule
    {
        string Name { get; }
        string DisplayName { get; }
        bool IsActive { get; }
        bool IsEnabled { get; }
        bool IsValid { get; }
        bool Islicensed { get; }
        void ReadStatus(bool reRead);
        bool DoEnable();
        bool DoDisable();
        void Enable();
        void Disable();
        void Settings();
        void Diagnostics();
        void LicenceManagement();
        IBrowserController GetController(string path);
        void InitializeControls();
        int Launch(string arg);
        DiagnosticsItems DiagnosticItems { get; }
        DiagnosticsItems InstallDiagnosticItems { get; }
        DiagnosticsItems UninstallDiagnosticItems { get; }
    }

    /// <summary>The module contract under its "Alvirex" name (joined to IParnianModule).</summary>
    public interface IAlvirexModule : IParnianModule
    {
    }

    /// <summary>A module as the native library sees it (status, licence file).</summary>
    public interface IParnianModuleEx : IParnianModule
    {
        Interop.AlvirexNativeLibrary.INativeAlvirexModuleDef GetModuleDef();
    }

    /// <summary>IParnianModuleEx under its "Alvirex" name.</summary>
    public interface IAlvirexModuleEx : IAlvirexModule, IParnianModuleEx
    {
    }

    public enum ParnianModuleType
    {
        ManagedModule = 1,
        NativeModule = 2
    }

    /// <summary>The tray application that hosts modules.</summary>
    public interface IParnianApplication
    {
        ContextMenuStrip GetContextMenu();
        IParnianTrayIcon TrayIcon { get; }
    }

    public interface IParnianModuleExplorer
    {
        bool DownloadLatestVersion();
        bool Load(string modulesConfigFile);
    }

    #endregion

    #region Logging and trace plumbing

    /// <summary>The native trace callback: one formatted line with its level.</summary>
    public interface IListenerInterface
    {
        void SendLog(string str, int iLevel, int threadID, int processID);
    }

    public interface IAlvirexLibrary
    {
        object CreateListener(string traceSource, IListenerInterface listener);
    }

    public enum LogMessageType
    {
        Talk = 0,
        Error = 1,
        CriticalError = 2,
        Start = 3,
        Debug = 4
    }

    /// <summary>Native trace levels (the value travels as int through trace listeners).</summary>
    public enum LogLevels
    {
        CriticalError = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5,
        Talk = 6,
        CriticalInformation = 7,
        Detail = 10,
        Failure = 11,
        Success = 12,
        Success2 = 13,
        Skip = 14
    }

    public enum NativeLogLevel
    {
        None = 0,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5,
        Detail = 10
    }

    public interface IParnianLogManager
    {
        ILogger InternalGetLogger(Type type);
        bool Log2Parnian { get; }
    }

    #endregion

    #region Diagnostics

    public enum DiagnosticsStatus
    {
        OK,
        InError
    }

    public interface IDiagnosticsItem
    {
        string Caption { get; }
        string Description { get; }
        DiagnosticsStatus Status { get; set; }
        bool IsMandatory { get; }
        bool IsMandatoryUninstall { get; }
        bool Install();
        bool Uninstall();
    }

    public interface IDiagnosticsComponent
    {
        DiagnosticsItems Items { get; set; }
        bool Install();
        bool Uninstall();
    }

    public enum HealtCheckStatus
    {
        Healthy,
        Unhealthy,
        Warning
    }

    #endregion

    #region Licence request

    /// <summary>A licence request/licence as XML (read and written by XmlSerializer).</summary>
    public class LicenseFile
    {
        public string CpuID { get; set; }
        public string ModuleName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string ComputerName { get; set; }
        public string MacAddress { get; set; }
        public string UUIDMainBoard { get; set; }
        public string HDDSerialNumber { get; set; }
        public string LicensedUser { get; set; }
        public string ActiveDirectoryGUID { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ExepirationDate { get; set; }
        public int AlgorithmID { get; set; }
    }

    /// <summary>The hardware identifiers a licence request is bound to.</summary>
    public static class LicenseManagement
    {
        public static string GetMACAddress()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback && x.GetPhysicalAddress().GetAddressBytes().Length > 0)
                    .OrderByDescending(x => x.OperationalStatus == OperationalStatus.Up)
                    .FirstOrDefault();
                return nic == null ? "" : nic.GetPhysicalAddress().ToString();
            }
            catch
            {
                return "";
            }
        }

        public static string GetUUID()
        {
            var value = Wmi("Win32_ComputerSystemProduct", "UUID");
            if (string.IsNullOrEmpty(value))
                value = ReadFirstLine("/sys/class/dmi/id/product_uuid", "/etc/machine-id");
            return value;
        }

        public static string GetHDDSerial()
        {
            var value = Wmi("Win32_PhysicalMedia", "SerialNumber");
            if (string.IsNullOrEmpty(value))
                value = ReadFirstLine("/sys/block/sda/device/serial", "/sys/block/vda/serial");
            return value;
        }

        static string Wmi(string cls, string property)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return "";
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + cls))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        var v = mo[property];
                        if (v != null && v.ToString().Trim() != "") return v.ToString().Trim();
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        static string ReadFirstLine(params string[] files)
        {
            foreach (var f in files)
            {
                try
                {
                    if (File.Exists(f))
                    {
                        var line = File.ReadAllLines(f).FirstOrDefault();
                        if (!string.IsNullOrEmpty(line)) return line.Trim();
                    }
                }
                catch
                {
                }
            }
            return "";
        }
    }

    #endregion

    #region Messages

    [DRANOZA.Alvirex.Attributes.Command("checklicense", "Check the licence of a module", "checklicense <ModuleName>")]
    public class CheckLicenseCommand
    {
        [DRANOZA.Alvirex.Attributes.CommandArgument(true)]
        public string ModuleName { get; set; }

        public override string ToString()
        {
            return string.Format("CheckLicense(ModuleName={0})", ModuleName);
        }
    }

    public class LibraryEvent
    {
        public enum EventId
        {
            ACTIVATED = 1,
            DEACTIVATED = 2
        }
    }

    public class DisplayNotificationOptions
    {
        public enum IconOptions
        {
            Info,
            Warning,
            Cross
        }

        public string Message { get; set; }
        public string Name { get; set; }
        public int TopicId { get; set; }
        public string TopicName { get; set; }
        public IconOptions Icon { get; set; }
    }

    /// <summary>What to do with the library's Windows service (Alvirex32.exe).</summary>
    public class InstallationServiceOptions
    {
        public enum Actions
        {
            InstallAndStart,
            Uninstall,
            StopAndUnstall
        }

        public Actions Action { get; set; }
        public string AlvirexServiceFileName { get; set; }
    }

    public interface IParnianInstallationServices
    {
        bool InstallWindowsService(Action<InstallationServiceOptions> configure);
        bool IsWindowsServiceInstalled();
        bool IsWindowsServiceRunning();
    }

    #endregion

    #region Application

    /// <summary>How the hosting program runs (set by the consoles through x.Parnian().Mode).</summary>
    public enum ApplicationModes
    {
        Unknown = 0,
        ParnianDesktop,
        ParnianService,
        UserInterface,
        IPCService,
        UI,
        Service
    }

    public static class ParnianApplication
    {
        public static readonly ParnianApplicationUtils Utils = new ParnianApplicationUtils();
    }

    public class ParnianApplicationUtils
    {
        public ApplicationModes GetCurrentApplicationMode()
        {
            return DRANOZA.Alvirex.ServiceContext.SimpleConfiguration<ParnianModuleConfiguration>.Current.Mode;
        }
    }

    public interface IParnianApplicationServices
    {
    }

    /// <summary>Marker of the old extension point (GetParnianLibrary hangs on it).</summary>
    public interface IExtennsionPoint
    {
    }

    #endregion

    #region Deprecated object factory and resources

    public interface IObjectFactory_deprecated
    {
        T GetObject<T>() where T : class;
        T GetObject<T>(bool Create) where T : class;
        void SetObject<T>(T Object) where T : class;
        bool HasObject(Type type);
        T CreateObject<T>() where T : class;
        void SetObjectCreator<TI, TC>() where TI : class where TC : class, new();
        bool HasObjectCreator(Type type);
        void Reset();
        void ResetObjects();
    }

    public interface IResourceManager_Deprecated
    {
    }

    #endregion

    #region Platform

    public static class OsVersionHelper
    {
        public enum Platform
        {
            X86,
            X64,
            Unknown
        }

        public static Platform GetPlatform()
        {
            return Environment.Is64BitOperatingSystem ? Platform.X64 : Platform.X86;
        }
    }

    #endregion
}

namespace DRANOZA.Alvirex.Library.MockTest
{
    using DRANOZA.Alvirex.Library.BeldeTo.Attributes;

    /// <summary>Reports the BeldeTo state and the rider (hook) types found in the loaded assemblies.</summary>
    public static class TestClass
    {
        public static int TestMocks(ILogger logger)
        {
            const string mName = "TestMocks";
            logger.Talk(mName, "BeldeTo active: {0}", NativeLibraryHelper.IsBeldeToActive);
            int count = 0;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var t in types)
                {
                    if (t.IsDefined(typeof(RiderType), false))
                    {
                        logger.Talk(mName, "Rider: {0} ({1})", t.FullName, asm.GetName().Name);
                        count++;
                    }
                }
            }
            logger.Talk(mName, "{0} rider(s) found.", count);
            return count;
        }
    }
}
