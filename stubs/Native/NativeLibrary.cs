// Stand-in for the native parnian32/64 COM library as tlbimp exposes it (Interop.AlvirexNativeLibrary):
// the instance, its module manager and module definitions, the trace-listener and logger coclasses and
// the configuration section. The root configuration and the record of the processes that started IPC
// are kept for the machine, in one file of the folder PARNIAN_NATIVE_STATE names (default: a folder
// under the temp path); the rest in memory. Every licence, licence-file and dongle check refuses: no
// key, file, setting or date makes CheckLicense/CheckLicenseFile return true.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Interop.AlvirexNativeLibrary
{
    public interface INativeAlvirexModuleDef
    {
        string Name { get; }
        string LicenseFile { get; set; }
        bool IsValid { get; }
        void Update();
        bool CheckLicense();
    }

    public interface INativeAlvirexModuleManager
    {
        INativeAlvirexModuleDef AddModule(string name);
    }

    public interface IAlvirexNativeInstance
    {
        void Initialize();
        void ConfigureTraceSource(string traceSource, bool createIfNotFound, int level, bool save);
        bool ExecuteDiagnostics(int item, string traceSource, out string errMessage);
        bool IsBeldeToActive { get; set; }
        string GetCPUID(int algorithm);
        bool ExecuteCommand(string command, out int replyCode, out string replyMessage, out string replyLog, int traceLevel);
        string LastErrorMessage { get; }
        INativeAlvirexModuleManager GetModuleManager();
        bool CheckLicenseFile(string fileName, string moduleName);
    }

    public interface INativeAlvirexTraceListener
    {
        void RegisterCallback(string traceSource, bool register, IntPtr callback);
    }

    /// <summary>
    /// The state the native library keeps: trace sources, modules and callbacks for the process; the
    /// root configuration and the processes on the IPC channel (id, file, activation) for the machine.
    /// </summary>
    public static class NativeState
    {
        internal static readonly object Lock = new object();
        internal static readonly Dictionary<string, int> TraceSources = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, ModuleDef> Modules = new Dictionary<string, ModuleDef>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, IntPtr> Callbacks = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);
        static bool _beldeToActive;
        static readonly int ProcessId = Process.GetCurrentProcess().Id;

        static string StateFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("PARNIAN_NATIVE_STATE") ?? Path.Combine(Path.GetTempPath(), "parnian-native"), "state.xml"); }
        }

        static XElement Load()
        {
            try { return XElement.Load(StateFile); }
            catch (Exception) { return new XElement("state"); }
        }

        static void Update(Action<XElement> change)
        {
            lock (Lock)
            {
                var state = Load();
                change(state);
                Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
                state.Save(StateFile);
            }
        }

        static XElement Find(XElement state, string element, string key, string value)
        {
            return state.Elements(element).FirstOrDefault(x => string.Equals((string)x.Attribute(key), value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Root configuration values (the native "root config" section).</summary>
        public static string GetConfig(string name)
        {
            lock (Lock) { var e = Find(Load(), "config", "name", name); return e == null ? null : (string)e.Attribute("value"); }
        }

        public static void SetConfig(string name, string value)
        {
            Update(x => { Find(x, "config", "name", name)?.Remove(); x.Add(new XElement("config", new XAttribute("name", name), new XAttribute("value", value ?? ""))); });
        }

        internal static bool BeldeToActive
        {
            get { return _beldeToActive; }
            set { _beldeToActive = value; Update(x => { var p = Find(x, "process", "id", ProcessId.ToString()); if (p != null) p.SetAttributeValue("active", value); }); }
        }

        /// <summary>Records this process on the IPC channel.</summary>
        public static void StartIPC()
        {
            var file = Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().Location : Process.GetCurrentProcess().MainModule.FileName;
            Update(x => { x.Elements("process").Where(e => (int)e.Attribute("id") == ProcessId || !IsRunning((int)e.Attribute("id"))).Remove(); x.Add(new XElement("process", new XAttribute("id", ProcessId), new XAttribute("file", file), new XAttribute("active", _beldeToActive))); });
        }

        public static void StopIPC()
        {
            Update(x => Find(x, "process", "id", ProcessId.ToString())?.Remove());
        }

        /// <summary>The ids of the recorded processes that still run.</summary>
        public static List<int> GetIPCProcesses()
        {
            lock (Lock)
                return Load().Elements("process").Select(x => (int)x.Attribute("id")).Where(IsRunning).ToList();
        }

        static bool IsRunning(int id)
        {
            try { return !Process.GetProcessById(id).HasExited; }
            catch (Exception) { return false; }
        }

        /// <summary>The "info" reply for a recorded process; null when it is not on the channel.</summary>
        internal static string GetProcessInfo(int id)
        {
            lock (Lock)
            {
                var p = Find(Load(), "process", "id", id.ToString());
                if (p == null || !IsRunning(id)) return null;
                bool active = (bool)p.Attribute("active");
                return string.Format("Process ID={0}\r\nProcess Name={1}\r\nProcess File={2}\r\nBeldeTo={3}\r\nActiveModule={4}\r\n",
                    id, Path.GetFileNameWithoutExtension((string)p.Attribute("file")), (string)p.Attribute("file"), active, active ? "BeldeTo" : "");
            }
        }
    }

    internal class ModuleDef : INativeAlvirexModuleDef
    {
        string _pending;
        string _stored = "";
        public ModuleDef(string name) { Name = name; }
        public string Name { get; private set; }
        public string LicenseFile { get { return _pending ?? _stored; } set { _pending = value; } }
        // A module is valid once registered with a name; licensing is a separate (refused) check.
        public bool IsValid { get { return !string.IsNullOrEmpty(Name); } }
        public void Update() { if (_pending != null) { _stored = _pending; _pending = null; } }
        public bool CheckLicense() { return false; }
    }

    internal class ModuleManager : INativeAlvirexModuleManager
    {
        public INativeAlvirexModuleDef AddModule(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (NativeState.Lock)
            {
                ModuleDef def;
                if (!NativeState.Modules.TryGetValue(name, out def))
                    NativeState.Modules[name] = def = new ModuleDef(name);
                return def;
            }
        }
    }

    public class AlvirexNativeInstanceClass : IAlvirexNativeInstance
    {
        string _lastError = "";

        public void Initialize() { }

        public void ConfigureTraceSource(string traceSource, bool createIfNotFound, int level, bool save)
        {
            lock (NativeState.Lock)
            {
                if (createIfNotFound || NativeState.TraceSources.ContainsKey(traceSource))
                    NativeState.TraceSources[traceSource] = level;
            }
        }

        public bool ExecuteDiagnostics(int item, string traceSource, out string errMessage)
        {
            errMessage = string.Format("Native diagnostics item {0} is not available in this build.", item);
            _lastError = errMessage;
            return false;
        }

        public bool IsBeldeToActive
        {
            get { return NativeState.BeldeToActive; }
            set { NativeState.BeldeToActive = value; }
        }

        /// <summary>A machine-bound id: a hash of the machine name, processor count and OS version.</summary>
        public string GetCPUID(int algorithm)
        {
            string seed = string.Format("{0}|{1}|{2}|{3}", Environment.MachineName, Environment.ProcessorCount, Environment.OSVersion.VersionString, algorithm);
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                var sb = new StringBuilder();
                for (int i = 0; i < 8; i++) sb.Append(hash[i].ToString("X2"));
                return sb.ToString();
            }
        }

        public bool ExecuteCommand(string command, out int replyCode, out string replyMessage, out string replyLog, int traceLevel)
        {
            replyLog = "";
            // "info /PID=<id>" is answered for a process on the IPC channel.
            var parts = (command ?? "").Split(' ');
            int id;
            if (parts.Length == 2 && parts[0] == "info" && parts[1].StartsWith("/PID=") && int.TryParse(parts[1].Substring(5), out id) && (replyMessage = NativeState.GetProcessInfo(id)) != null)
            {
                replyCode = 0;
                return true;
            }
            replyCode = -1;
            replyMessage = string.Format("Unknown command '{0}'.", command);
            _lastError = replyMessage;
            return false;
        }

        public string LastErrorMessage { get { return _lastError; } }

        public INativeAlvirexModuleManager GetModuleManager() { return new ModuleManager(); }

        public bool CheckLicenseFile(string fileName, string moduleName)
        {
            _lastError = string.Format("The licence file '{0}' is not valid for module '{1}'.", fileName, moduleName);
            return false;
        }
    }

    public class NativeAlvirexTraceListenerClass : INativeAlvirexTraceListener
    {
        public virtual void RegisterCallback(string traceSource, bool register, IntPtr callback)
        {
            lock (NativeState.Lock)
            {
                if (register) NativeState.Callbacks[traceSource ?? ""] = callback;
                else NativeState.Callbacks.Remove(traceSource ?? "");
            }
        }
    }

    public class NativeLoggerClass
    {
        readonly List<string> _lines = new List<string>();
        string _source;
        public void GetLogger(string traceSource) { _source = traceSource; }
        void Write(string level, string method, string msg) { lock (_lines) _lines.Add(string.Format("{0} [{1}] {2}: {3}", _source, level, method, msg)); }
        public void CriticalError(string method, string msg) { Write("CRITICAL", method, msg); }
        public void CriticalInfo(string method, string msg) { Write("CRITICALINFO", method, msg); }
        public void Debug(string method, string msg) { Write("DEBUG", method, msg); }
        public void Error(string method, string msg) { Write("ERROR", method, msg); }
        public void Info(string method, string msg) { Write("INFO", method, msg); }
        public void Warning(string method, string msg) { Write("WARN", method, msg); }
        public void Talk(string method, string msg) { Write("TALK", method, msg); }
    }
}
