/*
 * Base for the workbook's XML wrappers: it keeps the underlying XmlNode and the namespace manager
 * that subclasses use for lookups. Validate returns true whatever Throw is, unless a subclass
 * overrides it.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks
{
    using System.Xml;
    using System.Xml.Serialization;

    public class ExcelXmlBaseNode
    {
        protected XmlNode m_Node;
        protected XmlNamespaceManager m_NamespaceManager;

        internal ExcelXmlBaseNode(XmlNode node, XmlNamespaceManager namespaceManager)
        {
            m_Node = node;
            m_NamespaceManager = namespaceManager;
        }

        public XmlNode XmlNode
        {
            get
            {
                return m_Node;
            }
        }

        public virtual bool Validate(bool Throw)
        {
            return true;
        }

        public XmlNamespaceManager NamespaceManager
        {
            get
            {
                return m_NamespaceManager;
            }
        }
    }

}
