using System;
using System.Collections.Generic;
using System.Linq;
using DRANOZA.Alvirex.Services;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Office.Helpers
{
    /// <summary>
    /// Reads and writes the programs Windows starts at log-on
    /// (SOFTWARE\Microsoft\Windows\CurrentVersion\Run in HKCU and HKLM).
    /// </summary>
    public class WindowsStartupHelper : IWindowsStartupHelper
    {
        public const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private IPlatformRegistryKeyServices _registry;

        public IWindowsStartupHelper init(IPlatformRegistryKeyServices registryService = null)
        {
            _registry = registryService;
            return this;
        }

        private RegistryKey OpenRunKey(bool allUsers, bool writable)
        {
            var hive = allUsers ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            if (_registry != null)
                return _registry.TryGetRegistryKey(RunKey, writable, writable, false, hive);
            var root = allUsers ? Registry.LocalMachine : Registry.CurrentUser;
            return writable ? root.CreateSubKey(RunKey) : root.OpenSubKey(RunKey, false);
        }

        public IEnumerable<WindowsStartupEntry> GetEntries()
        {
            var result = new List<WindowsStartupEntry>();
            foreach (var allUsers in new[] { false, true })
            {
                using (var key = OpenRunKey(allUsers, false))
                {
                    if (key == null) continue;
                    result.AddRange(key.GetValueNames().Select(x => new WindowsStartupEntry
                    {
                        Name = x,
                        Command = key.GetValue(x) as string,
                        AllUsers = allUsers
                    }));
                }
            }
            return result;
        }

        /// <summary>
        /// The program file of a command line: the quoted part, or the text before the first space.
        /// </summary>
        public string GetFileNameFromEntry(string entry)
        {
            if (string.IsNullOrEmpty(entry)) return entry;
            entry = entry.Trim();
            if (entry.StartsWith("\""))
            {
                var end = entry.IndexOf('"', 1);
                return end > 0 ? entry.Substring(1, end - 1) : entry.Trim('"');
            }
            var space = entry.IndexOf(' ');
            return space > 0 ? entry.Substring(0, space) : entry;
        }

        /// <summary>
        /// Removes every entry with this name; true when one was removed.
        /// </summary>
        public bool RemoveEntry(string entry)
        {
            var found = GetEntries().Where(x => string.Compare(x.Name, entry, true) == 0).ToList();
            foreach (var item in found)
                RemoveEntry(item);
            return found.Count > 0;
        }

        public void RemoveEntry(WindowsStartupEntry entry)
        {
            using (var key = OpenRunKey(entry.AllUsers, true))
                key?.DeleteValue(entry.Name, false);
        }

        public bool AddEntry(string name, string path, string args, bool allUsers = false)
        {
            var command = string.IsNullOrEmpty(args) ? string.Format("\"{0}\"", path) : string.Format("\"{0}\" {1}", path, args);
            using (var key = OpenRunKey(allUsers, true))
            {
                if (key == null) return false;
                key.SetValue(name, command);
            }
            return GetEntries().Any(x => x.Name == name && x.AllUsers == allUsers && x.Command == command);
        }
    }
}
