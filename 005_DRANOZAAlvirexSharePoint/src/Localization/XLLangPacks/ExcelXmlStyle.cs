using System.Xml;

namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
{
    /// <summary>
    /// Represents formatting of Excel cells (individually or in ranges).
    /// </summary>
    public class ExcelXmlStyle : ExcelXmlBaseNode
    {
        private ExcelXmlWorksheet m_Parent;

        /// <summary>
        /// Initializes a new instance of the ExcelXmlStyle class.
        /// </summary>
        /// <param name="node">Raw XML structure containing the key information</param>
        public ExcelXmlStyle(XmlNode node, XmlNamespaceManager nameSpaceManager)
            : base(node, nameSpaceManager)
        {
        }

      
        public string Id
        {
            get
            {
                // The lookup uses the qualified name "ss:ID", so the attribute must carry the ss
                // prefix. It is null when the node has no such attribute.
                return (m_Node.Attributes["ss:ID"] == null ? null : m_Node.Attributes["ss:ID"].Value);
            }
        }
    }
}
