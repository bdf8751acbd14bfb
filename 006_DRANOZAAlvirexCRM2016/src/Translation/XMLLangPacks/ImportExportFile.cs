/*
 * Loads an XML import/export file into an XmlDocument and exposes its label and form elements as
 * wrapper objects that read and write the same nodes; changes reach disk only when Save is called.
 * Open must run before any other member, since every query uses the loaded document. GetLabels
 * wraps every label element anywhere in the document, and GetFroms wraps the parent of every
 * FormId and formid element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks
{
    public class ImportExportFile
    {
        private string m_FileName = default(string);
        private XmlDocument m_XmlDocument = default(XmlDocument);

        /// <summary>
        /// Returns this so the call can be chained after construction; load errors from
        /// XmlDocument.Load propagate.
        /// </summary>
        public ImportExportFile Open(string fileName)
        {
            m_FileName = fileName;
            m_XmlDocument = new XmlDocument();
            m_XmlDocument.Load(fileName);
            return this;
        }

        public void Save()
        {
            // Writes back to the path given to Open.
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



        public List<ImportExportLableNode> GetLabels()
        {
            List<ImportExportLableNode> Res = new List<ImportExportLableNode>();
            try
            {
                // Any failure while selecting or wrapping is swallowed and gives an empty list.
                Res = m_XmlDocument.SelectNodes("//label").OfType<XmlNode>().Select(x => new ImportExportLableNode(x)).ToList();
            }
            catch {
              
            }
            return Res;
        }

        public List<ImportExportFormNode> GetFroms()
        {
            List<ImportExportFormNode> Res = new List<ImportExportFormNode>();

            List<ImportExportFormNode> Res2 = default(List<ImportExportFormNode>);
            try
            {
                // XPath matches element names case-sensitively, so both spellings are queried;
                // FormId parents come first, then formid parents, and a failure in either query
                // returns an empty list.
                Res2 = m_XmlDocument.SelectNodes("//formid").OfType<XmlNode>().Select(x => new ImportExportFormNode(x.ParentNode)).ToList();
                Res = m_XmlDocument.SelectNodes("//FormId").OfType<XmlNode>().Select(x => new ImportExportFormNode(x.ParentNode)).ToList();
               Res.AddRange(Res2.ToArray());
            }
            catch
            {

            }
            return Res;
        }
        public class ImportExportLableNode
        {
        
                 private XmlNode m_Node = default(XmlNode);
            internal ImportExportLableNode(XmlNode node) {
                m_Node = node;
            }
            /// <summary>
            /// Null when Id is not a GUID, which includes the empty string Id returns when no id is
            /// found.
            /// </summary>
            public Guid? GUID {
                get {
                   
                    Guid Res;
                    return  !Guid.TryParse(Id, out Res)? new Guid?(): new Guid?(Res);
                }
            }
            public string Id {
                get {
                    // The id comes from the parent element's id attribute, else the grandparent's;
                    // a label without a grandparent returns an empty string even if its parent has
                    // an id.
                    if (m_Node == null || m_Node.ParentNode ==null || m_Node.ParentNode.ParentNode==null)
                        return "";
                    else if (m_Node.ParentNode.Attributes["id"] != null)
                        return m_Node.ParentNode.Attributes["id"].Value;
                    else if (m_Node.ParentNode.ParentNode.Attributes["id"] !=null)
                        return m_Node.ParentNode.ParentNode.Attributes["id"].Value;
                    else
                        return "";
                }
            }
            private string Description {
                get {
                    // A label's text is held in its description attribute; null when the attribute
                    // is absent.
                    return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "description").FirstOrDefault() != null ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "description").FirstOrDefault().Value : null;
                }
                set {
                    // The attribute is never created, so on a label without description the
                    // assigned value is ignored.
                    var attrib = m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "description").FirstOrDefault();
                    if (attrib != null)
                        attrib.Value = value;
                        }
            }

            public string Value {
                get {
                    return Description;
                } set {
                    Description = value;
                }
            }
            public string LanguageCode {
                get
                {
                    // The attribute name is matched ignoring case; the setter likewise only
                    // updates an existing attribute.
                    return m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault() != null ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault().Value : null;
                }
                set
                {
                    if (m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault() != null)
                       m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault().Value = value;
                }
            }
            public XmlNode XmlNode
            {
                get { return m_Node; }
            }
        }
        public class ImportExportFormNode
        {

            private XmlNode m_Node = default(XmlNode);
            internal ImportExportFormNode(XmlNode node)
            {
                m_Node = node;
            }
            public string Id
            {
                get
                {
                    // The FormId child is preferred over formid; null when the node has neither.
                    return m_Node == null? null:
                        m_Node.SelectSingleNode("FormId") != null ? m_Node.SelectSingleNode("FormId").InnerText :
                        m_Node.SelectSingleNode("formid") != null ? m_Node.SelectSingleNode("formid").InnerText : null;
                }
            }
            public Guid? GUID
            {
                get
                {
               
                    Guid Res;
                    return !Guid.TryParse(Id, out Res) ? new Guid?() : new Guid?(Res);
                }
            }
            public XmlNode XmlNode
            {
                get { return m_Node; }
            }

            public string Name {
                get {
                    // Name and Description read and write child element text; their setters do
                    // nothing when the child element is missing.
                    return m_Node == null || m_Node.SelectSingleNode("name") == null? null: m_Node.SelectSingleNode("name").InnerText;
    
                } set {
                    if (m_Node != null && m_Node.SelectSingleNode("name") != null)
                    {
                        m_Node.SelectSingleNode("name").InnerText = value;
                    }
                }
            }

            public string Description
            {
                get
                {
                    return m_Node == null || m_Node.SelectSingleNode("description") == null ? null : m_Node.SelectSingleNode("description").InnerText;

                }
                set
                {
                    if (m_Node != null && m_Node.SelectSingleNode("description") != null)
                    {
                        m_Node.SelectSingleNode("description").InnerText = value;
                    }
                }
            }
        }
    }
}
