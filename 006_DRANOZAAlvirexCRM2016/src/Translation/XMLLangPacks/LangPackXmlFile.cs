/*
 * Wraps a language-pack XML document loaded from disk and exposes its root entity element and that
 * element's attribute elements as lightweight wrapper objects. Open must run first: it stores the
 * path and parses the document, which Save later writes back to that path or to another one. Every
 * wrapper holds a reference to a live XmlNode, so edits made through XmlLocaliztionItemNode
 * setters change the in-memory document and reach disk only when Save is called. Lookups query the
 * document again on each call rather than caching results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks
{
    public class LangPackXmlFile
    {
        private string m_FileName;
        private XmlDocument m_XmlDocument;
        /// <summary>
        /// Returns the same instance so calls can chain, e.g. new
        /// LangPackXmlFile().Open(path).GetEntityNode(); a load failure from XmlDocument.Load
        /// propagates with m_FileName already set.
        /// </summary>
        public LangPackXmlFile Open(string fileName)
        {
            m_FileName = fileName;
            m_XmlDocument = new XmlDocument();
            m_XmlDocument.Load(fileName);

            return this;
        }
        /// <summary>
        /// Writes back to the path given to Open; before Open, m_XmlDocument is null and this
        /// throws.
        /// </summary>
        public void Save()
        {
            Save(m_FileName);
        }
        public void Save(string fileName)
        {
            m_XmlDocument.Save(fileName);
        }

        /// <summary>
        /// True only when a root entity element exists and its EntityId child text parses as a
        /// GUID; a missing EntityId gives a null Id, which TryParse rejects.
        /// </summary>
        public bool Validate()
        {
            Guid parsedId;
            return GetEntityNode() != null && Guid.TryParse(GetEntityNode().Id, out parsedId);
        }
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Selects the root element named entity with an absolute XPath; returns null if no
        /// document is loaded or the root has another name.
        /// </summary>
        private XmlNode GetEntityXmlNode()
        {
            return m_XmlDocument != null && m_XmlDocument.SelectSingleNode("/entity") != null ?
                                m_XmlDocument.SelectSingleNode("/entity")
                                : null;
        }

        /// <summary>
        /// Matches the physicalname attribute without regard to case, so "Name" and "name" find the
        /// same element; blank input returns null before any scan, and the first match in document
        /// order wins.
        /// </summary>
        public XmlAttributeNode GetAttributeByPhisycalName(string physicalName)
        {
            if (string.IsNullOrWhiteSpace(physicalName)) return null;
            return GetAllAttributeNodes().Where(x => x.PhysicalName != null && x.PhysicalName.ToLowerInvariant() == physicalName.ToLowerInvariant()).FirstOrDefault();
        }
        /// <summary>
        /// Compares against each wrapper's nullable GUID, so attributes with a missing or
        /// unparsable AttributeId never match.
        /// </summary>
        public XmlAttributeNode GetAttributeById(Guid Id)
        {
            return GetAllAttributeNodes().Where(x => x.GUID == Id).FirstOrDefault();
        }
        /// <summary>
        /// Any exception during selection, such as calling this before Open, is swallowed and
        /// yields an empty list; each call builds fresh wrappers over the live nodes.
        /// </summary>
        public List<XmlAttributeNode> GetAllAttributeNodes()
        {
            var result = new List<XmlAttributeNode>();
            try
            {
                result = m_XmlDocument.SelectNodes("/entity/attributes/attribute").OfType<XmlNode>().Select(x => new XmlAttributeNode(x)).ToList();
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// A new wrapper is built on each call, but it points at the same underlying XmlNode, so
        /// changes made through any wrapper are shared.
        /// </summary>
        public XmlEntityNode GetEntityNode()
        {
            return GetEntityXmlNode() == null ? null : new XmlEntityNode(GetEntityXmlNode());
        }

        public void Test()
        {
            var entityNode = GetEntityNode();
            GetAllAttributeNodes();
        }
        /// <summary>
        /// Reads entity metadata from the wrapped element; child elements are located by
        /// case-sensitive XPath, so Descriptions/Description and displaynames/displayname must
        /// match the casing used here exactly.
        /// </summary>
        public class XmlEntityNode
        {
            private XmlNode m_Node;
            internal XmlEntityNode(XmlNode node)
            {
                m_Node = node;
            }

            /// <summary>
            /// Looks up the XML attribute named exactly Name, case-sensitive, and returns the same
            /// value as the Name property.
            /// </summary>
            public string GetName()
            {
                return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "Name").FirstOrDefault() != null
                         ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "Name").FirstOrDefault().Value
                         : null;
            }

            public string Name
            {
                get
                {
                    return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "Name").FirstOrDefault() != null
                             ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "Name").FirstOrDefault().Value
                             : null;
                }
            }

            public string Id
            {
                get
                {
                    return m_Node != null && m_Node.SelectSingleNode("EntityId") != null
                                                   ? m_Node.SelectSingleNode("EntityId").InnerText
                                                   : null;
                }
            }

            /// <summary>
            /// Unlike Id, this uses Guid.Parse, so a present but malformed EntityId throws
            /// FormatException instead of returning null.
            /// </summary>
            public Guid? GUID
            {
                get
                {
                    return m_Node != null && m_Node.SelectSingleNode("EntityId") != null
                                                   ? Guid.Parse(m_Node.SelectSingleNode("EntityId").InnerText)
                                                   : (Guid?)null;
                }
            }

            /// <summary>
            /// Takes only the first LocalizedName under LocalizedNames; any further entries are not
            /// reachable through this property.
            /// </summary>
            public XmlLocaliztionItemNode LocalizedName
            {
                get
                {
                    var node = m_Node == null ? null : m_Node.SelectSingleNode("LocalizedNames/LocalizedName");
                    return node == null ? null : new XmlLocaliztionItemNode(node);
                }
            }

            public XmlLocaliztionItemNode LocalizedCollectionName
            {
                get
                {
                    var node = m_Node == null ? null : m_Node.SelectSingleNode("LocalizedCollectionNames/LocalizedCollectionName");
                    return node == null ? null : new XmlLocaliztionItemNode(node);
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
        }
        /// <summary>
        /// Wraps one attribute element; PhysicalName matches its XML attribute name
        /// case-insensitively, while AttributeId, Descriptions and displaynames are located by
        /// case-sensitive XPath.
        /// </summary>
        public class XmlAttributeNode
        {
            private XmlNode m_Node;
            internal XmlAttributeNode(XmlNode node)
            {
                m_Node = node;
            }
            public string PhysicalName
            {
                get { return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name.ToLowerInvariant() == "physicalname").FirstOrDefault() != null ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name.ToLowerInvariant() == "physicalname").FirstOrDefault().Value : null; }
            }

            public string Id
            {
                get
                {
                    return m_Node != null && m_Node.SelectSingleNode("AttributeId") != null
                                                   ? m_Node.SelectSingleNode("AttributeId").InnerText
                                                   : null;
                }
            }

            /// <summary>
            /// Parses AttributeId with TryParse, so a missing or malformed value yields null rather
            /// than an exception; GetAttributeById relies on this.
            /// </summary>
            public Guid? GUID
            {
                get
                {
                    var idString = m_Node != null && m_Node.SelectSingleNode("AttributeId") != null
                                                 ? m_Node.SelectSingleNode("AttributeId").InnerText
                                                 : "";

                    Guid valParam;
                    return !Guid.TryParse(idString, out valParam)
                               ? (Guid?)null
                               : valParam;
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
        }
    }
}
