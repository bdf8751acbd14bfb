using System.Xml;

// Shared with 005 (SharePoint localization), which compiles this file with SHAREPOINT_XLLANGPACKS
// defined so that it lands next to its own ExcelXmlBaseNode.
#if SHAREPOINT_XLLANGPACKS
namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
#else
namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
#endif
{
    /// <summary>
    /// One &lt;Cell&gt; of an Excel 2003 XML (SpreadsheetML) row. The text lives in its &lt;Data&gt; child.
    /// </summary>
    public class ExcelXmlSheetCell : ExcelXmlBaseNode
    {
        internal const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

        internal ExcelXmlSheetCell(XmlNode node, XmlNamespaceManager namespaceManager)
            : base(node, namespaceManager)
        {
        }

        /// <summary>
        /// Text of the cell's &lt;Data&gt;; null when the cell holds no data. Setting a string writes a
        /// &lt;Data ss:Type="String"&gt;; setting null removes the data.
        /// </summary>
        public string Value
        {
            get
            {
                XmlNode data = GetData();
                return data == null ? null : data.InnerText;
            }
            set
            {
                XmlNode data = GetData();
                if (value == null)
                {
                    if (data != null)
                        m_Node.RemoveChild(data);
                    return;
                }
                if (data == null)
                {
                    data = m_Node.OwnerDocument.CreateElement("Data", SpreadsheetNamespace);
                    m_Node.AppendChild(data);
                }
                XmlAttribute type = m_Node.OwnerDocument.CreateAttribute("ss", "Type", SpreadsheetNamespace);
                type.Value = "String";
                ((XmlElement)data).SetAttributeNode(type);
                data.InnerText = value;
            }
        }

        private XmlNode GetData()
        {
            foreach (XmlNode child in m_Node.ChildNodes)
            {
                if (child.LocalName == "Data" && child.NamespaceURI == SpreadsheetNamespace)
                    return child;
            }
            return null;
        }

        internal static XmlElement CreateCell(XmlDocument doc)
        {
            return doc.CreateElement("Cell", SpreadsheetNamespace);
        }

        internal static bool IsCell(XmlNode node)
        {
            return node.NodeType == XmlNodeType.Element && node.LocalName == "Cell" && node.NamespaceURI == SpreadsheetNamespace;
        }
    }
}
