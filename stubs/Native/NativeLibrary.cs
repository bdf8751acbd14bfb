// Stand-in for the native parnian32/64 COM library as tlbimp exposes it (Interop.AlvirexNativeLibrary):
// the instance, its module manager and module definitions, the trace-listener and logger coclasses and
// the configuration section. State is kept in memory. Every licence, licence-file and dongle check
// refuses: no key, file, setting or date makes CheckLicense/CheckLicenseFile return true.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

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

    /// <summary>The process-wide state the native library keeps (trace sources, modules, settings).</summary>
    public static class NativeState
    {
        internal static readonly object Lock = new object();
        internal static readonly Dictionary<string, int> TraceSources = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, ModuleDef> Modules = new Dictionary<string, ModuleDef>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, IntPtr> Callbacks = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, string> Config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static bool BeldeToActive;

        /// <summary>Root configuration values (the native "root config" section).</summary>
        public static string GetConfig(string name)
        {
            lock (Lock) { string v; return Config.TryGetValue(name, out v) ? v : null; }
        }

        public static void SetConfig(string name, string value)
        {
            lock (Lock) { Config[name] = value; }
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
