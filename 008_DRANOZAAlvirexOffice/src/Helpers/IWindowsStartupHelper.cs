using DRANOZA.Alvirex.Services;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Office.Helpers
{
    public interface IWindowsStartupHelper
    {
        IWindowsStartupHelper init(IPlatformRegistryKeyServices registryService = null);
        IEnumerable<WindowsStartupEntry> GetEntries();
        string GetFileNameFromEntry(string entry);
        bool RemoveEntry(string entry);
        void RemoveEntry(WindowsStartupEntry entry);
        bool AddEntry(string name, string path, string args, bool allUsers = false);
    }
}
