using System.Collections.Generic;
using System.Xml;

#if SHAREPOINT_XLLANGPACKS
namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
#else
namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
#endif
{
    /// <summary>
    /// One &lt;Row&gt; of a worksheet. Cells are read from the row node on every access; gaps left by
    /// ss:Index and cells missing up to the header's last column are filled with empty cells first,
    /// so Cells[n] is the n-th column.
    /// </summary>
    public class ExcelXmlSheetRow : ExcelXmlBaseNode
    {
        protected ExcelXmlWorksheet m_Parent;

        internal ExcelXmlSheetRow(XmlNode node, XmlNamespaceManager namespaceManager, ExcelXmlWorksheet parent)
            : base(node, namespaceManager)
        {
            m_Parent = parent;
        }

        internal ExcelXmlSheetRow(ExcelXmlSheetRow row, ExcelXmlWorksheet parent)
            : base(row.XmlNode, row.NamespaceManager)
        {
            m_Parent = parent;
        }

        public ExcelXmlWorksheet ParentSheet
        {
            get { return m_Parent; }
        }

        public List<ExcelXmlSheetCell> Cells
        {
            get
            {
                int width = m_Parent == null || m_Parent.IsHeaderNode(m_Node) ? 0 : m_Parent.ColumnCount;
                Normalize(m_Node, width);
                List<ExcelXmlSheetCell> cells = new List<ExcelXmlSheetCell>();
                foreach (XmlNode child in m_Node.ChildNodes)
                {
                    if (ExcelXmlSheetCell.IsCell(child))
                        cells.Add(new ExcelXmlSheetCell(child, m_NamespaceManager));
                }
                return cells;
            }
        }

        /// <summary>
        /// Makes the row's cells contiguous (ss:Index gaps become empty cells) and at least width long.
        /// </summary>
        internal static void Normalize(XmlNode row, int width)
        {
            int column = 0;
            XmlNode child = row.FirstChild;
            while (child != null)
            {
                XmlNode next = child.NextSibling;
                if (ExcelXmlSheetCell.IsCell(child))
                {
                    XmlAttribute index = child.Attributes["Index", ExcelXmlSheetCell.SpreadsheetNamespace];
                    if (index != null)
                    {
                        int target;
                        if (int.TryParse(index.Value, out target))
                        {
                            // ss:Index is 1-based.
                            for (; column < target - 1; column++)
                                row.InsertBefore(ExcelXmlSheetCell.CreateCell(row.OwnerDocument), child);
                        }
                        child.Attributes.Remove(index);
                    }
                    column++;
                }
                child = next;
            }
            for (; column < width; column++)
                row.AppendChild(ExcelXmlSheetCell.CreateCell(row.OwnerDocument));
        }

        /// <summary>
        /// Translated means a Persian (1065) text that is not blank and differs from the English (1033).
        /// </summary>
        public bool IsTranslated
        {
            get
            {
                string fa = GetLanguageValue("1065");
                return !string.IsNullOrWhiteSpace(fa) && fa != GetEnglish();
            }
        }

        public string GetEnglish()
        {
            return GetLanguageValue("1033");
        }

        public void SetPersian(string value)
        {
            int? n = m_Parent == null ? null : m_Parent.GetColumnNumber("1065");
            if (n.HasValue)
                Cells[n.Value].Value = value;
        }

        private string GetLanguageValue(string languageCode)
        {
            int? n = m_Parent == null ? null : m_Parent.GetColumnNumber(languageCode);
            return n.HasValue ? Cells[n.Value].Value : null;
        }

        public bool IsValid
        {
            get { return Validate(false); }
        }

        /// <summary>
        /// Position of the row in its sheet (0 = first row); null when the sheet no longer holds it.
        /// </summary>
        public int? RowIndex
        {
            get
            {
                int i = m_Parent == null ? -1 : m_Parent.Rows.FindIndex(x => x.XmlNode == m_Node);
                return i < 0 ? (int?)null : i;
            }
        }

        public virtual string GetKey()
        {
            return m_Parent == null ? null : m_Parent.GetKey(this);
        }
    }
}
