using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// One localizable file of the SharePoint hive. The invariant (en-US) file names the others:
    /// PathPattern holds its path with "{0}" where the locale goes, as an LCID ("1033") or a culture
    /// name ("en-US"). Builds go to the build's output folder under "Program Files\...", mirroring
    /// the hive, and are deployed from there.
    /// </summary>
    public abstract class LocalizationFile : ILocalizationFile
    {
        protected static ILogger log = GNExtensions.GetLogger(typeof(LocalizationFile));
        internal static readonly string[] KnownLocales = { "en-US", LocalizationByService.LANG_DEFAULT_FARSI, LocalizationByService.LANG_PRS_INVARIANT, LocalizationByService.LANG_FARSI_15 };

        protected ILocaliztionTable _table;
        string _content;
        Dictionary<string, LocalizationFile> _localeFiles = new Dictionary<string, LocalizationFile>(StringComparer.OrdinalIgnoreCase);
        LocalizationBuildOptions _options;

        public string Name { get; internal set; }
        public string Locale { get; internal set; }
        public string FileName { get; internal set; }
        public string InvariantFileName { get; internal set; }
        public LocalizationFileTypes FileType { get; internal set; }
        /// <summary>The invariant path with "{0}" in place of its locale.</summary>
        internal string PathPattern { get; set; }
        /// <summary>True when the locale is written as an LCID.</summary>
        internal bool LcidSegment { get; set; }
        /// <summary>The Program Files folder the hive path starts with.</summary>
        internal string ProgramFilesFolder { get; set; }

        internal LocalizationBuildOptions Options
        {
            get { return _options ?? SimpleConfiguration<LocalizationBuildOptions>.Current; }
            set { _options = value; }
        }

        public bool Exists { get { return File.Exists(FileName); } }

        public string OutputPath { get { return GetOutputPath(); } }

        internal static bool IsInvariant(string locale)
        {
            if (string.IsNullOrEmpty(locale)) return true;
            switch (locale.ToLowerInvariant())
            {
                case "neutral":
                case "invariant":
                case "en":
                case "en-us":
                case "1033":
                    return true;
            }
            return false;
        }

        internal static string GetLocaleSegment(string locale, bool lcid)
        {
            var l = (locale ?? "").ToLowerInvariant();
            string name;
            int id;
            switch (l)
            {
                case "fa": case "fa-ir": case "1065": name = "fa-IR"; id = 1065; break;
                case "fa-15": case "1065015": name = "fa-15"; id = 1065015; break;
                case "prs": case "prs-af": case "1164": name = "prs-AF"; id = 1164; break;
                case "ar-sa": case "1025": name = "ar-SA"; id = 1025; break;
                default: name = "en-US"; id = 1033; break;
            }
            return lcid ? id.ToString() : name;
        }

        public virtual string GetInputPath(string localeName)
        {
            if (IsInvariant(localeName)) return InvariantFileName;
            return string.Format(PathPattern, GetLocaleSegment(localeName, LcidSegment));
        }

        public string GetInputPath()
        {
            return FileName;
        }

        /// <summary>
        /// The build output of the language: &lt;output folder&gt;\Program Files\&lt;hive path of the
        /// language's file&gt;.
        /// </summary>
        public virtual string GetOutputPath(string langCode = null, LocalizationBuildOptions buildOpions = null)
        {
            buildOpions = buildOpions ?? Options;
            langCode = langCode ?? buildOpions.LangCode;
            var target = GetInputPath(langCode);
            var relative = target.Substring(ProgramFilesFolder.Length).TrimStart('\\', '/');
            return Path.Combine(buildOpions.GetOutputFolder(), "Program Files", relative);
        }

        public ILocalizationFile GetLocaleFile(string locale, bool refresh = false)
        {
            if (IsInvariant(locale)) return Invariant;
            var key = GetLocaleSegment(locale, false);
            if (Invariant != this) return Invariant.GetLocaleFile(locale, refresh);
            LocalizationFile file;
            if (refresh || !_localeFiles.TryGetValue(key, out file))
            {
                file = (LocalizationFile)MemberwiseClone();
                file.Invariant = this;
                file.Locale = key;
                file.FileName = GetInputPath(key);
                file._content = null;
                file._table = null;
                file.ResetCaches();
                _localeFiles[key] = file;
            }
            return file;
        }

        LocalizationFile _invariant;
        internal LocalizationFile Invariant
        {
            get { return _invariant ?? this; }
            set { _invariant = value; }
        }

        /// <summary>Drops what a copy made by GetLocaleFile must not share.</summary>
        protected virtual void ResetCaches()
        {
            _localeFiles = new Dictionary<string, LocalizationFile>(StringComparer.OrdinalIgnoreCase);
            FreeMemory();
        }

        public List<ILocalizationFile> GetKnownLocaleFiles(bool refresh = false)
        {
            return KnownLocales.Select(x => GetLocaleFile(x, refresh)).Where(x => x.Exists).ToList();
        }

        public string GetContent(bool refresh = false)
        {
            if (_content == null || refresh)
                _content = File.Exists(FileName) ? File.ReadAllText(FileName) : "";
            return _content;
        }

        public string GetContent_deprecated(string localeName = null, bool refresh = false)
        {
            return GetLocaleFile(localeName ?? Locale, refresh).GetContent(refresh);
        }

        public string GetJsStringClassName()
        {
            return LocalizationUtils.Instance.GetStringClassNameFromJsContent(GetContent());
        }

        public bool IsCriticalInput()
        {
            return IsInvariant(Locale);
        }

        /// <summary>
        /// The strings of every locale file that exists, with the user's translation applied when
        /// the build asks for it.
        /// </summary>
        public ILocaliztionTable GetResourceTable(bool refresh = false)
        {
            if (_table == null || refresh)
            {
                var table = new LocalizationTable();
                foreach (LocalizationFile file in GetKnownLocaleFiles(refresh))
                {
                    file._table = table;
                    file.FillResourceTable(table);
                }
                _table = table;
                var o = Options;
                if (o.ApplyUserTranslation && o.UserTranslation != null)
                    table.Translate(new TranslationOptions { UserTranslation = o.UserTranslation, OverrideInPlaceTranslation = o.OverrideInPlaceTranslation });
            }
            return _table;
        }

        public ILocaliztionTable GetReconciledTable(bool refresh = false)
        {
            return GetResourceTable(refresh);
        }

        protected virtual void FillResourceTable(ILocaliztionTable table)
        {
        }

        protected virtual bool LoadResourceTable_deprecated()
        {
            _table = GetResourceTable(true);
            return true;
        }

        public bool Build(LocalizationBuildOptions options)
        {
            Options = options;
            try
            {
                var output = GetOutputPath(null, options);
                Directory.CreateDirectory(Path.GetDirectoryName(output));
                GetResourceTable(true);
                return DoBuild(options);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to build '{0}'. Error: {1}", Name, ex.Message);
                return false;
            }
        }

        protected virtual bool DoBuild(LocalizationBuildOptions options)
        {
            return false;
        }

        public bool Deploy(LocalizationBuildOptions options)
        {
            Options = options;
            Directory.CreateDirectory(Path.GetDirectoryName(GetInputPath(options.LangCode)));
            return DoDeploy(options);
        }

        /// <summary>
        /// Copies the built file over the hive's file of the language, keeping the hive's earlier
        /// file once as ".bak".
        /// </summary>
        protected virtual bool DoDeploy(LocalizationBuildOptions options)
        {
            try
            {
                var src = GetOutputPath(null, options);
                var dest = GetInputPath(options.LangCode);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                if (File.Exists(dest) && !File.Exists(dest + ".bak")) File.Copy(dest, dest + ".bak");
                File.Copy(src, dest, true);
                log.InfoFormat("File Successfully Deployed: '{0}'", dest);
                return true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to deploy {0}. Error: {1}", FileName, ex.Message);
                return false;
            }
        }

        /// <summary>Puts back the hive file a deployment replaced.</summary>
        internal bool RestoreBackup(string langCode)
        {
            var dest = GetInputPath(langCode);
            if (!File.Exists(dest + ".bak")) return false;
            File.Copy(dest + ".bak", dest, true);
            File.Delete(dest + ".bak");
            return true;
        }

        public virtual bool Verify(bool TryFix = true)
        {
            return File.Exists(GetInputPath(Options.LangCode));
        }

        public virtual void Test()
        {
        }

        public virtual void FreeMemory()
        {
            _content = null;
            _table = null;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
