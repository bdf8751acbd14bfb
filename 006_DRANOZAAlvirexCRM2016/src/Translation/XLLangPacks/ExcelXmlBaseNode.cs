/*
 * Base for wrappers that pair an XML node with the namespace manager used for namespace-qualified
 * lookups beneath it.
 */
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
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
            get { return m_Node; }
        }

        /// <summary>
        /// The base version ignores Throw and always reports the node as valid.
        /// </summary>
        public virtual bool Validate(bool Throw)
        {
            return true;
        }

        public XmlNamespaceManager NamespaceManager
        {
            get { return m_NamespaceManager; }
        }
    }
}
