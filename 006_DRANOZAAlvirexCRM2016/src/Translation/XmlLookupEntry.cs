/*
 * Wraps one localizable node from a language-pack file so entity, attribute, option set, option
 * and import/export entries can be handled alike. Each constructor fills in one parent file and
 * the nodes of that file kind, leaving the rest null. EntryType, LookupType, the display-name and
 * description flags, GUID and Id are all computed on each read from which nodes are non-null.
 * LookupType also reads the localization item's element name. The setters are private, so the
 * constructor used fixes an entry's kind for its lifetime.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class XmlLookupEntry
    {
        /// <summary>
        /// Exactly one of these three parent files is set, depending on which constructor built the
        /// entry.
        /// </summary>
        public XMLLangPacks.LangPackXmlFile XmlFile { get; private set; }
        public XMLLangPacks.XmlOptionSetFile OptionSetFile { get; private set; }
        public XMLLangPacks.ImportExportFile ImportFile { get; private set; }

        //XML
        public XMLLangPacks.LangPackXmlFile.XmlEntityNode Entity { get; private set; }
        public XMLLangPacks.LangPackXmlFile.XmlAttributeNode Attribute { get; private set; }
        /// <summary>
        /// Option set and option nodes come only from the option set file constructor; entity and
        /// attribute nodes come only from the entity file constructor.
        /// </summary>
        public XMLLangPacks.XmlOptionSetFile.XmlOptionSetNode OptionSet { get; private set; }
        public XMLLangPacks.XmlOptionSetFile.XmlOptionNode Option { get; private set; }
        /// <summary>
        /// The localized text node stays null for import/export entries, which sends LookupType to
        /// its import branch.
        /// </summary>
        public XMLLangPacks.XmlLocaliztionItemNode Item { get; private set; }

        /// <summary>
        /// Each of the two import constructors sets one of these nodes.
        /// </summary>
        public XMLLangPacks.ImportExportFile.ImportExportLableNode ImportLabel { get; private set; }
        public XMLLangPacks.ImportExportFile.ImportExportFormNode ImportForm { get; private set; }

        public LookupTypes LookupType
        {
            get
            {
                // Unknown is the fallback when an item is present but EntryType has no matching
                // case below.
                LookupTypes type = LookupTypes.Unknown;
                if (Item != null)
                {
                    // Element names are matched case-sensitively, so "Description" and
                    // "displayname" must appear with exactly this casing. For example, an entry
                    // with an entity, an attribute and an item named "displayname" has EntryType
                    // Attribute and yields AttributDisplayName.
                    string name = Item.NodeElementName;
                    switch (EntryType)
                    {
                        case EntryTypes.Entity:
                            switch (name)
                            {
                                case "Description":
                                    return LookupTypes.EnityDescription;
                                case "displayname":
                                    return LookupTypes.EnityDisplayName;
                                case "LocalizedName":
                                    return LookupTypes.EntityLocalizedName;
                                case "LocalizedCollectionName":
                                    return LookupTypes.EntityLocalizedCollectionName;
                                default:
                                    return LookupTypes.Unknown;
                            }
                        case EntryTypes.Attribute:
                            switch (name)
                            {
                                case "Description":
                                    return LookupTypes.AttibuteDectiption;
                                case "displayname":
                                    return LookupTypes.AttributDisplayName;
                                default:
                                    return LookupTypes.Unknown;
                            }
                        case EntryTypes.OptionSet:
                            switch (name)
                            {
                                case "Description":
                                    return LookupTypes.OptionSetDescription;
                                case "displayname":
                                    return LookupTypes.OptionSetDisplayName;
                                default:
                                    return LookupTypes.Unknown;
                            }
                        case EntryTypes.Option:
                            switch (name)
                            {
                                case "label":
                                    return LookupTypes.OptionLabel;
                                default:
                                    return LookupTypes.Unknown;
                            }
                        default:
                            break;
                    }
                }
                else
                {
                    // Without an item, only import entries can be classified, and a label is
                    // checked before a form.
                    if (ImportLabel != null)
                        return LookupTypes.ImportLabel;
                    else if (ImportForm != null)
                        return LookupTypes.ImportForm;
                }

                return type;
            }
        }
        public EntryTypes EntryType
        {
            get
            {
                // The checks run from the most specific node outward. An entry holding both an
                // option set and an option is an Option, and one holding both an entity and an
                // attribute is an Attribute.
                return (Option != null) ? EntryTypes.Option :
                       (Attribute != null) ? EntryTypes.Attribute :
                       (OptionSet != null) ? EntryTypes.OptionSet :
                       (Entity != null) ? EntryTypes.Entity :
                       (ImportForm != null) ? EntryTypes.ImportForm :
                       (ImportLabel != null) ? EntryTypes.ImportLabel :
                       EntryTypes.Unknown;
            }
        }

        /// <summary>
        /// Passing a null attribute makes this an entity-level entry, because EntryType then falls
        /// through to Entity.
        /// </summary>
        public XmlLookupEntry(XMLLangPacks.LangPackXmlFile parentFile, XMLLangPacks.LangPackXmlFile.XmlEntityNode entity, XMLLangPacks.LangPackXmlFile.XmlAttributeNode attribute, XMLLangPacks.XmlLocaliztionItemNode item)
        {
            XmlFile = parentFile;
            Entity = entity;
            Attribute = attribute;
            Item = item;
        }
        /// <summary>
        /// Passing a null option makes this an option-set-level entry, because EntryType then falls
        /// through to OptionSet.
        /// </summary>
        public XmlLookupEntry(XMLLangPacks.XmlOptionSetFile parentFile, XMLLangPacks.XmlOptionSetFile.XmlOptionSetNode optionSet, XMLLangPacks.XmlOptionSetFile.XmlOptionNode option, XMLLangPacks.XmlLocaliztionItemNode item)
        {
            OptionSetFile = parentFile;
            OptionSet = optionSet;
            Option = option;
            Item = item;
        }

        /// <summary>
        /// Item stays null here, so LookupType reports ImportLabel and IsDescription is true.
        /// </summary>
        public XmlLookupEntry(XMLLangPacks.ImportExportFile parentFile, XMLLangPacks.ImportExportFile.ImportExportLableNode label)
        {
            ImportFile = parentFile;
            ImportLabel = label;
        }
        /// <summary>
        /// Item and ImportLabel both stay null here, so LookupType reports ImportForm and
        /// IsDescription is true.
        /// </summary>
        public XmlLookupEntry(XMLLangPacks.ImportExportFile parentFile, XMLLangPacks.ImportExportFile.ImportExportFormNode form)
        {
            ImportFile = parentFile;
            ImportForm = form;
        }

        public bool IsDisplayName
        {
            get
            {
                LookupTypes ty = LookupType;
                // Option labels count as display names. The entity localized name and collection
                // name types count as neither display names nor descriptions.
                return ty == LookupTypes.AttributDisplayName || ty == LookupTypes.EnityDisplayName || ty == LookupTypes.OptionLabel || ty == LookupTypes.OptionSetDisplayName;
            }
        }

        public bool IsDescription
        {
            get
            {
                LookupTypes ty = LookupType;
                // Import labels and forms are treated as descriptions, never as display names.
                return ty == LookupTypes.AttibuteDectiption || ty == LookupTypes.EnityDescription || ty == LookupTypes.OptionSetDescription || ty == LookupTypes.ImportForm || ty == LookupTypes.ImportLabel;
            }
        }

        public Guid? GUID
        {
            get
            {
                // Attribute is checked before Option here, unlike in EntryType. No constructor
                // sets both, so this still picks the same node that EntryType is based on.
                return (Attribute != null) ? Attribute.GUID :
                       (Option != null) ? Option.GUID :
                       (Entity != null) ? Entity.GUID :
                       (OptionSet != null) ? OptionSet.GUID :
                       (ImportLabel != null) ? ImportLabel.GUID :
                       (ImportForm != null) ? ImportForm.GUID :
                       (Guid?)null;
            }
        }

        public string Id
        {
            get
            {
                // This resolves the same node as GUID and returns null only when every node is
                // null, which requires a constructor to be given nulls.
                return (Attribute != null) ? Attribute.Id :
                       (Option != null) ? Option.Id :
                       (Entity != null) ? Entity.Id :
                       (OptionSet != null) ? OptionSet.Id :
                       (ImportLabel != null) ? ImportLabel.Id :
                       (ImportForm != null) ? ImportForm.Id :
                       (string)null;
            }
        }
    }
}
