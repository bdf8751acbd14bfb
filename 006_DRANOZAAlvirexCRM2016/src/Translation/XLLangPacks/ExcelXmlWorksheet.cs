using System.Collections.Generic;
using System.Linq;
using System.Xml;

#if SHAREPOINT_XLLANGPACKS
namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
#else
namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
#endif
{
    /// <summary>
    /// One &lt;Worksheet&gt; of an Excel 2003 XML workbook: its &lt;Table&gt;'s rows, a header row whose
    /// cell texts name the columns (language columns are named by LCID, e.g. "1033"), and a key index.
    /// Sheets made from another sheet share its row list.
    /// </summary>
    public class ExcelXmlWorksheet : ExcelXmlBaseNode
    {
        private List<ExcelXmlSheetRow> m_Rows;
        private readonly ExcelXmlFile m_ParentFile;
        private Dictionary<string, List<ExcelXmlSheetRow>> m_Index;
        private readonly List<ExcelXmlSheetRow> m_Unindexed = new List<ExcelXmlSheetRow>();

        internal ExcelXmlWorksheet(XmlNode node, XmlNamespaceManager namespaceManager, List<ExcelXmlSheetRow> rows, ExcelXmlFile parentFile)
            : base(node, namespaceManager)
        {
            m_Rows = rows;
            m_ParentFile = parentFile;
        }

        public ExcelXmlFile ParentFile
        {
            get { return m_ParentFile; }
        }

        /// <summary>
        /// The ss:Name of the worksheet.
        /// </summary>
        public string Name
        {
            get
            {
                XmlAttribute a = m_Node.Attributes["Name", ExcelXmlSheetCell.SpreadsheetNamespace];
                return a == null ? null : a.Value;
            }
        }

        public int HeaderRow { get; set; }

        /// <summary>
        /// When set, key lookups scan the rows instead of using the index.
        /// </summary>
        public bool ByPassIndexing { get; set; }

        public List<ExcelXmlSheetRow> Rows
        {
            get { return GetRows(false); }
        }

        public List<ExcelXmlSheetRow> GetRows(bool refresh)
        {
            if (m_Rows == null || refresh)
            {
                m_Rows = new List<ExcelXmlSheetRow>();
                XmlNode table = GetTable(false);
                if (table != null)
                {
                    foreach (XmlNode node in table.SelectNodes("ss:Row", m_NamespaceManager))
                        m_Rows.Add(new ExcelXmlSheetRow(node, m_NamespaceManager, this));
                }
                m_Index = null;
            }
            return m_Rows;
        }

        private XmlNode GetTable(bool create)
        {
            XmlNode table = m_Node.SelectSingleNode("ss:Table", m_NamespaceManager);
            if (table == null && create)
            {
                table = m_Node.OwnerDocument.CreateElement("Table", ExcelXmlSheetCell.SpreadsheetNamespace);
                m_Node.PrependChild(table);
            }
            if (table != null && create)
            {
                // Row and column counts would be stale once rows or columns are added or removed.
                XmlElement t = (XmlElement)table;
                t.RemoveAttribute("ExpandedRowCount", ExcelXmlSheetCell.SpreadsheetNamespace);
                t.RemoveAttribute("ExpandedColumnCount", ExcelXmlSheetCell.SpreadsheetNamespace);
            }
            return table;
        }

        private XmlNode HeaderNode
        {
            get { return Rows.Count > HeaderRow ? Rows[HeaderRow].XmlNode : null; }
        }

        internal bool IsHeaderNode(XmlNode node)
        {
            return node == HeaderNode;
        }

        /// <summary>
        /// Number of columns, as given by the header row.
        /// </summary>
        internal int ColumnCount
        {
            get
            {
                XmlNode header = HeaderNode;
                if (header == null)
                    return 0;
                ExcelXmlSheetRow.Normalize(header, 0);
                int n = 0;
                foreach (XmlNode child in header.ChildNodes)
                {
                    if (ExcelXmlSheetCell.IsCell(child))
                        n++;
                }
                return n;
            }
        }

        /// <summary>
        /// Index of the header cell whose text is headerText (e.g. "1065"); null when there is none.
        /// </summary>
        public int? GetColumnNumber(string headerText)
        {
            if (Rows.Count <= HeaderRow)
                return null;
            List<ExcelXmlSheetCell> cells = Rows[HeaderRow].Cells;
            for (int i = 0; i < cells.Count; i++)
            {
                string v = cells[i].Value;
                if (v != null && v.Trim() == headerText)
                    return i;
            }
            return null;
        }

        /// <summary>
        /// Adds a header cell named languageCode and an empty cell in every other row, unless the
        /// sheet already has that column.
        /// </summary>
        public void AddLanguageColumn(string languageCode)
        {
            if (GetColumnNumber(languageCode).HasValue)
                return;
            GetTable(true);
            while (Rows.Count <= HeaderRow)
                AppendRow();
            int width = ColumnCount;
            XmlElement cell = ExcelXmlSheetCell.CreateCell(m_Node.OwnerDocument);
            HeaderNode.AppendChild(cell);
            new ExcelXmlSheetCell(cell, m_NamespaceManager).Value = languageCode;
            foreach (ExcelXmlSheetRow row in Rows)
            {
                if (!IsHeaderNode(row.XmlNode))
                    ExcelXmlSheetRow.Normalize(row.XmlNode, width + 1);
            }
        }

        private XmlElement CreateRowNode()
        {
            XmlElement row = m_Node.OwnerDocument.CreateElement("Row", ExcelXmlSheetCell.SpreadsheetNamespace);
            int width = ColumnCount;
            // A row always holds at least one cell, so it is never written as an empty element.
            for (int i = 0; i < (width > 0 ? width : 1); i++)
                row.AppendChild(ExcelXmlSheetCell.CreateCell(m_Node.OwnerDocument));
            return row;
        }

        /// <summary>
        /// Adds a row after the last one, with empty cells up to the last header column.
        /// </summary>
        public ExcelXmlSheetRow AppendRow()
        {
            XmlNode table = GetTable(true);
            XmlElement node = CreateRowNode();
            table.AppendChild(node);
            ExcelXmlSheetRow row = new ExcelXmlSheetRow(node, m_NamespaceManager, this);
            Rows.Add(row);
            m_Unindexed.Add(row);
            return row;
        }

        /// <summary>
        /// Adds a row just before the given one.
        /// </summary>
        public ExcelXmlSheetRow InsertRow(ExcelXmlSheetRow at)
        {
            int i = at == null ? -1 : Rows.FindIndex(x => x.XmlNode == at.XmlNode);
            if (i < 0)
                return AppendRow();
            GetTable(true);
            XmlElement node = CreateRowNode();
            at.XmlNode.ParentNode.InsertBefore(node, at.XmlNode);
            ExcelXmlSheetRow row = new ExcelXmlSheetRow(node, m_NamespaceManager, this);
            Rows.Insert(i, row);
            m_Unindexed.Add(row);
            return row;
        }

        public void DeleteRow(ExcelXmlSheetRow row)
        {
            if (row == null)
                return;
            GetTable(true);
            if (row.XmlNode.ParentNode != null)
                row.XmlNode.ParentNode.RemoveChild(row.XmlNode);
            Rows.RemoveAll(x => x.XmlNode == row.XmlNode);
            m_Index = null;
        }

        /// <summary>
        /// Key of a row; the first cell unless a sheet says otherwise.
        /// </summary>
        public virtual string GetKey(ExcelXmlSheetRow row)
        {
            List<ExcelXmlSheetCell> cells = row.Cells;
            return cells.Count > 0 ? cells[0].Value : null;
        }

        /// <summary>
        /// Rows below the header whose key is the given one; null when there are none.
        /// </summary>
        protected List<ExcelXmlSheetRow> _GetByKey(string key)
        {
            if (key == null)
                return null;
            if (ByPassIndexing)
            {
                List<ExcelXmlSheetRow> found = Rows.Skip(HeaderRow + 1).Where(x => GetKey(x) == key).ToList();
                return found.Count > 0 ? found : null;
            }
            if (m_Index == null)
            {
                m_Index = new Dictionary<string, List<ExcelXmlSheetRow>>();
                m_Unindexed.Clear();
                foreach (ExcelXmlSheetRow row in Rows.Skip(HeaderRow + 1))
                    AddToIndex(row);
            }
            else if (m_Unindexed.Count > 0)
            {
                // Rows added since the index was built are indexed now, when their keys are filled.
                foreach (ExcelXmlSheetRow row in m_Unindexed)
                    AddToIndex(row);
                m_Unindexed.Clear();
            }
            List<ExcelXmlSheetRow> list;
            return m_Index.TryGetValue(key, out list) ? list : null;
        }

        private void AddToIndex(ExcelXmlSheetRow row)
        {
            string key = GetKey(row);
            if (key == null)
                return;
            List<ExcelXmlSheetRow> list;
            if (!m_Index.TryGetValue(key, out list))
            {
                list = new List<ExcelXmlSheetRow>();
                m_Index.Add(key, list);
            }
            list.Add(row);
        }

        /// <summary>
        /// Called for each sheet just before the workbook is saved.
        /// </summary>
        public virtual void OnBeforeSave()
        {
        }
    }
}
