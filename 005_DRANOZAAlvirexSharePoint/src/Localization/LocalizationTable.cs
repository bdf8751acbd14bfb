using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Strings of one or more localization files keyed by file, table and key.
    /// </summary>
    public class LocalizationTable : ILocaliztionTable
    {
        readonly Dictionary<string, LocalizationEntry> _index = new Dictionary<string, LocalizationEntry>(StringComparer.Ordinal);

        public List<LocalizationEntry> Entries { get; } = new List<LocalizationEntry>();

        public LocalizationEntry GetEntry(string file, string table, string name, bool add = false)
        {
            var key = SPTranslationRow.GetUniqueKey(file, table, name);
            LocalizationEntry entry;
            if (!_index.TryGetValue(key, out entry) && add)
            {
                entry = new LocalizationEntry { File = file, Table = table, Name = name };
                _index.Add(key, entry);
                Entries.Add(entry);
            }
            return entry;
        }

        public LocalizationEntry AddEntry(string file, string table, string name, string locale, string value)
        {
            var entry = GetEntry(file, table, name, true);
            entry.SetValue(locale, value);
            return entry;
        }

        public string GetValue(string file, string table, string name)
        {
            var entry = GetEntry(file, table, name);
            return entry == null ? null : entry.FarsiOrEnglish;
        }

        /// <summary>
        /// Takes each entry's Persian text from the user's workbook: by file!table!key, else by its
        /// English text. The fa-IR text in place is kept unless OverrideInPlaceTranslation.
        /// </summary>
        public void Translate(TranslationOptions options = null)
        {
            var workbook = options == null ? null : options.UserTranslation;
            if (workbook == null) return;
            foreach (var entry in Entries)
            {
                if (!options.OverrideInPlaceTranslation && !string.IsNullOrEmpty(entry.Farsi_InPlace)) continue;
                var row = workbook.Find(entry.File, entry.Table, entry.Name);
                if ((row == null || row.FaCell == null || string.IsNullOrEmpty(row.FaCell.Value)) && options.MatchByEnglish && !string.IsNullOrEmpty(entry.English))
                    row = workbook.Find(entry.English);
                if (row != null && row.FaCell != null && !string.IsNullOrEmpty(row.FaCell.Value))
                    entry.FarsiTranslation = row.FaCell.Value;
            }
        }

        /// <summary>Adds the entries of another table that this one lacks.</summary>
        internal void Merge(ILocaliztionTable other)
        {
            if (other == null) return;
            foreach (var e in other.Entries)
            {
                var mine = GetEntry(e.File, e.Table, e.Name, true);
                mine.English = mine.English ?? e.English;
                mine.Farsi_InPlace = mine.Farsi_InPlace ?? e.Farsi_InPlace;
                mine.Farsi_15 = mine.Farsi_15 ?? e.Farsi_15;
                mine.Dari = mine.Dari ?? e.Dari;
                mine.FarsiTranslation = mine.FarsiTranslation ?? e.FarsiTranslation;
            }
        }
    }
}
