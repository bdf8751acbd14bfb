using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Services.Platform
{
    public class PlatformServiceUtility : ContextUtility<PlatformServiceUtility, IPlatformServiceContext>
    {
    }

    public interface IPlatformDomainServices : IContextDomainServices<IPlatformServiceContext>
    {
    }

    /// <summary>
    /// A running process as the monitor reports it.
    /// </summary>
    public class ProcessWrapper
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>Full path of the main module; empty when it cannot be read.</summary>
        public string FilePath { get; set; }
        public Process Process { get; set; }

        internal static ProcessWrapper From(Process process)
        {
            var result = new ProcessWrapper { Id = process.Id, FilePath = "", Process = process };
            try { result.Name = process.ProcessName; } catch { result.Name = ""; }
            try { result.FilePath = process.MainModule.FileName ?? ""; } catch { }
            return result;
        }
    }

    /// <summary>
    /// Lists processes and, once started, reports each new one by polling every WithinSeconds.
    /// </summary>
    class PlatformProcessMonitoringServices : IPlatformProcessMonitoringServices
    {
        Timer _timer;
        HashSet<int> _known = new HashSet<int>();

        public event OnNewProcess OnNewProcess;

        public List<ProcessWrapper> GetAllProcesses()
        {
            return Process.GetProcesses().Select(ProcessWrapper.From).ToList();
        }

        public bool Start(Action<ProcessMonitoringOptions> configure)
        {
            var options = SimpleConfiguration<ProcessMonitoringOptions>.Current;
            if (configure != null) configure(options);
            Stop();
            _known = new HashSet<int>(Process.GetProcesses().Select(x => x.Id));
            var period = Math.Max(1, options.WithinSeconds) * 1000;
            _timer = new Timer(x => Poll(), null, period, period);
            return true;
        }

        void Poll()
        {
            foreach (var process in Process.GetProcesses())
            {
                bool added;
                lock (_known) added = _known.Add(process.Id);
                if (added && OnNewProcess != null)
                    OnNewProcess(ProcessWrapper.From(process));
            }
        }

        public void Stop()
        {
            if (_timer != null) _timer.Dispose();
            _timer = null;
        }
    }

    class PlatformThreadingServices : IPlatformThreadingServices
    {
        public bool MutexExists(string mutexName)
        {
            Mutex mutex;
            if (!Mutex.TryOpenExisting(mutexName, out mutex)) return false;
            mutex.Dispose();
            return true;
        }

        public Mutex TryCreateGlobalMutex(string mutexName)
        {
            try
            {
                bool created;
                return new Mutex(false, mutexName, out created);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// COM class lookups through HKEY_CLASSES_ROOT; the WOW64 query only on Windows.
    /// </summary>
    class NativeServices : ServiceBase<IPlatformServiceContext>, INativeServices
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        public string ProgIDFromCLSID(Guid classId)
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + classId.ToString("B") + @"\ProgID"))
                return key == null ? null : key.GetValue(null) as string;
        }

        public Guid? CLSIDFromProgID(string progId)
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(progId + @"\CLSID"))
            {
                var value = key == null ? null : key.GetValue(null) as string;
                Guid result;
                return value != null && Guid.TryParse(value, out result) ? result : (Guid?)null;
            }
        }

        public bool? IsProcessWow64(IntPtr handle)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return null;
            bool result;
            try
            {
                return IsWow64Process(handle, out result) ? result : (bool?)null;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A registry key of a hive and view (Mono keeps the registry in files).
    /// </summary>
    public class RegistryKeyNet20 : IRegistryKey
    {
        RegistryKey _key;
        RegistryHive _hive;
        RegistryViewNet20 _view;

        public RegistryKeyNet20() { }

        static RegistryKey OpenBase(RegistryHive hive, RegistryViewNet20 view)
        {
            var registryView = view == RegistryViewNet20.Registry32 ? RegistryView.Registry32 : view == RegistryViewNet20.Registry64 ? RegistryView.Registry64 : RegistryView.Default;
            try
            {
                return RegistryKey.OpenBaseKey(hive, registryView);
            }
            catch
            {
                switch (hive)
                {
                    case RegistryHive.CurrentUser: return Registry.CurrentUser;
                    case RegistryHive.ClassesRoot: return Registry.ClassesRoot;
                    case RegistryHive.Users: return Registry.Users;
                    case RegistryHive.CurrentConfig: return Registry.CurrentConfig;
                    default: return Registry.LocalMachine;
                }
            }
        }

        /// <summary>
        /// Null when the key is missing and create is not set.
        /// </summary>
        public IRegistryKey _init(string name, bool writable = false, bool create = false, RegistryHive hive = RegistryHive.CurrentUser, RegistryViewNet20 view = RegistryViewNet20.Default)
        {
            _hive = hive;
            _view = view;
            var root = OpenBase(hive, view);
            try
            {
                _key = string.IsNullOrEmpty(name) ? root : root.OpenSubKey(name, writable);
                if (_key == null && create)
                    _key = root.CreateSubKey(name);
            }
            catch
            {
                _key = null;
            }
            return _key == null ? null : this;
        }

        public string GetValue_Deprecated(string name)
        {
            var value = GetValue(name);
            return value == null ? null : value.ToString();
        }

        public object GetValue(string name)
        {
            return _key == null ? null : _key.GetValue(name);
        }

        public bool SetValue(string name, object value)
        {
            if (_key == null) return false;
            try
            {
                _key.SetValue(name, value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string[] GetValueNames()
        {
            return _key == null ? new string[0] : _key.GetValueNames();
        }

        public string[] GetSubKeyNames()
        {
            return _key == null ? new string[0] : _key.GetSubKeyNames();
        }

        public IRegistryKey OpenSubKey(string path, bool create)
        {
            return new RegistryKeyNet20()._init(Path + "\\" + path, create, create, _hive, _view);
        }

        public IRegistryKey ReOpen(bool writeable)
        {
            var path = Path;
            Close();
            return _init(path, writeable, false, _hive, _view);
        }

        public void Close()
        {
            if (_key != null) _key.Close();
            _key = null;
        }

        public bool DeleteValue(string name)
        {
            if (_key == null) return false;
            try
            {
                _key.DeleteValue(name, false);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public UIntPtr Handle
        {
            get
            {
                try { return _key == null ? UIntPtr.Zero : (UIntPtr)(ulong)_key.Handle.DangerousGetHandle().ToInt64(); }
                catch { return _key == null ? UIntPtr.Zero : new UIntPtr(1); }
            }
        }

        /// <summary>
        /// The path below the hive.
        /// </summary>
        public string Path
        {
            get
            {
                if (_key == null) return null;
                var name = _key.Name;
                var index = name.IndexOf('\\');
                return index < 0 ? "" : name.Substring(index + 1);
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
