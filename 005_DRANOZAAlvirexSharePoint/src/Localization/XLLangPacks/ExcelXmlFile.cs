using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
{
    /// <summary>
    /// An Excel 2003 XML workbook (SpreadsheetML) held as an XmlDocument.
    /// </summary>
    public class ExcelXmlFile
    {
        public const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

        public XmlDocument XmlDocument { get; private set; }
        public XmlNamespaceManager NamespaceManager { get; private set; }
        public IList<ExcelXmlWorksheet> Worksheets { get; private set; } = new List<ExcelXmlWorksheet>();

        public void Load(string xml)
        {
            XmlDocument = new XmlDocument { PreserveWhitespace = false };
            XmlDocument.LoadXml(xml);
            NamespaceManager = new XmlNamespaceManager(XmlDocument.NameTable);
            NamespaceManager.AddNamespace("ss", SpreadsheetNamespace);
            Init();
        }

        /// <summary>Reads the worksheets; subclasses check their layout after it.</summary>
        protected virtual void Init()
        {
            Worksheets = XmlDocument.SelectNodes("/ss:Workbook/ss:Worksheet", NamespaceManager)
                                    .Cast<XmlNode>()
                                    .Select(x => new ExcelXmlWorksheet(x, NamespaceManager))
                                    .ToList();
        }

        public void Save(string fileName)
        {
            var folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder)) Directory.CreateDirectory(folder);
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
                XmlDocument.Save(writer);
        }
    }

    public class ExcelXmlWorksheet : ExcelXmlBaseNode
    {
        List<ExcelXmlSheetRow> _rows;

        internal ExcelXmlWorksheet(XmlNode node, XmlNamespaceManager namespaceManager) : base(node, namespaceManager) { }

        public string Name
        {
            get { var a = m_Node.Attributes["Name", ExcelXmlFile.SpreadsheetNamespace]; return a == null ? null : a.Value; }
        }

        /// <summary>Set by callers that add many rows and look them up by their own index.</summary>
        public bool ByPassIndexing { get; set; }

        XmlNode Table
        {
            get
            {
                var table = m_Node.SelectSingleNode("ss:Table", m_NamespaceManager);
                if (table == null)
                    table = m_Node.AppendChild(m_Node.OwnerDocument.CreateElement("Table", ExcelXmlFile.SpreadsheetNamespace));
                return table;
            }
        }

        public IList<ExcelXmlSheetRow> Rows { get { return GetRows(false); } }

        public IList<ExcelXmlSheetRow> GetRows(bool refresh)
        {
            if (_rows == null || refresh)
            {
                _rows = Table.SelectNodes("ss:Row", m_NamespaceManager).Cast<XmlNode>()
                             .Select(x => new ExcelXmlSheetRow(x, m_NamespaceManager, this)).ToList();
            }
            return _rows;
        }

        /// <summary>
        /// Adds a row with as many empty cells as the first row has (at least six).
        /// </summary>
        public ExcelXmlSheetRow AppendRow()
        {
            var rows = GetRows(false);
            var doc = m_Node.OwnerDocument;
            var rowNode = doc.CreateElement("Row", ExcelXmlFile.SpreadsheetNamespace);
            var auto = doc.CreateAttribute("ss", "AutoFitHeight", ExcelXmlFile.SpreadsheetNamespace);
            auto.Value = "0";
            rowNode.Attributes.Append(auto);
            var count = Math.Max(6, rows.Count > 0 ? rows[0].Cells.Count : 0);
            for (int i = 0; i < count; i++) rowNode.AppendChild(ExcelXmlSheetCell.CreateNode(doc));
            Table.AppendChild(rowNode);
            var table = Table as XmlElement;
            if (table != null) table.RemoveAttribute("ExpandedRowCount", ExcelXmlFile.SpreadsheetNamespace);
            var row = new ExcelXmlSheetRow(rowNode, m_NamespaceManager, this);
            rows.Add(row);
            return row;
        }
    }

    public class ExcelXmlSheetRow : ExcelXmlBaseNode
    {
        public ExcelXmlWorksheet ParentSheet { get; private set; }
        public IList<ExcelXmlSheetCell> Cells { get; private set; }

        internal ExcelXmlSheetRow(XmlNode node, XmlNamespaceManager namespaceManager, ExcelXmlWorksheet parent) : base(node, namespaceManager)
        {
            ParentSheet = parent;
            var cells = new List<ExcelXmlSheetCell>();
            foreach (XmlNode cell in node.SelectNodes("ss:Cell", namespaceManager).Cast<XmlNode>().ToList())
            {
                // Sparse rows name the column of a cell with ss:Index; the gap is filled with empty cells.
                var index = cell.Attributes["Index", ExcelXmlFile.SpreadsheetNamespace];
                int i;
                if (index != null && int.TryParse(index.Value, out i))
                {
                    while (cells.Count < i - 1)
                        cells.Add(new ExcelXmlSheetCell(node.InsertBefore(ExcelXmlSheetCell.CreateNode(node.OwnerDocument), cell), namespaceManager));
                    cell.Attributes.Remove(index);
                }
                cells.Add(new ExcelXmlSheetCell(cell, namespaceManager));
            }
            Cells = cells;
        }

        public ExcelXmlSheetRow(ExcelXmlSheetRow row, ExcelXmlWorksheet parent) : base(row.XmlNode, row.NamespaceManager)
        {
            ParentSheet = parent;
            Cells = row.Cells;
        }

        public virtual string GetKey()
        {
            return string.Join("!", Cells.Select(x => x.Value));
        }
    }

    public class ExcelXmlSheetCell : ExcelXmlBaseNode
    {
        internal ExcelXmlSheetCell(XmlNode node, XmlNamespaceManager namespaceManager) : base(node, namespaceManager) { }

        internal static XmlNode CreateNode(XmlDocument doc)
        {
            var cell = doc.CreateElement("Cell", ExcelXmlFile.SpreadsheetNamespace);
            var data = doc.CreateElement("Data", ExcelXmlFile.SpreadsheetNamespace);
            var type = doc.CreateAttribute("ss", "Type", ExcelXmlFile.SpreadsheetNamespace);
            type.Value = "String";
            data.Attributes.Append(type);
            cell.AppendChild(data);
            return cell;
        }

        public string Value
        {
            get
            {
                var data = m_Node.SelectSingleNode("ss:Data", m_NamespaceManager);
                return data == null ? "" : data.InnerText;
            }
            set
            {
                var data = m_Node.SelectSingleNode("ss:Data", m_NamespaceManager);
                if (data == null)
                {
                    var fresh = CreateNode(m_Node.OwnerDocument).FirstChild;
                    data = m_Node.AppendChild(fresh);
                }
                data.InnerText = value ?? "";
            }
        }
    }
}
