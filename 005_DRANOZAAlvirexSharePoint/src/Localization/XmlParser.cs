/*
 * Parses an XML string into a document and reads and edits Template and Configuration elements in
 * it. GetTemplates wraps each Template node in a TemplateNode, and GetConfigurations wraps that
 * template's Configuration children in ConfigurationNode objects. The wrappers hold the live nodes
 * rather than copies, so setting Title, Descriptiom or DisplayCatgory changes the document that
 * the XmlDocument property returns. A missing attribute reads as null, and setting one that is
 * absent adds it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    class XmlParser
    {
        private XmlDocument _document;

        /// <summary>
        /// Parse errors are caught here, so construction never fails on bad input; check IsValid
        /// before reading templates.
        /// </summary>
        public XmlParser(string content)
        {
            _document = new XmlDocument();
            try
            {
                // If content is not well-formed XML, or is null, the exception is swallowed and
                // the document keeps zero child nodes.
                _document.LoadXml(content);
            }
            catch
            {

            }
        }


        public bool IsValid
        {
            get
            {
                // _document is assigned only in the constructor and is never null there, so in
                // practice this reports whether anything was loaded.
                return _document != null && _document.ChildNodes.Count > 0;
            }
        }

        internal List<TemplateNode> GetTemplates()
        {
            // "//Template" matches Template elements at any depth, in document order. An empty or
            // failed load gives an empty list.
            return _document.SelectNodes("//Template").OfType<XmlNode>().ToList().Select(x => new TemplateNode(x)).ToList();
        }

        /// <summary>
        /// This is the same document the wrappers edit, so changes made through ConfigurationNode
        /// setters show up here.
        /// </summary>
        public XmlDocument XmlDocument
        {
            get
            {
                return _document;
            }
        }

        internal class TemplateNode
        {
            const string NAME_ATTRIBUTE = "Name";
            const string ID_ATTRIBUTE = "ID";

            XmlNode _node;
            public TemplateNode(XmlNode node)
            {
                _node = node;
            }

            public string Name
            {
                get
                {
                    // A Template with no Name attribute yields null rather than throwing.
                    return _node.Attributes[NAME_ATTRIBUTE] == null ? null : _node.Attributes[NAME_ATTRIBUTE].Value;
                }
            }

            public string ID
            {
                get
                {
                    return _node.Attributes[ID_ATTRIBUTE] == null ? null : _node.Attributes[ID_ATTRIBUTE].Value;
                }
            }


            public List<ConfigurationNode> GetConfigurations()
            {
                // "./Configuration" matches only direct children of this Template; Configuration
                // elements nested deeper are not returned.
                return _node.SelectNodes("./Configuration").OfType<XmlNode>().Select(x => new ConfigurationNode(x)).ToList();
            }
        }

        internal class ConfigurationNode
        {
            const string ID_ATTRIBUTE = "ID";
            const string DESCRIPTION_ATTRIBUTE = "Description";
            const string TITLE_ATTRIBUTE = "Title";
            const string DISPLAY_CATEGORY_ATTRIBUTE = "DisplayCategory";

            XmlNode _node;
            public ConfigurationNode(XmlNode node)
            {
                _node = node;
            }

            public string GetAttributeValue(string name)
            {
                return _node.Attributes[name] == null ? null : _node.Attributes[name].Value;
            }

            /// <summary>
            /// For example, setting Title on &lt;Configuration ID="a"/&gt; creates the attribute
            /// through OwnerDocument, so it belongs to the same document, and then assigns its
            /// value.
            /// </summary>
            public void SetAttributeValue(string name, string value)
            {
                if (_node.Attributes[name] == null)
                {
                    var attr = _node.OwnerDocument.CreateAttribute(name);
                    _node.Attributes.Append(attr);
                }

                _node.Attributes[name].Value = value;
            }

            public string ID
            {
                get { return GetAttributeValue(ID_ATTRIBUTE); }
            }

            public string Title
            {
                get
                {
                    return GetAttributeValue(TITLE_ATTRIBUTE);
                }
                set
                {
                    SetAttributeValue(TITLE_ATTRIBUTE, value);
                }
            }

            public string Descriptiom
            {
                get
                {
                    return GetAttributeValue(DESCRIPTION_ATTRIBUTE);
                }
                set
                {
                    SetAttributeValue(DESCRIPTION_ATTRIBUTE, value);
                }
            }

            public string DisplayCatgory
            {
                get
                {
                    return GetAttributeValue(DISPLAY_CATEGORY_ATTRIBUTE);
                }
                set
                {
                    SetAttributeValue(DISPLAY_CATEGORY_ATTRIBUTE, value);
                }
            }
        }
    }
}
