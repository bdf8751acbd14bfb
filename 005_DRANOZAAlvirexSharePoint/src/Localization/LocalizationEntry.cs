using System;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// One string of a localization file (file, table, key) with its text in each locale the build
    /// reads and the user's translation.
    /// </summary>
    public class LocalizationEntry
    {
        public string File { get; set; }
        public string Table { get; set; }
        public string Name { get; set; }
        public string English { get; set; }
        /// <summary>The user's translation (translation workbook).</summary>
        public string FarsiTranslation { get; set; }
        public string Dari { get; set; }
        /// <summary>The text the fa-IR file already holds in the hive.</summary>
        public string Farsi_InPlace { get; set; }
        public string Farsi_15 { get; set; }

        /// <summary>
        /// The user's translation, else the fa-IR text in place, else the English text.
        /// </summary>
        public string FarsiOrEnglish
        {
            get
            {
                if (!string.IsNullOrEmpty(FarsiTranslation)) return FarsiTranslation;
                if (!string.IsNullOrEmpty(Farsi_InPlace)) return Farsi_InPlace;
                return English;
            }
        }

        public string GetKey() => SPTranslationRow.GetUniqueKey(File, Table, Name);

        /// <summary>
        /// Stores a value read from a locale file: en-US and neutral give English, fa-IR the text
        /// in place, fa-15 and prs-AF their own columns.
        /// </summary>
        public void SetValue(string locale, string value)
        {
            switch ((locale ?? "").ToLowerInvariant())
            {
                case LocalizationByService.LANG_FARSI_15_LOWER:
                case "1065015":
                    Farsi_15 = value;
                    break;
                case "fa":
                case "fa-ir":
                case "1065":
                    Farsi_InPlace = value;
                    break;
                case "prs":
                case "prs-af":
                case "1164":
                    Dari = value;
                    break;
                default:
                    English = value;
                    break;
            }
        }
    }
}
