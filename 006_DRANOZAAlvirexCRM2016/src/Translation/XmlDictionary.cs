/*
 * Indexes localized items read from several language-pack XML files (entity attributes, option
 * sets, import/export labels and forms) so they can be found by object GUID and overwritten with
 * translated text. Each public AddItem overload wraps the XML nodes in an XmlLookupEntry and
 * records it twice: once in an insertion-ordered list and once in a GUID-keyed dictionary of
 * lists. Replace later uses that dictionary to find every entry sharing an object id, filters them
 * by column kind, and writes the new value straight into the underlying XML nodes held by the
 * entries.
 */
using DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks;
using DRANOZA.Alvirex.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    /// <summary>
    /// This class is used to control(lookup/set values) over all localized items inside multiple XML files
    /// </summary>
    public class XmlDictionary
    {
        /// <summary>
        /// Every non-null entry, in the order it was added.
        /// </summary>
        List<XmlLookupEntry> _items;
        /// <summary>
        /// Entries grouped by GUID. Several XML nodes can share one object id, so each key maps to
        /// a list.
        /// </summary>
        Dictionary<Guid, List<XmlLookupEntry>> _dic;

        /// <summary>
        /// Creates the dictionary on first use even when the entry is null, but only stores
        /// non-null entries.
        /// </summary>
        void AddItem(XmlLookupEntry entry)
        {
            if (_dic == null) _dic = new Dictionary<Guid, List<XmlLookupEntry>>();
            if (entry != null)
            {
                // Entries without a GUID are grouped under Guid.Empty, so Replace with Guid.Empty
                // reaches all of them together.
                var id = entry.GUID ?? Guid.Empty;
                if (_dic.ContainsKey(id))
                {
                    _dic[id].Add(entry);
                }
                else
                {
                    var lst = new List<XmlLookupEntry>();
                    lst.Add(entry);
                    _dic.Add(id, lst);
                }
            }
        }

        /// <summary>
        /// Builds an entry only when the file, entity and item nodes are present. The attribute may
        /// be null, for example for entity-level names. When a required node is missing, the method
        /// returns null and records nothing.
        /// </summary>
        public XmlLookupEntry AddItem(XMLLangPacks.LangPackXmlFile parentFile, XMLLangPacks.LangPackXmlFile.XmlEntityNode entity, XMLLangPacks.LangPackXmlFile.XmlAttributeNode attribute, XMLLangPacks.XmlLocaliztionItemNode item)
        {
            if (_items == null) _items = new List<XmlLookupEntry>();
            var entry = !(parentFile != null && entity != null && item != null) ? null : new XmlLookupEntry(parentFile, entity, attribute, item);
            this.AddItem(entry);
            if (entry != null)
                _items.Add(entry);
            return entry;
        }
        public XmlLookupEntry AddItem(XMLLangPacks.XmlOptionSetFile parentFile, XMLLangPacks.XmlOptionSetFile.XmlOptionSetNode optionSet, XMLLangPacks.XmlOptionSetFile.XmlOptionNode option, XMLLangPacks.XmlLocaliztionItemNode item)
        {
            if (_items == null) _items = new List<XmlLookupEntry>();
            var entry = !(parentFile != null && optionSet != null && item != null) ? null : new XmlLookupEntry(parentFile, optionSet, option, item);
            this.AddItem(entry);
            if (entry != null)
                _items.Add(entry);
            return entry;
        }
        /// <summary>
        /// Import/export labels and forms need only the file and the node; a missing one makes the
        /// method return null with nothing recorded.
        /// </summary>
        public XmlLookupEntry AddItem(XMLLangPacks.ImportExportFile parentFile, XMLLangPacks.ImportExportFile.ImportExportLableNode lable)
        {
            if (_items == null) _items = new List<XmlLookupEntry>();
            var entry = !(parentFile != null && lable != null) ? null : new XmlLookupEntry(parentFile, lable);
            this.AddItem(entry);
            if (entry != null)
                _items.Add(entry);
            return entry;
        }
        public XmlLookupEntry AddItem(XMLLangPacks.ImportExportFile parentFile, XMLLangPacks.ImportExportFile.ImportExportFormNode frm)
        {
            if (_items == null) _items = new List<XmlLookupEntry>();
            var entry = !(parentFile != null && frm != null) ? null : new XmlLookupEntry(parentFile, frm);
            this.AddItem(entry);
            if (entry != null)
                _items.Add(entry);
            return entry;
        }

        /// <summary>
        /// Reads from the dictionary, not the insertion-ordered list, so the result is grouped by
        /// GUID. It is a new list each call, but the entries themselves are shared. When nothing
        /// has been added, the result is empty.
        /// </summary>
        public List<XmlLookupEntry> GetAllEntries()
        {
            var lst = new List<XmlLookupEntry>();
            if (_dic == null) _dic = new Dictionary<Guid, List<XmlLookupEntry>>();
            foreach (var item in _dic.Values)
            {
                lst.AddRange(item.ToArray());
            }
            return lst;
        }

        /// <summary>
        /// This method updates all XmlLookupEntries with given Guid, EntityName and ColumnName
        /// </summary>
        /// <param name="id">Guid (objectid)</param>
        /// <param name="entityName">Is the CRM entity name</param>
        /// <param name="columnName">Is the CRM column name</param>
        /// <param name="value">The new value to update with</param>
        /// <returns>The number of entries that were updated</returns>
        public int Replace(Guid id, string entityName, string columnName, string value)
        {
            int success = 0;
            List<XmlLookupEntry> items = null;
            // A blank or whitespace value is rejected before any lookup, even when no entry would
            // have matched.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new InvalidOperationException($"Invalid/NULL Value. Id: '{id}', Entity: '{entityName}', ColumnName: '{columnName}', Value:'{value}' ");
            }
            // An unknown id, or an empty column or entity name, leaves the method returning 0.
            // Beyond being non-empty, the entity name does not take part in the matching.
            if (_dic != null && _dic.TryGetValue(id, out items) && !string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(entityName))
            {
                List<XmlLookupEntry> matched = new List<XmlLookupEntry>();
                // Column matching ignores case. For example, "DisplayName" becomes "displayname"
                // and selects the entries flagged IsDisplayName, while an unlisted column such as
                // "title" matches nothing and returns 0.
                switch (columnName.ToLowerInvariant())
                {
                    case "friendlyname":
                    case "displayname":
                        matched = items.Where(x => x.IsDisplayName).ToList();
                        break;
                    case "description":
                        matched = items.Where(x => x.IsDescription).ToList();
                        break;
                    case "localizedname":
                        matched = items.Where(x => x.LookupType == LookupTypes.EntityLocalizedName).ToList();
                        break;
                    case "localizedcollectionname":
                        matched = items.Where(x => x.LookupType == LookupTypes.EntityLocalizedCollectionName).ToList();
                        break;
                    case "name":
                        matched = items.Where(x => x.LookupType == LookupTypes.ImportForm).ToList();
                        break;
                    default:
                        break;
                }
                // The returned count is the number of matched entries. An entry is counted even if
                // it holds no Item, ImportForm or ImportLabel that receives the value.
                success = matched.Count;
                if (matched.Count > 0)
                {
                    foreach (var old in matched)
                    {
                        if (old.Item != null) old.Item.Value = value;
                        if (old.ImportForm != null)
                        {
                            // An import form can be reached either through "name" or through
                            // "description". The column decides which of its two properties is
                            // overwritten.
                            if (columnName.ToLowerInvariant() == "name") old.ImportForm.Name = value;
                            if (columnName.ToLowerInvariant() == "description") old.ImportForm.Description = value;
                        }
                        if (old.ImportLabel != null)
                        {
                            old.ImportLabel.Value = value;
                        }
                    }
                }
            }
            return success;
        }
    }
}
