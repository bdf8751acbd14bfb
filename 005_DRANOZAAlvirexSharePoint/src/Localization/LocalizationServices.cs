using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.Resources;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Context of the localization service (the language pack builder).
    /// </summary>
    public interface ILocalzationServiceContext : IServiceContext<ILocalzationServiceContext, LocalizationConfiguration, LocalizationUtils, LocalizationResources, ILocalizationApplication, ILocalizationDomainServices>
    {
    }

    internal class LocalizationServiceContext : ServiceContextBase<LocalizationServiceContext, ILocalzationServiceContext, LocalizationConfiguration, LocalizationUtils, LocalizationResources, ILocalizationApplication, ILocalizationDomainServices>, ILocalzationServiceContext
    {
    }

    /// <summary>
    /// Texts of the localization service.
    /// </summary>
    public class LocalizationResources : ContextResources<LocalizationResources, ILocalzationServiceContext>
    {
        /// <summary>
        /// An Excel 2003 XML workbook whose first sheet, "Strings", holds the header row.
        /// </summary>
        public string BlankExcelWorksheetContent
        {
            get
            {
                return "<?xml version=\"1.0\"?>\r\n<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">"
                     + "<Worksheet ss:Name=\"Strings\"><Table><Row ss:AutoFitHeight=\"0\">"
                     + string.Concat(new[] { "File", "Table", "Key", "En", "Fa", "Prs" }.Select(x => "<Cell><Data ss:Type=\"String\">" + x + "</Data></Cell>"))
                     + "</Row></Table></Worksheet></Workbook>";
            }
        }
    }

    /// <summary>
    /// Finds the localizable files of the SharePoint 16 hive and builds, deploys and exports the
    /// Persian language pack from them.
    /// </summary>
    internal class LocalizationServices : ILocalizationDomainServices, ILocaleHelper
    {
        static ILogger log = GNExtensions.GetLogger(typeof(LocalizationServices));
        const string HIVE = @"Common Files\microsoft shared\Web Server Extensions\16";
        List<ILocalizationFile> _files;

        public ILocalizationServices LocalizationHelper { get { return this; } }
        public ILocaleHelper LocaleHelper { get { return this; } }

        static string ProgramFiles { get { return SharePointModuleUtility.Instance.GetProgramFilesFolder64(); } }

        public List<ILocalizationFile> GetFiles(Func<ILocalizationFile, bool> predicate = null, bool refresh = false)
        {
            if (_files == null || refresh)
                _files = Discover(ProgramFiles);
            return predicate == null ? _files.ToList() : _files.Where(predicate).ToList();
        }

        /// <summary>
        /// The invariant files of the hive under programFiles, by kind:
        /// TEMPLATE\LAYOUTS\1033\*.js (JS strings), TEMPLATE\LAYOUTS\Next\{spclient,odspnext}\en-US\*.js,
        /// other files under TEMPLATE\LAYOUTS\1033 (content), TEMPLATE\1033\XML\*.xml (templates),
        /// Resources\*.resx and CONFIG\Resources\*.resx (neutral resx) and Resources\en-US\*.resources.dll.
        /// </summary>
        internal static List<ILocalizationFile> Discover(string programFiles)
        {
            var result = new List<ILocalizationFile>();
            var hive = Path.Combine(programFiles, HIVE);
            var layouts1033 = Path.Combine(hive, @"TEMPLATE\LAYOUTS\1033");
            foreach (var f in Files(layouts1033, "*", false))
            {
                var isJs = f.EndsWith(".js", StringComparison.OrdinalIgnoreCase);
                if (isJs && f.EndsWith(".debug.js", StringComparison.OrdinalIgnoreCase)) continue;
                if (isJs) result.Add(Create<JsLocalizationFile>(programFiles, f, @"\1033\", true, LocalizationFileTypes.JsStringResource));
            }
            foreach (var f in Files(layouts1033, "*", true).Where(x => !x.EndsWith(".js", StringComparison.OrdinalIgnoreCase) && !x.EndsWith(".bak", StringComparison.OrdinalIgnoreCase)))
                result.Add(Create<ContentLocalizationFile>(programFiles, f, @"\1033\", true, LocalizationFileTypes.Content));
            foreach (var next in new[] { "spclient", "odspnext" })
                foreach (var f in Files(Path.Combine(hive, @"TEMPLATE\LAYOUTS\Next\" + next + @"\en-US"), "*.js", false))
                    result.Add(Create<JsLocalizationFile>(programFiles, f, @"\en-US\", false, LocalizationFileTypes.JsNextSPClient));
            foreach (var f in Files(Path.Combine(hive, @"TEMPLATE\1033\XML"), "*.xml", false))
                result.Add(Create<XmlTemplateLocalizationFile>(programFiles, f, @"\1033\", true, LocalizationFileTypes.XmlTemplate));
            foreach (var folder in new[] { "Resources", @"CONFIG\Resources" })
                foreach (var f in Files(Path.Combine(hive, folder), "*.resx", false))
                {
                    var h = Helpers.ResXFileNameHelper.Parse(f);
                    if (h.IsValid && h.Culture == null)
                        result.Add(Create<ResxLocalizationFile>(programFiles, f, null, false, LocalizationFileTypes.ResXResource));
                }
            foreach (var f in Files(Path.Combine(hive, @"Resources\en-US"), "*.resources.dll", false))
                result.Add(Create<ResourceAssemblyLocalizationFile>(programFiles, f, @"\en-US\", false, LocalizationFileTypes.ResourceAssembly));
            return result;
        }

        static IEnumerable<string> Files(string folder, string pattern, bool subFolders)
        {
            if (!Directory.Exists(folder)) return new string[0];
            // The extension is matched without regard to case, as on Windows ("WEBTEMP.XML").
            var suffix = pattern.TrimStart('*');
            return Directory.GetFiles(folder, "*", SearchOption.TopDirectoryOnly)
                .Concat(subFolders ? Directory.GetDirectories(folder).SelectMany(x => Directory.GetFiles(x, "*", SearchOption.AllDirectories)) : new string[0])
                .Where(x => x.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Replace('/', '\\'))
                .OrderBy(x => x, StringComparer.Ordinal);
        }

        static T Create<T>(string programFiles, string invariant, string segment, bool lcid, LocalizationFileTypes type) where T : LocalizationFile, new()
        {
            var pf = programFiles.Replace('/', '\\').TrimEnd('\\');
            string pattern;
            if (segment == null)
            {
                var h = Helpers.ResXFileNameHelper.Parse(invariant);
                pattern = h.GetName("{0}");
            }
            else
            {
                var at = invariant.LastIndexOf(segment, StringComparison.OrdinalIgnoreCase);
                pattern = invariant.Substring(0, at) + (segment.Replace(segment.Trim('\\'), "{0}")) + invariant.Substring(at + segment.Length);
            }
            return new T
            {
                Name = invariant.Substring(pf.Length).TrimStart('\\'),
                Locale = "en-US",
                FileName = invariant,
                InvariantFileName = invariant,
                PathPattern = pattern,
                LcidSegment = lcid,
                FileType = type,
                ProgramFilesFolder = pf
            };
        }

        public LocalizationTable GetLocalizationTable(bool refres = false, Func<int, string, bool> progress = null, Func<ILocalizationFile, bool> predicate = null)
        {
            var result = new LocalizationTable();
            var files = GetFiles(predicate, refres);
            for (int i = 0; i < files.Count; i++)
            {
                if (progress != null && !progress(files.Count == 0 ? 100 : i * 100 / files.Count, files[i].Name)) break;
                result.Merge(files[i].GetResourceTable(refres));
            }
            return result;
        }

        public bool SaveExcelFile(string fileName, string fileIncludes = null, string stringsInclude = null)
        {
            Func<string, string, bool> like = (v, p) => p == null || Regex.IsMatch(v ?? "", "^" + Regex.Escape(p).Replace(@"\?", ".").Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
            return SaveExcelFile(fileName, x => like(x.File, fileIncludes) && like(x.Name, stringsInclude));
        }

        public bool SaveExcelFile(string fileName, Func<LocalizationEntry, bool> selector)
        {
            var table = GetLocalizationTable(false);
            var workbook = new ExcelTranslationFile();
            workbook.RawAddRows(table.Entries.Where(x => selector == null || selector(x)).ToArray());
            workbook.Save(fileName);
            log.InfoFormat("Translation saved: {0}", fileName);
            return File.Exists(fileName);
        }

        public bool Build(Action<LocalizationBuildOptions> configure)
        {
            var options = new LocalizationBuildOptions().Defaults();
            if (configure != null) configure(options);
            return Build(options);
        }

        /// <summary>
        /// Builds the chosen kinds of files with the user's translation, writes the translation
        /// workbook when asked, and deploys each built file into the hive.
        /// </summary>
        public bool Build(LocalizationBuildOptions options)
        {
            options = options ?? SimpleConfiguration<LocalizationBuildOptions>.Current;
            options.UserTranslation = null;
            if (options.ApplyUserTranslation && string.IsNullOrEmpty(options.UserTranslationFileName))
                options.UserTranslationFileName = options.GetDegaultTranslationFileName();
            if (options.ApplyUserTranslation && !string.IsNullOrEmpty(options.UserTranslationFileName))
            {
                if (File.Exists(options.UserTranslationFileName))
                {
                    var workbook = new ExcelTranslationFile();
                    workbook.Load(File.ReadAllText(options.UserTranslationFileName));
                    options.UserTranslation = workbook;
                    log.InfoFormat("User translation loaded: {0}, {1} rows", options.UserTranslationFileName, workbook.TranslationRows.Count);
                }
                else
                    log.WarnFormat("User translation file not found: {0}", options.UserTranslationFileName);
            }

            var all = GetFiles(null, true);
            if (options.BuildFilter != null) all = all.Where(options.BuildFilter).ToList();
            var files = all.Where(x => IsSelected(x, options)).ToList();

            // The workbook holds the strings of every localizable file, whichever kinds are built.
            if (!string.IsNullOrEmpty(options.OutputTranslationFileName))
            {
                var table = new LocalizationTable();
                all.ForEach(x => { ((LocalizationFile)x).Options = options; table.Merge(x.GetResourceTable(true)); });
                var workbook = new ExcelTranslationFile();
                workbook.RawAddRows(table.Entries.ToArray());
                workbook.Save(options.OutputTranslationFileName);
            }

            int built = 0, failed = 0;
            for (int i = 0; i < files.Count; i++)
            {
                var file = files[i];
                if (!options.ReportProgress(string.Format("Building {0}", file.Name), files.Count == 0 ? 100 : i * 100 / files.Count))
                    return false;
                var ok = file.Build(options);
                if (ok && options.Deploy) ok = file.Deploy(options);
                if (ok) built++; else failed++;
                file.FreeMemory();
            }
            options.ReportProgress("Done", 100);
            log.InfoFormat("Language pack built. Files: {0}, Succeeded: {1}, Failed: {2}", files.Count, built, failed);
            return failed == 0;
        }

        static bool IsSelected(ILocalizationFile file, LocalizationBuildOptions options)
        {
            switch (file.FileType)
            {
                case LocalizationFileTypes.JsStringResource:
                case LocalizationFileTypes.JsDebugStrinResource:
                    return options.BuildJsFiles;
                case LocalizationFileTypes.JsNextSPClient:
                case LocalizationFileTypes.JSNextResx:
                    return options.BuildNextSPClientJSFiles;
                case LocalizationFileTypes.Content:
                case LocalizationFileTypes.XmlTemplate:
                    return options.BuildContntFiles;
                case LocalizationFileTypes.ResXResource:
                    return options.BuildResxFiles;
                case LocalizationFileTypes.ResourceAssembly:
                    return options.BuildAssemblies;
            }
            return false;
        }

        public ExcelTranslationFile GetFactoryTranslation()
        {
            var workbook = new ExcelTranslationFile();
            var shipped = ResourceFile.SPTranslation;
            if (!string.IsNullOrWhiteSpace(shipped)) workbook.Load(shipped);
            return workbook;
        }

        public ISagaAction GetBuildSaga(LocalizationBuildOptions options)
        {
            var saga = new SagaAction();
            saga.Name = "BuildLangPack";
            saga.DisplayName = "Build Language Pack";
            saga.Description = "Builds the Persian language pack and deploys it into SharePoint.";
            saga.Action = ctx => Build(options) ? SagaStatus.Success : SagaStatus.Failed;
            return saga;
        }

        #region ILocaleHelper
        public int GetLocaleId(string locale) { return int.Parse(LocalizationFile.GetLocaleSegment(locale, true)); }
        public string GetLocaleName(int localeId) { return LocalizationFile.GetLocaleSegment(localeId.ToString(), false); }
        public string GetLocaleName(string localeName) { return LocalizationFile.GetLocaleSegment(localeName, false); }
        public string dari { get { return LocalizationByService.LANG_PRS_INVARIANT; } }
        public string en_us { get { return "en-US"; } }
        public string fa_ir { get { return LocalizationByService.LANG_DEFAULT_FARSI; } }
        public string fa_15 { get { return LocalizationByService.LANG_FARSI_15; } }
        public string neutral { get { return "neutral"; } }
        #endregion
    }
}
