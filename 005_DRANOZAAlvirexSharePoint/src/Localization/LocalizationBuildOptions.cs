using System;
using System.Globalization;
using System.IO;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// What a language pack build does: which file kinds it builds, the language, the user's
    /// translation workbook, where the output goes and whether it is deployed into the hive.
    /// </summary>
    public class LocalizationBuildOptions : SimpleConfiguration<LocalizationBuildOptions>
    {
        /// <summary>Files the build takes; null takes all.</summary>
        public Func<ILocalizationFile, bool> BuildFilter { get; set; }
        /// <summary>Root of the build output; the language folder goes under it.</summary>
        public string RootFolder { get; set; }
        public bool BuildAssemblies { get; set; }
        public bool BuildContntFiles { get; set; }
        public bool BuildNextSPClientJSFiles { get; set; }
        public bool BuildJsFiles { get; set; }
        public bool BuildResxFiles { get; set; }
        public bool OverrideInPlaceTranslation { get; set; }
        public bool ApplyUserTranslation { get; set; }
        public bool Deploy { get; set; }
        public int LangId { get; set; }

        string _langCode;
        /// <summary>The culture name of LangId unless set.</summary>
        public string LangCode
        {
            get
            {
                if (!string.IsNullOrEmpty(_langCode)) return _langCode;
                try { return new CultureInfo(LangId == 0 ? 1065 : LangId).Name; }
                catch { return LocalizationByService.LANG_DEFAULT_FARSI; }
            }
            set { _langCode = value; }
        }

        public string UserTranslationFileName { get; set; }
        /// <summary>When set, the build also writes the translation workbook of every string here.</summary>
        public string OutputTranslationFileName { get; set; }
        public Func<string, int?, bool> ProgressCallBack { get; set; }

        /// <summary>The user's workbook, loaded by the build.</summary>
        internal ExcelTranslationFile UserTranslation { get; set; }

        public LocalizationBuildOptions()
        {
            LangId = 1065;
            Deploy = true;
        }

        public string GetDegaultTranslationFileName()
        {
            return SimpleConfiguration<LocalizationConfiguration>.Current.GetDefaultTranslationFileName();
        }

        /// <summary>The folder of the built language: RootFolder\LangCode.</summary>
        public string GetOutputFolder()
        {
            if (string.IsNullOrEmpty(RootFolder)) Recalculate();
            return Path.Combine(RootFolder, LangCode);
        }

        internal LocalizationBuildOptions Defaults()
        {
            ResetToDefaults();
            return this;
        }

        internal bool ReportProgress(string label, int? percent)
        {
            return ProgressCallBack == null || ProgressCallBack(label, percent);
        }

        public override void ResetToDefaults()
        {
            LangId = 1065;
            _langCode = null;
            Deploy = true;
            ApplyUserTranslation = true;
            BuildJsFiles = true;
            BuildNextSPClientJSFiles = true;
            BuildContntFiles = true;
            BuildResxFiles = true;
            BuildAssemblies = true;
            RootFolder = null;
            Recalculate();
        }

        public override void Recalculate()
        {
            if (string.IsNullOrEmpty(RootFolder))
                RootFolder = SimpleConfiguration<LocalizationConfiguration>.Current.GetLangPackRootPath();
            base.Recalculate();
        }
    }
}
