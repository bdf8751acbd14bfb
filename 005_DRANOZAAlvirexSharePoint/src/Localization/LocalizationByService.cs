namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Locale names the localization build reads and writes.
    /// </summary>
    public static class LocalizationByService
    {
        public const string LANG_DEFAULT_FARSI = "fa-IR";
        public const string LANG_FARSI_15 = "fa-15";
        internal const string LANG_FARSI_15_LOWER = "fa-15";
        public const string LANG_PRS_INVARIANT = "prs-AF";
    }

    /// <summary>
    /// How a table takes the user's translation: the workbook, and whether it replaces the fa-IR
    /// text already in the hive.
    /// </summary>
    public class TranslationOptions
    {
        public ExcelTranslationFile UserTranslation { get; set; }
        public bool OverrideInPlaceTranslation { get; set; }
        /// <summary>Rows not found by key are looked up by their English text.</summary>
        public bool MatchByEnglish { get; set; } = true;
    }

    internal static class LocalizationStringExtensions
    {
        /// <summary>Line ends as "\r\n".</summary>
        public static string NormalizeEOL(this string This)
        {
            if (This == null) return null;
            return This.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
        }
    }
}
