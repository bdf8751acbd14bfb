using System;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    public class LocalizationConfiguration : ContextConfiguration<LocalizationConfiguration, ILocalzationServiceContext>
    {
        /// <summary>
        /// The root folder name where localization files are stored.
        /// </summary>
        public string LangPackFolderName { get; set; }

        /// <summary>
        /// Forces the process to use the package in the production environment.
        /// </summary>
        public bool ForceUsingProductionEnvironment { get; set; }

        /// <summary>
        /// Forces the process to use package for SharePoint 2016, even on SharePoint 2019 environment.
        /// </summary>
        public bool ForceSharePoint2016 { get; set; }

        /// <summary>
        /// Walks up from the current directory to the first folder holding Public\Output and
        /// returns its public subfolder; an empty string means no development tree, so the
        /// production path is used.
        /// </summary>
        private string GetDevEnvironmentPublicFolder()
        {
            // try to locate "Public" folder in the solution folder.
            if (ForceUsingProductionEnvironment) return "";
            var f = System.Environment.CurrentDirectory;
            try
            {
                while (true)
                {
                    var testPath = Path.Combine(f, @"Public\Output");
                    if (Directory.Exists(testPath))
                    {
                        // For example, from C:\src\app\bin the checks run on C:\src\app\bin, then
                        // C:\src\app, then C:\src.
                        return f + "\\public";
                    }

                    var parent = Path.GetFullPath(Path.Combine(f, ".."));
                    bool atTop = string.Equals(parent, f, StringComparison.OrdinalIgnoreCase);
                    f = parent;
                    // Stops when the parent no longer changes (as at a share root), at a drive root
                    // such as C:\, or at a short or separator-free path, so the loop cannot run forever.
                    if (atTop || !f.Contains(@"\") || f.EndsWith(@":\") || f.Length < 5)
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        public string GetLangPackRootPath()
        {
            string path = Path.Combine(System.Environment.CurrentDirectory, LangPackFolderName);

            // This is for development environment. if a "Public" folder is found, it will redirect to its LangPacks folder
            var dev = GetDevEnvironmentPublicFolder();
            // The version folder must match the choice in GetLangPackZipFileName, or archives are
            // looked up in the wrong place.
            if (!string.IsNullOrWhiteSpace(dev))
            {
                if (SharePointModuleUtility.Instance.IsSharePoint2019Installed() && !ForceSharePoint2016)
                    path = dev + @"\LangPacks\SP2019";
                else
                    path = dev + @"\LangPacks\SP2016";
                // Created up front so later writes into the development folder do not fail.
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            }

            return path;
        }

        public string GetLangPackZipFileName(string langCode)
        {
            string path = GetLangPackRootPath();
            // SharePoint 2019 packs are used only when 2019 is installed and not overridden, so
            // "fr-FR" gives SP2019-fr-FR.zip or SP2016-fr-FR.zip.
            string ver = SharePointModuleUtility.Instance.IsSharePoint2019Installed() && !ForceSharePoint2016 ? "2019" : "2016";
            path = Path.Combine(path, $@"SP{ver}-{langCode}.zip");
            return path;
        }

        public string GetLangPackPath(string langCode)
        {
            return Path.Combine(GetLangPackRootPath(), langCode);
        }

        public string GetDefaultTranslationFileName()
        {
            string filePath = Path.Combine(GetLangPackRootPath(), "SPTranslation.xml");
            return filePath;
        }

        public override void ResetToDefaults()
        {
            LangPackFolderName = "LangPack";

            Recalculate();
        }

        public override void Recalculate()
        {
            // Keeps a null folder name from loaded settings out of Path.Combine in
            // GetLangPackRootPath.
            LangPackFolderName = LangPackFolderName ?? "LangPack";

            base.Recalculate();
        }
    }
}
