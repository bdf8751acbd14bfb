/*
 * Wraps the 'Localized Labels' worksheet, where the first row is a header and each later row holds
 * an entity name, an object id, a column name and one caption cell per language code. Lookups go
 * through two dictionaries built lazily from Labels on first use and then reused. Lookups use
 * entity|column keys or English text. AutoTranslate uses the English index of another sheet to
 * copy Persian captions into rows here that are not yet translated. Validate checks the sheet
 * shape before the base checks run.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    /// <summary>
    /// This class provides facility to manipulate 'localized labels' XML worksheet
    /// </summary>
    public class LocalizedLabelsXmlWorksheet : ExcelXmlWorksheet
    {
        #region Variables
        /// <summary>
        /// Cache of label rows grouped by "EntityName|ObjectColumnName". It is filled by
        /// GetObjectColumnNameIndex and is null until the first lookup.
        /// </summary>
        private Dictionary<string, List<LocalizedLabelRow>> m_IndexByColmunName;
        /// <summary>
        /// Cache of label rows grouped by English caption. It is filled by GetEnglishDictionary and
        /// is null until the first lookup.
        /// </summary>
        private Dictionary<string, List<LocalizedLabelRow>> m_IndexByEnglish;
        #endregion

        #region Constructors
        /// <summary>
        /// Receive basic xml parsed worksheet instance and converts it
        /// into richer one!
        /// </summary>
        /// <param name="_base"></param>
        internal LocalizedLabelsXmlWorksheet(ExcelXmlWorksheet _base)
            : base(_base.XmlNode, _base.NamespaceManager, _base.GetRows(false),_base.ParentFile)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns key that identifies the record
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public override string GetKey(ExcelXmlSheetRow row)
        {
            // The object id in cell 1 is the record key. A row with no second cell gets a fresh
            // GUID, so it cannot collide with any other row's key.
            return row.Cells.Count > 1 && row.Cells[1] != null ? row.Cells[1].Value : Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Returns 'localized label' column name key
        /// </summary>
        /// <returns></returns>
        public string GetColumnNameKey(LocalizedLabelRow row)
        {
            // For example, entity "account" and column "name" give "account|name". If either part
            // is blank, a new GUID is returned, so that row sits in its own bucket and no lookup
            // by name can reach it.
            return string.IsNullOrWhiteSpace(row.EntityName) || string.IsNullOrWhiteSpace(row.ObjectColumnName) ?
                Guid.NewGuid().ToString() :
                string.Format("{0}|{1}", row.EntityName, row.ObjectColumnName);
        }
        /// <summary>
        /// Returns labels indexed by english caption
        /// </summary>
        /// <param name="refersh"></param>
        /// <returns></returns>
        private Dictionary<string, List<LocalizedLabelRow>> GetEnglishDictionary(bool refersh = false)
        {
            // The index is built only once unless refresh is passed. Public callers pass no flag,
            // so rows appended or English captions edited after the first lookup are not seen.
            if (this.m_IndexByEnglish == null || refersh)
            {
                this.m_IndexByEnglish = new Dictionary<string, List<LocalizedLabelRow>>();
                foreach (LocalizedLabelRow label in this.Labels)
                {
                    // Rows with a blank English caption are left out of the index.
                    string key = label.En;

                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        // Duplicate captions are kept together in one list, in sheet order.
                        if (this.m_IndexByEnglish.ContainsKey(key))
                        {
                            this.m_IndexByEnglish[key].Add(label);
                        }
                        else
                        {
                            List<LocalizedLabelRow> list = new List<LocalizedLabelRow>();
                            list.Add(label);
                            this.m_IndexByEnglish.Add(key, list);
                        }
                    }
                }
            }
            return this.m_IndexByEnglish;
        }

        /// <summary>
        /// Returns labels indexed by object columnname key
        /// </summary>
        /// <param name="refersh"></param>
        /// <returns></returns>
        private Dictionary<string, List<LocalizedLabelRow>> GetObjectColumnNameIndex(bool refersh = false)
        {
            // Built lazily like the English index; later changes to the sheet are not reflected
            // unless refresh is passed.
            if (this.m_IndexByColmunName == null || refersh)
            {
                this.m_IndexByColmunName = new Dictionary<string, List<LocalizedLabelRow>>();
                foreach (LocalizedLabelRow label in this.Labels)
                {
                    // The same entity|column pair can occur on several rows; all of them go into
                    // one list.
                    string key = this.GetColumnNameKey(label);

                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        if (this.m_IndexByColmunName.ContainsKey(key))
                        {
                            this.m_IndexByColmunName[key].Add(label);
                        }
                        else
                        {
                            List<LocalizedLabelRow> list = new List<LocalizedLabelRow>();
                            list.Add(label);
                            this.m_IndexByColmunName.Add(key, list);
                        }
                    }
                    else
                    {
                        key = this.GetKey(label);
                    }
                }
            }
            return this.m_IndexByColmunName;
        }
        /// <summary>
        /// Returns any matching 'localized label' row with given object
        /// columnname
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="objectColumnName"></param>
        /// <returns></returns>
        public LocalizedLabelRow GetByObjectColumnName(string entityName, string objectColumnName)
        {
            Dictionary<string, List<LocalizedLabelRow>> indexed = GetObjectColumnNameIndex();
            // The key is built in the same format as GetColumnNameKey, so it can match an indexed
            // entry.
            string key = string.Format("{0}|{1}", entityName, objectColumnName);
            List<LocalizedLabelRow> list = new List<LocalizedLabelRow>();
            indexed.TryGetValue(key, out list);

            // When several rows share the pair, the first in sheet order wins; null is returned
            // when there is no match.
            return list != null && list.Count > 0 ? list[0] : null;
        }
        /// <summary>
        /// Returns any matching 'localized label' row with given english
        /// value
        /// </summary>
        /// <param name="english"></param>
        /// <returns></returns>
        public LocalizedLabelRow GetByEnglish(string english)
        {
            Dictionary<string, List<LocalizedLabelRow>> indexed = GetEnglishDictionary();
            List<LocalizedLabelRow> list = new List<LocalizedLabelRow>();
            if (indexed.TryGetValue(english, out list))
            {

            }
            // Among rows with this English caption, only one whose IsTranslated is true is
            // returned. If there are matches but none is translated, the result is null.
            return list == null ? null : list.FirstOrDefault(x => x.IsTranslated);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns sheet 'localized labels'
        /// </summary>
        public List<LocalizedLabelRow> Labels
        {
            // Skips the header row. Each access builds new wrapper objects over the same XML row
            // nodes, so edits made through them reach the document.
            get { return this.Rows.Skip(1).Select(x => new LocalizedLabelRow(x.XmlNode, this.m_NamespaceManager, this)).ToList(); }
        }
        #endregion

        public LocalizedLabelRow AppendLabel()
        {
           ExcelXmlSheetRow r = base.AppendRow();
            // The new row is not added to either cached index.
            return new LocalizedLabelRow(r.XmlNode, m_NamespaceManager, this);
        }
        /// <summary>
        /// Returns the 'localized label' row with given object id, entity name
        /// and column name
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entityName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public LocalizedLabelRow GetByKey(string key, string entityName, string columnName)
        {
            // A blank key returns null before the base lookup runs.
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }
            // The base lookup gives the candidate rows for the key. Every candidate must still
            // match the object id, column name and entity name exactly, by ordinal string
            // comparison.
            List<ExcelXmlSheetRow> indexed = base._GetByKey(key);
            return indexed == null ? null : indexed
                .Select(x => new LocalizedLabelRow(x, this))
                .Where(x => x.ObjectIdCell != null && x.ObjectIdCell.Value == key
                    && x.ObjectColumnNameCell != null && x.ObjectColumnNameCell.Value == columnName
                    && x.EntityNameCell != null && x.EntityNameCell.Value == entityName)
                .FirstOrDefault();
        }
        /// <summary>
        /// This class is designed to abstract the 'localized labels' rows
        /// </summary>
        public class LocalizedLabelRow : ExcelXmlSheetRow
        {
            #region Constructors
            /// <summary>
            /// Wraps a raw row node; the parent sheet supplies the language column positions.
            /// </summary>
            internal LocalizedLabelRow(XmlNode node, XmlNamespaceManager namespaceManager, ExcelXmlWorksheet parent)
                : base(node, namespaceManager, parent)
            { }
            internal LocalizedLabelRow(ExcelXmlSheetRow row, LocalizedLabelsXmlWorksheet parent)
                : base(row, parent) { }
            #endregion

            #region Properties
            /// <summary>
            /// Returns Entity Name value cell, well this should be lowercase
            /// and singular
            /// </summary>
            public ExcelXmlSheetCell EntityNameCell
            {
                // Fixed layout: cell 0 is the entity name, cell 1 the object id and cell 2 the
                // column name.
                get { return this.Cells.Count > 0 ? this.Cells[0] : null; }
            }
            /// <summary>
            /// Returns object id (GUID) value cell
            /// </summary>
            public ExcelXmlSheetCell ObjectIdCell
            {
                get { return this.Cells.Count > 1 ? this.Cells[1] : null; }
            }
            /// <summary>
            /// Returns ObjectColumn Name value cell
            /// </summary>
            public ExcelXmlSheetCell ObjectColumnNameCell
            {
                get { return this.Cells.Count > 2 ? this.Cells[2] : null; }
            }
            public ExcelXmlSheetCell GetLabelCell(string languageCode)
            {
                // The language code is resolved to a column through the parent sheet's header. If
                // there is no such column, the result is null.
                int? number = this.m_Parent.GetColumnNumber(languageCode);
                return number != null ? this.Cells[number.Value] : null;
            }
            /// <summary>
            /// Returns Object id value
            /// </summary>
            public string ObjectId
            {
                get { return this.ObjectIdCell == null ? null : this.ObjectIdCell.Value; }
            }
            /// <summary>
            /// Returns Object ColumnName value
            /// </summary>
            public string ObjectColumnName
            {
                get { return this.ObjectColumnNameCell == null ? null : this.ObjectColumnNameCell.Value; }
            }
            /// <summary>
            /// Returns Entity name
            /// </summary>
            public string EntityName
            {
                get { return EntityNameCell== null ? null : this.EntityNameCell.Value; }
            }
            /// <summary>
            /// English caption
            /// </summary>
            public string En
            {
                get
                {
                    // 1033 is the Windows locale code for English (United States).
                    return this.GetLabelCell("1033") == null ? null : this.GetLabelCell("1033").Value;
                }
                set
                {
                    // If the sheet has no such column, the write is silently dropped.
                    ExcelXmlSheetCell l = this.GetLabelCell("1033");
                    if (l != null)
                        l.Value = value;
                }
            }

            /// <summary>
            /// Persian caption
            /// </summary>
            public string Fa
            {
                get
                {
                    // 1065 is the Windows locale code for Persian.
                    return this.GetLabelCell("1065") == null ? null : this.GetLabelCell("1065").Value;
                }
                set
                {
                    ExcelXmlSheetCell l = this.GetLabelCell("1065");
                    if (l != null)
                        l.Value = value;
                }
            }
            /// <summary>
            /// Arabic caption
            /// </summary>
            public string Ar
            {
                get
                {
                    // 1025 is the Windows locale code for Arabic.
                    return this.GetLabelCell("1025") == null ? null : this.GetLabelCell("1025").Value;
                }
                set
                {
                    ExcelXmlSheetCell l = this.GetLabelCell("1025");
                    if (l != null)
                        l.Value = value;
                }
            }
            #endregion
        }

        public override bool Validate(bool Throw)
        {
            bool ret = true;
            // There must be at least two rows: the header and one label.
            ret = ret && Rows.Count>1;
            if (!ret && Throw)
            {
                throw new InvalidProgramException(string.Format("We expect more than one columns in 'Localized Labels' sheet.'"));
            }

            // Each check is joined with ret, so after the first failure the later checks are
            // skipped. With Throw set, only the first failure's message is thrown; without it,
            // false is returned.
            ret = ret && this.GetColumnNumber("1033").HasValue;
            if (!ret && Throw)
            {
                throw new InvalidProgramException("Invalid 'Localized Labels' sheet. There is no '1033' column. We expect to have one column for english language (1033).");
            }

            ret = ret && this.GetColumnNumber("1065").HasValue;
            if (!ret && Throw)
            {
                throw new InvalidProgramException("Invalid 'Localized Labels' sheet. There is no '1065' column. We expect to have one column for english language (1065).");
            }

            // The base sheet checks run only when all the checks here pass.
            return ret && base.Validate(Throw);
        }

        public int AutoTranslate(LocalizedLabelsXmlWorksheet source, Func<int,int,bool> callBack, DRANOZA.ILogger log)
        {
            // The untranslated rows are captured once at the start. Rows changed during the loop
            // do not change how many items it runs over.
            var toProcess = Labels.Where(x=>!x.IsTranslated).ToList();
            int counter = 0;
            int translated = 0;
            foreach (var l in toProcess)
            {
                // The source sheet is searched by this row's English caption. Only its Persian
                // caption is copied; the Arabic caption stays as it is.
                var new_l = source.GetByEnglish(l.En);
                if(new_l != null && new_l.IsTranslated)
                {
                    l.Fa = new_l.Fa;
                    translated++;
                    // l.Fa is read after it is set, so the log shows the new Persian text.
                    log.DebugFormat("Auto Translating '{0}' With '{1}'", l.En, l.Fa);
                }

                counter ++;
                // The callback gets a percentage and the running count of translations. With 4
                // rows the values are 20, 40, 60 and 80, because the divisor is the count plus
                // one, so 100 is never sent. Returning false stops the loop at once.
                if(!callBack(counter*100/(toProcess.Count+1),translated))
                {
                    break;
                }

            }
            // Only rows actually filled from the source are counted, not every row visited.
            return translated;
        }

    }

}
