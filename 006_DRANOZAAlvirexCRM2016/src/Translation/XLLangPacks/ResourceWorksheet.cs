using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    /// <summary>
    /// This class provides facility to manipulate 'Resource'  XML excel files
    /// </summary>
    public class ResourceWorksheet : ExcelXmlWorksheet
    {
        private List<ResourceRow> m_ResourceRows;

        private Dictionary<string, int> m_LangColumns;
        private Dictionary<string, ResourceRow> m_ResourceDictionary;

        #region Constructors
        /// <summary>
        /// Receive basic xml parsed worksheet instance and converts it
        /// into richer one!
        /// </summary>
        /// <param name="_base"></param>
        internal ResourceWorksheet(ExcelXmlWorksheet _base)
            : base(_base.XmlNode, _base.NamespaceManager, _base.GetRows(false),_base.ParentFile)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns sheet 'resources'
        /// </summary>
        public List<ResourceRow> Resources
        {
            // Row 0 is the header. Each read builds new wrappers over the same rows.
            get { return this.Rows.Skip(1).Select(x => new ResourceRow(x, this)).ToList(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds new row to this worksheet
        /// </summary>
        /// <returns></returns>
        public ResourceRow Append()
        {
            ExcelXmlSheetRow R = this.AppendRow();
            ResourceRow l = new ResourceRow(R.XmlNode, this.m_NamespaceManager, this);

            // A cached row list, when present, is kept in step with the appended row.
            if (this.m_ResourceRows != null)
            {
                this.m_ResourceRows.Add(l);
            }

            return l;
        }
        /// <summary>
        /// Returns key that identifies the record
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public override string GetKey(ExcelXmlSheetRow row)
        {
            // The first cell holds the resource key. Rows without it get a fresh GUID, so they
            // never collide with a real key.
            return row.Cells.Count >0 && row.Cells[0] != null ? row.Cells[0].Value : Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Converts basic row to the 'Resource Row' wrapper
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public ResourceRow Convert(ExcelXmlSheetRow row)
        {
            return new ResourceRow(row, this);
        }
        /// <summary>
        /// Returns any resource row with given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ResourceRow GetByKey(string key)
        {
            List<ExcelXmlSheetRow> indexed = base._GetByKey(key);
            // The base index is narrowed to rows whose first cell equals key exactly, with
            // case-sensitive string comparison.
            return indexed == null ? null : indexed.Where(x=>x.Cells[0]!=null && x.Cells[0].Value == key).Select(x=> new ResourceRow(x,this)).FirstOrDefault();
        }

        /// <summary>
        /// This method tries to append (if not exists) a localized label with given values
        /// </summary>
        /// <param name="key"></param>
        /// <param name="langaugeCode"></param>
        /// <param name="value"></param>
        public ResourceRow AddOrUpdate(string key,string langaugeCode, string value)
        {
            // An existing row is reused. Otherwise a new one is appended, and the key is written
            // in both cases.
            ResourceRow r = GetByKey(key);
            if (r == null)
            {
                r = this.Append();
            }

            r.KeyCell.Value = key;
            // The language column must exist and the row must reach it; otherwise GetLabelCell
            // returns null and this line throws.
            r.GetLabelCell(langaugeCode).Value = value;
            return r;
        }
        public ResourceRow AddOrUpdateEx(string key, string en, string fa)
        {
            // English goes through AddOrUpdate, so Persian is written to the same row, found or
            // appended.
            ResourceRow r = AddOrUpdate(key, "1033", en);
            r.GetLabelCell("1065").Value = fa;
            return r;
        }
        #endregion

        #region Row Sub Class
        /// <summary>
        /// this class is designed to abstract the 'Resource' type worksheet rows
        /// </summary>
        public class ResourceRow : ExcelXmlSheetRow
        {

            private ExcelXmlSheetCell m_KeyCell;
            

            #region Constructors
            internal ResourceRow(XmlNode node, XmlNamespaceManager namespaceManager, ExcelXmlWorksheet parent)
                : base(node, namespaceManager, parent)
            { }
            internal ResourceRow(ExcelXmlSheetRow row, ResourceWorksheet parent)
                : base(row, parent) { 
            }
            #endregion

            #region Properties
            /// <summary>
            /// Returns resource key value cell
            /// </summary>
            public ExcelXmlSheetCell KeyCell
            {
                get {
                    // Only a found cell is cached. A row with no cells returns null and is checked
                    // again on the next read.
                    if (this.m_KeyCell == null)
                        m_KeyCell = this.Cells.Count > 0  ? this.Cells[0] : null;
                    return this.m_KeyCell;
                }
            }
            #endregion
            public ExcelXmlSheetCell GetLabelCell(string languageCode)
            {
                int? number = this.m_Parent.GetColumnNumber(languageCode);
                // Rows shorter than the language column return null instead of throwing.
                return number != null && number < this.Cells.Count? this.Cells[number.Value] : null;
            }
            /// <summary>
            /// English caption
            /// </summary>
            public string En
            {
                get
                {
                    return this.GetLabelCell("1033") == null ? null : this.GetLabelCell("1033").Value;
                }
                set
                {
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
                    return this.GetLabelCell("1025") == null ? null : this.GetLabelCell("1025").Value;
                }
                set
                {
                    ExcelXmlSheetCell l = this.GetLabelCell("1025");
                    if (l != null)
                        l.Value = value;
                }
            }

        }
        #endregion
    }

}
