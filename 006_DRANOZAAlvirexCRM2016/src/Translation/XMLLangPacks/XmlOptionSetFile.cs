/*
 * Loads an option-set XML document and exposes each optionset element, its options and their
 * localized labels as wrappers over live nodes. Open parses the file and must precede
 * GetOptionSets; Save writes the same in-memory document, including edits made through
 * XmlLocaliztionItemNode setters on labels. XmlOptionSetNode decides from its OptionSetType child
 * which child path holds its options, and each result is wrapped as XmlOptionNode. The
 * list-returning methods swallow exceptions and return an empty list instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks
{
    public class XmlOptionSetFile
    {
        private string m_FileName;
        private XmlDocument m_XmlDocument;
        /// <summary>
        /// Returns this for chaining; exceptions from XmlDocument.Load are not caught.
        /// </summary>
        public XmlOptionSetFile Open(string fileName)
        {
            m_FileName = fileName;
            m_XmlDocument = new XmlDocument();
            m_XmlDocument.Load(fileName);

            return this;
        }
        public void Save()
        {
            Save(m_FileName);
        }
        public void Save(string fileName)
        {
            m_XmlDocument.Save(fileName);
        }
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Selects /optionsets/optionset from the root; before Open the null document throws inside
        /// the try, so an empty list comes back.
        /// </summary>
        public List<XmlOptionSetNode> GetOptionSets()
        {
            var result = new List<XmlOptionSetNode>();
            try
            {
                result = m_XmlDocument.SelectNodes("/optionsets/optionset").OfType<XmlNode>().Select(x => new XmlOptionSetNode(x)).ToList();
            }
            catch
            {
            }
            return result;
        }
        public class XmlOptionSetNode
        {
            private XmlNode m_Node;
            internal XmlOptionSetNode(XmlNode node)
            {
                m_Node = node;
            }

            public string OptionSetType
            {
                get { return m_Node == null ? null : (m_Node.SelectSingleNode("OptionSetType") == null ? null : m_Node.SelectSingleNode("OptionSetType").InnerText); }
            }

            public string Id
            {
                get { return m_Node == null ? null : (m_Node.SelectSingleNode("OptionSetId") == null ? null : m_Node.SelectSingleNode("OptionSetId").InnerText); }
            }

            /// <summary>
            /// Reads Id twice through its XPath lookup; a blank or malformed OptionSetId gives null
            /// rather than an exception.
            /// </summary>
            public Guid? GUID
            {
                get
                {
                    Guid guidId;
                    return string.IsNullOrWhiteSpace(Id) || !Guid.TryParse(Id, out guidId) ? (Guid?)null : guidId;
                }
            }
            public XmlLocaliztionItemNode Description
            {
                get
                {
                    return m_Node != null && m_Node.SelectSingleNode("Descriptions/Description") != null
                                ? new XmlLocaliztionItemNode(m_Node.SelectSingleNode("Descriptions/Description"))
                                : null;
                }
            }
            public XmlLocaliztionItemNode DisplayName
            {
                get
                {
                    return m_Node != null && m_Node.SelectSingleNode("displaynames/displayname") != null
                                ? new XmlLocaliztionItemNode(m_Node.SelectSingleNode("displaynames/displayname"))
                                : null;
                }
            }

            /// <summary>
            /// Chooses the child path by OptionSetType: state reads states/state, status reads
            /// statuses/status, and anything else, including a null type, falls to options/option.
            /// The comparison is case-sensitive, so State would take the default path.
            /// </summary>
            public List<XmlOptionNode> GetOptions()
            {
                var result = new List<XmlOptionNode>();
                try
                {
                    var nodeName = "";
                    switch (OptionSetType)
                    {
                        case "state":
                            nodeName = "states/state";
                            break;
                        case "status":
                            nodeName = "statuses/status";
                            break;
                        default:
                            nodeName = "options/option";
                            break;
                    }

                    // All three kinds are wrapped as XmlOptionNode, because it reads the
                    // labels/label and id layout they share.
                    result = m_Node.SelectNodes(nodeName).OfType<XmlNode>().Select(x => new XmlOptionNode(x)).ToList();
                }
                catch
                {
                }
                return result;
            }
        }
        public class XmlOptionNode
        {
            private XmlNode m_Node;
            internal XmlOptionNode(XmlNode node)
            {
                m_Node = node;
            }
            /// <summary>
            /// Returns every label in document order; an exception, such as from a null node, gives
            /// an empty list.
            /// </summary>
            public List<XmlLocaliztionItemNode> GetLabels()
            {
                var result = new List<XmlLocaliztionItemNode>();
                try
                {
                    result = m_Node.SelectNodes("labels/label").OfType<XmlNode>().Select(x => new XmlLocaliztionItemNode(x)).ToList();
                }
                catch
                {
                }
                return result;
            }
            /// <summary>
            /// Returns the first label in document order, or null when there are none; later labels
            /// need GetLabels.
            /// </summary>
            public XmlLocaliztionItemNode GetLabel()
            {
                return GetLabels().FirstOrDefault();
            }
            /// <summary>
            /// Matches the id attribute in any casing; unlike the option set's Id, this is an XML
            /// attribute, not a child element.
            /// </summary>
            public string Id
            {
                get
                {
                    return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name.ToLowerInvariant() == "id").FirstOrDefault() != null ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name.ToLowerInvariant() == "id").FirstOrDefault().Value : null;
                }
            }
            public Guid? GUID
            {
                get
                {
                    Guid guidId;
                    return string.IsNullOrWhiteSpace(Id) || !Guid.TryParse(Id, out guidId) ? (Guid?)null : guidId;
                }
            }
        }
        /// <summary>
        /// Reads the same layout as XmlOptionNode: labels/label children and an id attribute
        /// matched in any casing, parsed to a GUID only when well formed.
        /// </summary>
        public class XmlStatusNode
        {
            private XmlNode m_Node;
            internal XmlStatusNode(XmlNode node)
            {
                m_Node = node;
            }
            public List<XmlLocaliztionItemNode> GetLabels()
            {
                var result = new List<XmlLocaliztionItemNode>();
                try
                {
                    result = m_Node.SelectNodes("labels/label").OfType<XmlNode>().Select(x => new XmlLocaliztionItemNode(x)).ToList();
                }
                catch
                {
                }
                return result;
            }
            public XmlLocaliztionItemNode GetLabel()
            {
                return GetLabels().FirstOrDefault();
            }
            public string Id
            {
                get
                {
                    return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name.ToLowerInvariant() == "id").FirstOrDefault() != null ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name.ToLowerInvariant() == "id").FirstOrDefault().Value : null;
                }
            }
            public Guid? GUID
            {
                get
                {
                    Guid guidId;
                    return string.IsNullOrWhiteSpace(Id) || !Guid.TryParse(Id, out guidId) ? (Guid?)null : guidId;
                }
            }
        }
    }
}
