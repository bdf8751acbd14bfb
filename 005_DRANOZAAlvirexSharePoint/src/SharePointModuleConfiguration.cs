using System;
using System.Configuration;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// Settings of the SharePoint module: where the SharePoint hive's Program Files folder is and
    /// whether SharePoint 2019 is installed. Both can be given in the application's appSettings
    /// ("SharePoint.ProgramFilesFolder", "SharePoint.Is2019") or set on Current.
    /// </summary>
    public class SharePointModuleConfiguration : ContextConfiguration<SharePointModuleConfiguration, ISharePointModuleContext>
    {
        /// <summary>
        /// The folder holding "Common Files\microsoft shared\Web Server Extensions\16"; by default
        /// the 64-bit Program Files folder.
        /// </summary>
        public string ProgramFilesFolder { get; set; }

        public bool IsSharePoint2019 { get; set; }

        public override void ResetToDefaults()
        {
            ProgramFilesFolder = ConfigurationManager.AppSettings["SharePoint.ProgramFilesFolder"]
                                 ?? Environment.GetEnvironmentVariable("PARNIAN_SP_PROGRAMFILES");
            bool is2019;
            IsSharePoint2019 = bool.TryParse(ConfigurationManager.AppSettings["SharePoint.Is2019"], out is2019) && is2019;
            Recalculate();
        }

        public override void Recalculate()
        {
            if (string.IsNullOrWhiteSpace(ProgramFilesFolder))
                ProgramFilesFolder = Methods.CaseInsensitiveReplace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), " (x86)", "");
            base.Recalculate();
        }
    }
}
