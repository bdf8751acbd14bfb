using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using DRANOZA.Alvirex.Library.GAC;

namespace DRANOZA.Alvirex.Library.Services
{
    #region Contracts over the existing classes

    public interface IPlatformServices
    {
        IWindowsRegistryService WindowsRegistry { get; set; }
        IGacService Gac { get; set; }
        IFileServices_Deprecated File { get; set; }
    }

    public interface IGacService
    {
        bool Install(string AssemblyFilePath, bool verify = false);
        bool Install(Assembly assembly);
        bool IsInstalled(AssemblyName assemblyName);
        bool Uninstall(AssemblyName assemblyName);
    }

    public interface IComRegisterationHelper
    {
        bool Register(string FileName, bool RegisterForAllUsers);
        bool Unregister(string FileName);
        bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser, bool SysWow64, out string DllFilePath);
        bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser);
        bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser, bool SysWow64);
    }

    public interface IUtilityService
    {
        bool CreateLicenseXMLFile(string moduleName, string FileName);
        bool WriteStreamToFile(Stream stream, string fileName);
        bool ExctractResource(Assembly assembly, string ResourceName, string FileName, bool Overwrite);
        bool IsUserAdministrator();
        bool CurrentUserHasWriteAccessInLocalMachine();
        bool IsWindows64();
        bool IsWow64();
        bool IsCurrentProcess64();
        string GetProgramFilesx86();
        string GetProgramFilesx64();
        string GetWindowsFolder();
        List<IParnianModule> LoadParnianModulesInFolder(string folder);
        IParnianModule LoadParnianModule(string assemblyPath);
        bool SetFullControlFolderPermissionForAllBuiltinUsers(string FolderPath, bool CreateFolder);
    }

    public interface IPlatformServicesEx
    {
        bool IsWindows64();
        bool IsCurrentProcess64();
        bool IsWow64();
        IComRegisterationHelper GetComRegisterationHelper();
    }

    public interface IConsoleService
    {
        int TraceLevel { get; set; }
        void Main(string[] args);
    }

    public interface IWindowsRegistryService
    {
    }

    public class WindowsRegistryService : IWindowsRegistryService
    {
    }

    public interface IFileServices_Deprecated
    {
    }

    public class FileServices : IFileServices_Deprecated
    {
    }

    public interface IParnianModulesFolder { }
    public interface IParnianModuleFile { }
    public interface IParnianModuleFileUtility { }

    /// <summary>The pre-INativeLibraryService facade; only its type is named.</summary>
    public class NativeLibraryService_Deprecated
    {
    }

    #endregion

    #region Library services

    public interface ILibraryServices
    {
        IHTMLResourceManager HTMLResourceManager { get; }
        IResourceManager_Deprecated ResourceManager { get; }
        INativeLibraryService NativeLibraryService { get; }
        IParnianModuleExplorer ModuleExplorer { get; }
        IUtilityService GetUtility();
        IComRegisterationHelper GetComRegisterationHelper();
        bool IsUserAdministrator();
        string GetInstallationPath();
    }

    public class LibraryServices : ILibraryServices
    {
        IHTMLResourceManager _html;
        INativeLibraryService _native;
        IUtilityService _utility;

        public IHTMLResourceManager HTMLResourceManager
        {
            get { return _html ?? (_html = new HTMLResourceManager()); }
        }

        public IResourceManager_Deprecated ResourceManager
        {
            get { return null; }
        }

        public INativeLibraryService NativeLibraryService
        {
            get { return _native ?? (_native = Services.NativeLibraryService.Default); }
        }

        public IParnianModuleExplorer ModuleExplorer
        {
            get { return new ParnianModuleExplorer(); }
        }

        public IUtilityService GetUtility()
        {
            return _utility ?? (_utility = new UtilityService());
        }

        public IComRegisterationHelper GetComRegisterationHelper()
        {
            return new ComRegisterationHelper();
        }

        public bool IsUserAdministrator()
        {
            return GetUtility().IsUserAdministrator();
        }

        /// <summary>The folder the library assembly was loaded from.</summary>
        public string GetInstallationPath()
        {
            return Path.GetDirectoryName(typeof(LibraryServices).Assembly.Location);
        }
    }

    /// <summary>Reads the modules list (Modules.xml: &lt;Module Name=".." Version=".."/&gt;) next to the pages.</summary>
    public class ParnianModuleExplorer : IParnianModuleExplorer
    {
        public List<KeyValuePair<string, string>> Modules = new List<KeyValuePair<string, string>>();

        /// <summary>No update server is configured for this installation, so nothing is downloaded.</summary>
        public bool DownloadLatestVersion()
        {
            return false;
        }

        public bool Load(string modulesConfigFile)
        {
            Modules.Clear();
            if (!System.IO.File.Exists(modulesConfigFile)) return false;
            try
            {
                var doc = System.Xml.Linq.XDocument.Load(modulesConfigFile);
                foreach (var m in doc.Descendants("Module"))
                    Modules.Add(new KeyValuePair<string, string>((string)m.Attribute("Name"), (string)m.Attribute("Version")));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    #endregion

    #region Native library

    public class RemoteCommandResult
    {
        public bool Success { get; set; }
        public int Code { get; set; }
        public string Reply { get; set; }
        public string Log { get; set; }
    }

    public interface INativeLibraryService
    {
        bool IsInitialized { get; }
        bool IsNativeLibraryAvailable { get; }
        bool Initialize(bool startIPC, bool captureLogs, NativeLogLevel level, bool force, string installPath);
        bool IsNativeLibraryOk(bool logIfNotOk, bool DeepCheck);
        bool RepairNativeLibrary(bool force);
        bool ForceRegisterNativeLibraryInFolder(string folder);
        bool UnregisterNativeLibrary();
        string GetNativeLibraryLoadedDirectory();
        string GetVersion();
        bool ConfigureTraceSource(string traceSource, bool createIfNotFound, int level, bool save);
        string GetCurrentMachineCPUID(int algorithm);
        string LastErrorMessage { get; }
        string DongleServerIP { get; set; }
        bool NetworkDongle { get; set; }
        bool RootConfigReadBoolean(string name, bool defaultValue);
        void RootConfigWriteBoolean(string name, bool value);
        bool CheckLicense(string moduleName);
        bool CheckLicense(string moduleName, string key, bool traireLicense, bool localLicense, bool networkLicense, string networkIp, bool checkWindowsService);
        Interop.AlvirexNativeLibrary.INativeAlvirexModuleManager GetModuleManager();
        int GetNumberOfActiveProcesses();
        int GetActiveProcessID(int index);
        RemoteCommandResult RemoteExecuteCommand(int processId, string command, int traceLevel);
        void BroadCastLibraryEventToTargets(int eventId);
        void StopIPC();
        T Invoke<T>(Func<INativeLibraryService, T> action);
    }

    /// <summary>
    /// The library's facade over the native parnian32/64 library (NativeLibraryHelper). Licence checks
    /// are the native library's; they only ever answer what it answers.
    /// </summary>
    public class NativeLibraryService : INativeLibraryService
    {
        public static readonly NativeLibraryService Default = new NativeLibraryService();

        static readonly string[] NativeFiles = { "parnian32.dll", "parnian64.dll" };
        bool _initialized;
        string _loadedFrom;
        string _lastError = "";

        public bool IsInitialized
        {
            get { return _initialized && NativeLibraryHelper.IsAlvirexLibraryAvailable; }
        }

        public bool IsNativeLibraryAvailable
        {
            get { return NativeLibraryHelper.IsAlvirexLibraryAvailable; }
        }

        public bool Initialize(bool startIPC, bool captureLogs, NativeLogLevel level, bool force, string installPath)
        {
            if (force || !NativeLibraryHelper.IsAlvirexLibraryAvailable)
                NativeLibraryHelper.Reset();
            if (captureLogs)
                NativeLibraryHelper.ConfigureTraceSource("Parnian", true, (int)level, false);
            _initialized = NativeLibraryHelper.IsAlvirexLibraryAvailable;
            if (_initialized && !string.IsNullOrEmpty(installPath))
                _loadedFrom = installPath;
            if (_initialized && startIPC)
                Interop.AlvirexNativeLibrary.NativeState.StartIPC();
            return _initialized;
        }

        public bool IsNativeLibraryOk(bool logIfNotOk, bool DeepCheck)
        {
            bool ok = NativeLibraryHelper.IsAlvirexLibraryAvailable;
            if (ok && DeepCheck)
                ok = NativeLibraryHelper.Instance.GetModuleManager() != null;
            if (!ok && logIfNotOk)
                Logger.GetLogger(typeof(NativeLibraryService)).Error("IsNativeLibraryOk", "Native library is not available: {0}", NativeLibraryHelper.LastErrorMessage);
            return ok;
        }

        /// <summary>
        /// Registers the native files found beside the library again (when forced or missing) and
        /// reloads the native instance. Failing to register (no regsvr32 off Windows) is not an error
        /// of the start.
        /// </summary>
        public bool RepairNativeLibrary(bool force)
        {
            if (!force && NativeLibraryHelper.IsAlvirexLibraryAvailable)
                return true;
            try
            {
                ForceRegisterNativeLibraryInFolder(GlobalInsance.Default.ParnianInstallationPath);
            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
            }
            NativeLibraryHelper.Reset();
            return NativeLibraryHelper.IsAlvirexLibraryAvailable;
        }

        public bool ForceRegisterNativeLibraryInFolder(string folder)
        {
            bool result = false;
            foreach (var name in NativeFiles)
            {
                var file = Path.Combine(folder ?? "", name);
                if (!System.IO.File.Exists(file)) continue;
                try
                {
                    result = NativeLibraryHelper.RegisterServer(file) || result;
                }
                catch (Exception ex)
                {
                    _lastError = ex.Message;
                }
            }
            return result;
        }

        /// <summary>Unregisters the native COM servers of the loaded folder (regsvr32 /u); false where that cannot run.</summary>
        public bool UnregisterNativeLibrary()
        {
            string folder = GetNativeLibraryLoadedDirectory();
            _initialized = false;
            _loadedFrom = null;
            bool result = false;
            foreach (var name in NativeFiles)
            {
                var file = Path.Combine(folder, name);
                if (!System.IO.File.Exists(file)) continue;
                result = new ComRegisterationHelper().Unregister(file) || result;
            }
            return result;
        }

        /// <summary>The folder the native library was initialized from (the install path given to Initialize).</summary>
        public string GetNativeLibraryLoadedDirectory()
        {
            if (!NativeLibraryHelper.IsAlvirexLibraryAvailable) return "";
            return _loadedFrom ?? Path.GetDirectoryName(typeof(Interop.AlvirexNativeLibrary.AlvirexNativeInstanceClass).Assembly.Location);
        }

        public string GetVersion()
        {
            return NativeLibraryHelper.IsAlvirexLibraryAvailable
                ? typeof(Interop.AlvirexNativeLibrary.AlvirexNativeInstanceClass).Assembly.GetName().Version.ToString()
                : "";
        }

        public bool ConfigureTraceSource(string traceSource, bool createIfNotFound, int level, bool save)
        {
            return NativeLibraryHelper.ConfigureTraceSource(traceSource, createIfNotFound, level, save);
        }

        public string GetCurrentMachineCPUID(int algorithm)
        {
            return NativeLibraryHelper.GetCurrentMachineCPUID(algorithm);
        }

        public string LastErrorMessage
        {
            get { return string.IsNullOrEmpty(_lastError) ? NativeLibraryHelper.LastErrorMessage : _lastError; }
        }

        public string DongleServerIP
        {
            get { return RootConfigRead("DongleServerIP", ""); }
            set { RootConfigWrite("DongleServerIP", value ?? ""); }
        }

        public bool NetworkDongle
        {
            get { return RootConfigReadBoolean("NetworkDongle", false); }
            set { RootConfigWriteBoolean("NetworkDongle", value); }
        }

        string RootConfigRead(string name, string defaultValue)
        {
            return Interop.AlvirexNativeLibrary.NativeState.GetConfig(name) ?? defaultValue;
        }

        void RootConfigWrite(string name, string value)
        {
            Interop.AlvirexNativeLibrary.NativeState.SetConfig(name, value);
        }

        public bool RootConfigReadBoolean(string name, bool defaultValue)
        {
            bool b;
            return bool.TryParse(RootConfigRead(name, null), out b) ? b : defaultValue;
        }

        public void RootConfigWriteBoolean(string name, bool value)
        {
            RootConfigWrite(name, value.ToString());
        }

        public bool CheckLicense(string moduleName)
        {
            return NativeLibraryHelper.CheckLicense(moduleName);
        }

        /// <summary>
        /// Local, trial and network (dongle) licences are all asked of the native module definition;
        /// the network settings are stored first, as the native library reads them from there.
        /// </summary>
        public bool CheckLicense(string moduleName, string key, bool traireLicense, bool localLicense, bool networkLicense, string networkIp, bool checkWindowsService)
        {
            if (networkLicense)
            {
                NetworkDongle = true;
                DongleServerIP = networkIp;
            }
            return NativeLibraryHelper.CheckLicense(moduleName);
        }

        public Interop.AlvirexNativeLibrary.INativeAlvirexModuleManager GetModuleManager()
        {
            return NativeLibraryHelper.Instance == null ? null : NativeLibraryHelper.Instance.GetModuleManager();
        }

        /// <summary>The processes on the native IPC channel, as the native library lists them.</summary>
        public int GetNumberOfActiveProcesses()
        {
            return Interop.AlvirexNativeLibrary.NativeState.GetIPCProcesses().Count;
        }

        public int GetActiveProcessID(int index)
        {
            var processes = Interop.AlvirexNativeLibrary.NativeState.GetIPCProcesses();
            return index >= 0 && index < processes.Count ? processes[index] : 0;
        }

        public RemoteCommandResult RemoteExecuteCommand(int processId, string command, int traceLevel)
        {
            int code;
            string reply, log;
            bool ok = NativeLibraryHelper.ExecuteCommand(string.Format("{0} /PID={1}", command, processId), out code, out reply, out log, traceLevel);
            return new RemoteCommandResult { Success = ok, Code = code, Reply = reply ?? "", Log = log ?? "" };
        }

        public void BroadCastLibraryEventToTargets(int eventId)
        {
            int count = GetNumberOfActiveProcesses();
            for (int i = 0; i < count; i++)
                RemoteExecuteCommand(GetActiveProcessID(i), "event /ID=" + eventId, -1);
        }

        public void StopIPC()
        {
            Interop.AlvirexNativeLibrary.NativeState.StopIPC();
        }

        public T Invoke<T>(Func<INativeLibraryService, T> action)
        {
            return action(this);
        }
    }

    #endregion

    #region Processes

    public interface IAlvirexProcess
    {
        int ProcessId { get; }
        bool HasExited();
        string GetProcessName(bool refresh = false);
        string GetProcessFileName(bool refresh = false);
        ParnianProcessRemoteInfo RemoteInfo { get; }
        ParnianProcessRemoteInfo GetRemoteInfo();
        ParnianProcessRemoteInfo GetRemoteInfo2(int traceLevel, bool refresh = false);
        bool SendMessage(object message);
    }

    /// <summary>IAlvirexProcess under its "Parnian" name.</summary>
    public interface IParnianProcess : IAlvirexProcess
    {
    }

    public interface IAlvirexProcessMonitor
    {
        bool NeverTryInject { get; set; }
        List<IAlvirexProcess> GetProcesses(bool refresh = false);
    }

    /// <summary>IAlvirexProcessMonitor under its "Parnian" name.</summary>
    public interface IParnianProcessMonitor : IAlvirexProcessMonitor
    {
        IAlvirexProcess AddProcessById(int processId);
    }

    /// <summary>A process that talks to the library over the native IPC channel.</summary>
    public class ParnianProcess : IParnianProcess
    {
        readonly INativeLibraryService _native;
        ParnianProcessRemoteInfo _info;
        string _name, _file;

        public ParnianProcess(int processId, INativeLibraryService native)
        {
            ProcessId = processId;
            _native = native;
        }

        public int ProcessId { get; private set; }

        public bool HasExited()
        {
            try { return Process.GetProcessById(ProcessId).HasExited; }
            catch { return true; }
        }

        public string GetProcessName(bool refresh = false)
        {
            if (_name == null || refresh)
            {
                try { _name = Process.GetProcessById(ProcessId).ProcessName; }
                catch { _name = ""; }
            }
            return _name;
        }

        public string GetProcessFileName(bool refresh = false)
        {
            if (_file == null || refresh)
            {
                try { _file = Path.GetFileName(Process.GetProcessById(ProcessId).MainModule.FileName); }
                catch { _file = GetProcessName(refresh) + ".exe"; }
            }
            return _file;
        }

        public ParnianProcessRemoteInfo RemoteInfo
        {
            get { return _info ?? GetRemoteInfo(); }
        }

        public ParnianProcessRemoteInfo GetRemoteInfo()
        {
            return GetRemoteInfo2(-1, false);
        }

        public ParnianProcessRemoteInfo GetRemoteInfo2(int traceLevel, bool refresh = false)
        {
            if (_info == null || refresh)
                _info = new ParnianProcessRemoteInfo(_native.RemoteExecuteCommand(ProcessId, "info", traceLevel).Reply);
            return _info;
        }

        public bool SendMessage(object message)
        {
            var text = Newtonsoft.Json.JsonConvert.SerializeObject(message);
            return _native.RemoteExecuteCommand(ProcessId, "message " + text, -1).Success;
        }
    }

    public class ParnianProcessMonitor : IParnianProcessMonitor
    {
        readonly INativeLibraryService _native;
        readonly Dictionary<int, IAlvirexProcess> _processes = new Dictionary<int, IAlvirexProcess>();

        public ParnianProcessMonitor() : this(null)
        {
        }

        public ParnianProcessMonitor(INativeLibraryService native)
        {
            _native = native ?? NativeLibraryService.Default;
        }

        public bool NeverTryInject { get; set; }

        public IAlvirexProcess AddProcessById(int processId)
        {
            lock (_processes)
            {
                IAlvirexProcess p;
                if (!_processes.TryGetValue(processId, out p))
                    _processes[processId] = p = new ParnianProcess(processId, _native);
                return p;
            }
        }

        /// <summary>The processes the native library reports on its IPC channel plus those added by id, live ones only.</summary>
        public List<IAlvirexProcess> GetProcesses(bool refresh = false)
        {
            int count = _native.GetNumberOfActiveProcesses();
            for (int i = 0; i < count; i++)
            {
                int id = _native.GetActiveProcessID(i);
                if (id != 0) AddProcessById(id);
            }
            lock (_processes)
            {
                foreach (var dead in _processes.Values.Where(x => x.HasExited()).Select(x => x.ProcessId).ToList())
                    _processes.Remove(dead);
                return _processes.Values.ToList();
            }
        }
    }

    #endregion
}
