/*
 * Builds an in-memory lookup from English source text to every workbook row carrying that text,
 * then uses it to fill in Persian values. Initialize must run first because it creates the
 * dictionary, loading labels, resx resources, known DLL resource sheets and display strings.
 * Lookups take the first row under a key whose Fa counts as translated. The Translate overloads
 * copy that Fa onto labels or a given sheet row, or return it for plain text.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using DRANOZA.Alvirex;
    using DRANOZA.Alvirex.CRM2016.Translation;

    public class TranslationDictionaryRow
    {
        public ExcelXmlSheetRow Row { get; set; }

        public string Fa { get; set; }

        public string En { get; set; }

        public LocalizedLabelsXmlWorksheet.LocalizedLabelRow Lable { get { return this.Row as LocalizedLabelsXmlWorksheet.LocalizedLabelRow; } }

        public bool IsTranslated
        {
            get
            {
                // A row counts as translated only when Fa has visible text and differs from En.
                // For example, Fa "Save" with En "Save" is untranslated, and so is a Fa that is
                // null or only spaces.
                bool result = !string.IsNullOrWhiteSpace(this.Fa) && this.Fa != this.En;
                return result;
            }
        }
    }

    public class TranslationDictionary
    {
        private ExcelXmlFile file;

        private Dictionary<String, TranslationDictionaryEntry> dic;

        /// <summary>
        /// Rows with the same English key collect in one entry's Items in insertion order, so
        /// sheets loaded earlier in Initialize win the FirstOrDefault lookups.
        /// </summary>
        private void AddEntry(string key, ExcelXmlSheetRow row, string Fa)
        {
            if (!dic.ContainsKey(key)) { dic.Add(key, new TranslationDictionaryEntry()); }
            dic[key].Items.Add(new TranslationDictionaryRow { Row = row, Fa = Fa, En = key });
        }

        public void Initialize(ExcelXmlFile file)
        {
            this.file = file;

            // Calling Initialize again replaces the whole dictionary and drops the rows of any
            // earlier file.
            this.dic = new Dictionary<string, TranslationDictionaryEntry>(300000);

            foreach (var row in file.LocalizedLabels.Labels)
            {
                AddEntry(row.En, row, row.Fa);
            }

            foreach (var row in file.GetResXWorksheet().Resources)
            {
                AddEntry(row.En, row, row.Fa);
            }

                foreach (var known in KnownDllFiles.Map)
                {
                    // A known DLL whose sheet is absent returns null here and is skipped.
                    if (file.GetResourceWorksheet(known.ExcelTableName, false) != null)
                    {
                        var rows = file.GetResourceWorksheet(known.ExcelTableName, false).Resources;
                        foreach (var row in rows)
                        {
                            // A failing row is dropped without stopping the load, such as one
                            // whose En is null and so cannot be a dictionary key.
                            try
                            {
                                AddEntry(row.En, row, row.Fa);
                            }
                            catch { }
                        }
                    }
                }

                // displaystring.xml
                var strings = file.DisplayStrings.Strings;
                foreach (var row in strings)
                {
                    try
                    {
                        AddEntry(row.En, row, row.Fa);
                    }
                    catch (Exception)
                    {
                    }
                }

            
        }
        
        public TranslationDictionaryRow FindBestTranslation(string text)
        {
            TranslationDictionaryRow resultRow = null;
            TranslationDictionaryEntry entry;
            if (dic.TryGetValue(text, out entry))
            {
                resultRow = entry.Items.FirstOrDefault(x => x.IsTranslated);
            }
                       
            return resultRow;
        }

        public void Translate()
        {
            // Iterates over a snapshot of the pairs and a copied list of untranslated rows. Only
            // rows wrapping a localized label are updated, taking Fa from the first translated row
            // with the label's English text.
            foreach (KeyValuePair<string, TranslationDictionaryEntry> keyValuePair in this.dic.ToArray())
            {
                foreach (TranslationDictionaryRow row in keyValuePair.Value.Items.Where(x => !x.IsTranslated).ToList())
                {
                    LocalizedLabelsXmlWorksheet.LocalizedLabelRow lable = row.Lable;

                    if (lable != null)
                    {
                        TranslationDictionaryRow entery = this.FindBestTranslation(lable.En);
                        if (entery != null)
                        {
                            lable.Fa = entery.Fa;
                        }
                    }
                }
            }
        }

        public List<TranslationDictionaryRow> Find(string text)
        {
            TranslationDictionaryEntry entry;
            // Unknown text gives a new empty list, but known text returns the entry's live Items
            // list, so changing that list changes the dictionary.
            return dic.TryGetValue(text, out entry) ? entry.Items : new List<TranslationDictionaryRow>();
        }

        public bool Translate(ExcelXmlSheetRow row)
        {
            if (row != null && row.GetEnglish() != null)
            {
                List<TranslationDictionaryRow> matches = Find(row.GetEnglish());
                // Prefers a translated match whose Row has the same runtime type as the input row.
                // Only if none exists does it fall back to any translated match.
                var r = matches.FirstOrDefault(x => x.IsTranslated && x.Row.GetType() == row.GetType()) 
                    ?? matches.FirstOrDefault(x => x.IsTranslated);
                if (r != null)
                {
                    row.SetPersian(r.Fa);
                }
            }

            // Returns the row's own IsTranslated state, so a row that was already translated
            // reports true even when nothing matched.
            return row != null && row.IsTranslated;
        }

        public string Translate(string text)
        {
            TranslationDictionaryRow row = Find(text).FirstOrDefault(x => x.IsTranslated);
            return row == null ? null : row.Fa;
        }
    }
}
