// Stand-in for OpenSource.ServiceInstaller / OpenSource.ServiceState, the widely copied advapi32
// wrapper over the Windows service control manager. There is no service manager under Mono, so this
// one keeps the service table in a small text file (one "name|display name|path|state" line per
// service) under StateFolder and records installs, starts and stops there. The service process
// itself is run under Mono with mono-service (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OpenSource
{
    public enum ServiceState
    {
        NotFound = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public static class ServiceInstaller
    {
        /// <summary>Folder of the service table; the environment variable SERVICEINSTALLER_STATE overrides it.</summary>
        public static string StateFolder = Environment.GetEnvironmentVariable("SERVICEINSTALLER_STATE")
            ?? Path.Combine(Path.GetTempPath(), "OpenSource.ServiceInstaller");

        static string TableFile { get { return Path.Combine(StateFolder, "services.txt"); } }

        static Dictionary<string, string[]> Load()
        {
            var table = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(TableFile))
                foreach (var line in File.ReadAllLines(TableFile).Where(l => l.Length > 0))
                {
                    var parts = line.Split('|');
                    table[parts[0]] = parts;
                }
            return table;
        }

        static void Save(Dictionary<string, string[]> table)
        {
            Directory.CreateDirectory(StateFolder);
            File.WriteAllLines(TableFile, table.Values.Select(x => string.Join("|", x)).ToArray());
        }

        static void SetState(string serviceName, ServiceState state)
        {
            var table = Load();
            string[] entry;
            if (!table.TryGetValue(serviceName, out entry))
                throw new ApplicationException("Service not installed: " + serviceName);
            entry[3] = state.ToString();
            Save(table);
        }

        public static void InstallAndStart(string serviceName, string displayName, string fileName)
        {
            var table = Load();
            table[serviceName] = new[] { serviceName, displayName, fileName, ServiceState.Stopped.ToString() };
            Save(table);
            StartService(serviceName);
        }

        public static void Uninstall(string serviceName)
        {
            var table = Load();
            if (!table.Remove(serviceName))
                throw new ApplicationException("Service not installed: " + serviceName);
            Save(table);
        }

        public static bool ServiceIsInstalled(string serviceName)
        {
            return Load().ContainsKey(serviceName);
        }

        public static void StartService(string serviceName)
        {
            SetState(serviceName, ServiceState.Running);
        }

        public static void StopService(string serviceName)
        {
            SetState(serviceName, ServiceState.Stopped);
        }

        public static ServiceState GetServiceStatus(string serviceName)
        {
            string[] entry;
            if (!Load().TryGetValue(serviceName, out entry)) return ServiceState.NotFound;
            return (ServiceState)Enum.Parse(typeof(ServiceState), entry[3]);
        }
    }
}
