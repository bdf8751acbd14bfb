using System;
using System.IO;
using DRANOZA.Alvirex.SharePoint.Localization;

namespace DRANOZA.Alvirex.SharePoint.Installation
{
    /// <summary>
    /// What an installation does: the Persian date, the language pack (built in place or taken from
    /// the shipped pack) and which of its parts are deployed.
    /// </summary>
    public class InstallationOptions
    {
        public static InstallationOptions Instance { get; set; } = new InstallationOptions();

        public bool InstallPersianDate { get; set; } = true;
        public bool InstallLangPack { get; set; } = true;
        public bool InPlaceBuild { get; set; }
        public bool DeployAssemblies { get; set; } = true;
        public bool DeployJs { get; set; } = true;
        public bool DeployResx { get; set; } = true;

        LocalizationBuildOptions _buildOptions;
        /// <summary>Options of the in-place build of the language pack.</summary>
        public LocalizationBuildOptions InPlaceBuildOpions
        {
            get { return _buildOptions ?? (_buildOptions = new LocalizationBuildOptions().Defaults()); }
            set { _buildOptions = value; }
        }

        public Func<string, int, bool> ProgressCallBack { get; set; }

        public bool ReportProgress(string label, int percent)
        {
            return ProgressCallBack == null || ProgressCallBack(label, percent);
        }

        /// <summary>
        /// The folder of the built (or unpacked) language pack, holding its "Program Files" tree.
        /// </summary>
        public string GetInstallationSourceFolder()
        {
            return InPlaceBuildOpions.GetOutputFolder();
        }
    }

    /// <summary>
    /// Flags of the advanced operations page.
    /// </summary>
    public class AdvancedOperationsOptions
    {
        public bool RebuildJsFiles { get; set; }
        public bool DateUtils { get; set; }
        public bool AddProjectServerQueueningOverrides { get; set; }
        public bool RebuildResxFiles { get; set; }
        public bool SPB_AdvancedFilter { get; set; }
    }

    /// <summary>
    /// State shared by one installation run.
    /// </summary>
    public interface IInstallationContext
    {
        InstallationOptions Options { get; }
    }

    internal class InstallationContext : IInstallationContext
    {
        public InstallationOptions Options { get { return InstallationOptions.Instance; } }
    }

    public interface IInstallFontsSaga : DRANOZA.Alvirex.Saga.ISagaAction
    {
    }
}
