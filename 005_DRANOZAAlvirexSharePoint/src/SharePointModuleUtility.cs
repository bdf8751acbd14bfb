using System.Reflection;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// Host facts the sagas and the localization build read: the hive's Program Files folder, the
    /// SharePoint version, and the assembly cache (through the core's GAC service).
    /// </summary>
    public class SharePointModuleUtility : ContextUtility<SharePointModuleUtility, ISharePointModuleContext>
    {
        static SharePointModuleConfiguration Settings { get { return SimpleConfiguration<SharePointModuleConfiguration>.Current; } }

        public bool IsSharePoint2019Installed() => Settings.IsSharePoint2019;

        public string GetProgramFilesFolder64()
        {
            var folder = Settings.ProgramFilesFolder;
            if (string.IsNullOrWhiteSpace(folder)) { Settings.Recalculate(); folder = Settings.ProgramFilesFolder; }
            return folder;
        }

        public bool InstallAssemblyInGac(Assembly assembly, bool verify)
        {
            var gac = new GacService();
            return gac.Install(assembly.Location, verify) || gac.IsInstalled(assembly.GetName());
        }

        public bool IsInGac(Assembly assembly) => new GacService().IsInstalled(assembly.GetName());
    }
}
