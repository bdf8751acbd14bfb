/*
 * Wraps one localized-text element, such as a label, description or display name, and reads or
 * writes its text, language code and id through the element's XML attributes. Value is the public
 * face of the text, which is stored in an attribute named description. Setters only update
 * attributes that already exist and never add them. Changes go into the shared XmlDocument and
 * persist when the owning file object is saved.
 */
using System;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks
{
    public class XmlLocaliztionItemNode
    {
        private XmlNode m_Node;
        internal XmlLocaliztionItemNode(XmlNode node)
        {
            m_Node = node;
        }

        /// <summary>
        /// Returns the wrapped element's name, e.g. label or displayname, or null when no node is
        /// held.
        /// </summary>
        public string NodeElementName
        {
            get { return m_Node == null ? null : m_Node.Name; }
        }

        /// <summary>
        /// Matches the attribute name description exactly, case-sensitive; the setter does nothing
        /// when that attribute is absent.
        /// </summary>
        string Description
        {
            get
            {
                return m_Node != null &&
                        m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "description").FirstOrDefault() != null
                            ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "description").FirstOrDefault().Value
                            : null;
            }
            set
            {
                var att = m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name == "description").FirstOrDefault();
                if (att != null)
                    att.Value = value;
            }
        }

        public string Value
        {
            get
            {
                return Description;
            }
            set
            {
                Description = value;
            }
        }

        /// <summary>
        /// Matches languagecode in any casing; as with Description, setting a value on an element
        /// that lacks the attribute changes nothing.
        /// </summary>
        public string LanguageCode
        {
            get
            {
                return m_Node != null &&
                        m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault() != null
                            ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault().Value
                            : null;
            }
            set
            {
                if (
                        m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault()
                        != null)
                {
                    m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "languagecode").FirstOrDefault().Value = value;
                }
            }
        }
        /// <summary>
        /// Reads an attribute named id in any casing and returns null when it is absent or not a
        /// valid GUID.
        /// </summary>
        public virtual Guid? GUID
        {
            get
            {
                var idString = m_Node != null && m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "id").FirstOrDefault() != null
                                        ? m_Node.Attributes.OfType<XmlAttribute>().Where(x => x.Name != null && x.Name.ToLowerInvariant() == "id").FirstOrDefault().Value
                                        : "";

                Guid valParam;
                return !Guid.TryParse(idString, out valParam)
                           ? (Guid?)null
                           : valParam;
            }
        }



    }
}
