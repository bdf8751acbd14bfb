using System.Collections.Generic;
using System.IO;
using System.Xml;

#if SHAREPOINT_XLLANGPACKS
namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
#else
namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
#endif
{
    /// <summary>
    /// An Excel 2003 XML (SpreadsheetML) workbook held as an XmlDocument; its worksheets are read
    /// after each Load. The CRM translation part (ExcelXmlFile.Crm.cs) adds the CRM sheets.
    /// </summary>
    public partial class ExcelXmlFile
    {
        private XmlDocument m_XmlDocument;
        private XmlNamespaceManager m_NamespaceManager;
        private List<ExcelXmlWorksheet> m_Worksheets = new List<ExcelXmlWorksheet>();
        private string m_FileName;

        public ExcelXmlFile()
        {
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public XmlDocument XmlDocument
        {
            get { return m_XmlDocument; }
        }

        public List<ExcelXmlWorksheet> Worksheets
        {
            get { return m_Worksheets; }
        }

        /// <summary>
        /// Parses the workbook text. Prefixes (ss:...) are kept as written.
        /// </summary>
        public void Load(string xmlText)
        {
            XmlDocument doc = new XmlDocument();
            // A byte-order mark decoded into the text is not part of the XML.
            doc.LoadXml(xmlText.TrimStart('\uFEFF'));
            // Elements are written without prefix, as CRM and Excel write them (<Row>, <Cell>), so the
            // text searches of LocalizedLabelsSplitter find them; attributes keep "ss:".
            if (doc.DocumentElement != null && doc.DocumentElement.GetAttribute("xmlns") == ExcelXmlSheetCell.SpreadsheetNamespace)
            {
                foreach (XmlElement element in doc.SelectNodes("//*"))
                {
                    if (element.NamespaceURI == ExcelXmlSheetCell.SpreadsheetNamespace && element.Prefix.Length > 0)
                        element.Prefix = "";
                }
            }
            m_XmlDocument = doc;
            m_NamespaceManager = new XmlNamespaceManager(doc.NameTable);
            m_NamespaceManager.AddNamespace("ss", ExcelXmlSheetCell.SpreadsheetNamespace);
            m_NamespaceManager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            m_NamespaceManager.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            Init();
        }

        public bool Open(string fileName)
        {
            string xml = null;
            ReadArchive(fileName, ref xml);
            Load(xml ?? File.ReadAllText(fileName));
            m_FileName = fileName;
            return true;
        }

        public bool Save(string fileName)
        {
            foreach (ExcelXmlWorksheet sheet in m_Worksheets)
                sheet.OnBeforeSave();
            m_XmlDocument.Save(fileName);
            m_FileName = fileName;
            return true;
        }

        public ExcelXmlFile Clone()
        {
            ExcelXmlFile clone = new ExcelXmlFile();
            clone.Load(m_XmlDocument.OuterXml);
            return clone;
        }

        /// <summary>
        /// Reads the worksheets of the loaded document.
        /// </summary>
        protected virtual void Init()
        {
            m_Worksheets = new List<ExcelXmlWorksheet>();
            foreach (XmlNode node in m_XmlDocument.DocumentElement.SelectNodes("ss:Worksheet", m_NamespaceManager))
                m_Worksheets.Add(new ExcelXmlWorksheet(node, m_NamespaceManager, null, this));
            OnLoaded();
        }

        internal ExcelXmlWorksheet GetWorksheet(string name)
        {
            return m_Worksheets.Find(x => x.Name == name);
        }

        internal ExcelXmlWorksheet AddWorksheet(string name)
        {
            XmlElement node = m_XmlDocument.CreateElement("Worksheet", ExcelXmlSheetCell.SpreadsheetNamespace);
            XmlAttribute a = m_XmlDocument.CreateAttribute("ss", "Name", ExcelXmlSheetCell.SpreadsheetNamespace);
            a.Value = name;
            node.SetAttributeNode(a);
            node.AppendChild(m_XmlDocument.CreateElement("Table", ExcelXmlSheetCell.SpreadsheetNamespace));
            XmlNode last = m_Worksheets.Count > 0 ? m_Worksheets[m_Worksheets.Count - 1].XmlNode : null;
            if (last != null)
                m_XmlDocument.DocumentElement.InsertAfter(node, last);
            else
                m_XmlDocument.DocumentElement.AppendChild(node);
            ExcelXmlWorksheet sheet = new ExcelXmlWorksheet(node, m_NamespaceManager, null, this);
            m_Worksheets.Add(sheet);
            return sheet;
        }

        partial void OnLoaded();

        /// <summary>
        /// Gives the workbook that an archive holds, where the part knows one.
        /// </summary>
        partial void ReadArchive(string fileName, ref string xml);
    }
}
