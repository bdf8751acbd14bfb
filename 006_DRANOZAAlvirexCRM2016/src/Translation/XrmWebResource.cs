/*
 * Wraps a Dynamics CRM web resource Entity and reads and writes its attributes through typed
 * properties. Content is kept base64-encoded in the "content" attribute: UFT8Content and
 * GetContent decode it, and the setter encodes it. GetResxDictionary parses that content as resx
 * XML into name/value pairs. SetResxDictionary regenerates it with ResXResourceWriter and stores
 * it back through UFT8Content. Name drives the derived path properties (FileName, BaseName,
 * FileExtension), which GetNameByLanguage combines into a name for another language. Copy and Fix
 * prepare the wrapped entity under a new id.
 */
using Microsoft.Xrm.Sdk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class XrmWebResource
    {
        public XrmWebResource(Entity entity)
        {
            CrmEntity = entity;
        }
        public override string ToString()
        {
            return this.Name;
        }
        public Guid? SolutionId
        {
            get
            {
                // The attribute can hold either an EntityReference or a plain Guid. The cast
                // covers the Guid case and also a null value.
                var value = this.CrmEntity.GetAttributeValue<object>("solutionid");
                var reference = value as EntityReference;
                return reference != null ? reference.Id : (Guid?)value;
            }
            set
            {
                this.CrmEntity.Attributes["solutionid"] = new EntityReference("solution", value.Value);
            }
        }
        public string FileName
        {
            get
            {
                // A null or blank Name gives an empty string instead of calling Path.
                return string.IsNullOrWhiteSpace(this.Name) ? string.Empty : System.IO.Path.GetFileName(this.Name);
            }
        }
        public string DisplayName
        {
            get
            {
                return (string)this.CrmEntity["displayname"];
            }
            set
            {
                this.CrmEntity["displayname"] = value;
            }
        }
        public string Name
        {
            get
            {
                return (string)this.CrmEntity["name"];
            }
            set
            {
                this.CrmEntity["name"] = value;
            }
        }
        public bool IsResX
        {
            get
            {
                // Compares the option value with 12; a null ResourceType gives false.
                return this.ResourceType == 12;
            }
        }
        public int? ResourceType
        {
            get
            {
                return this.CrmEntity["webresourcetype"] != null ? ((OptionSetValue)this.CrmEntity["webresourcetype"]).Value : (int?)null;
            }
        }
        public string NeutralName
        {
            get
            {
                var fileName = System.IO.Path.GetFileNameWithoutExtension(this.Name);
                var enFile = System.IO.Path.GetExtension(System.IO.Path.GetFileNameWithoutExtension(this.Name));
                var languageCode = System.IO.Path.GetFileNameWithoutExtension(fileName);

                return string.Empty;
                
            }
        }
        public string BaseName
        {
            get
            {
                // Drops two extensions and keeps the folder with forward slashes. For example,
                // "new_/res/strings.1033.resx" becomes "new_/res/strings", and
                // "new_/res/strings.resx" also becomes "new_/res/strings".
                var path = System.IO.Path.GetDirectoryName(this.Name).Replace("\\", "/") + "/" + System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileNameWithoutExtension(Name));
                // A Name with no folder gives an empty directory, so the path starts with "/"; for
                // example, "a.1033.resx" gives "/a", which this trims to "a".
                if (path.StartsWith("/"))
                {
                    path = path.Remove(0, 1);
                }
                return path;
            }
        }
        public string FileExtension
        {
            get
            {
                return System.IO.Path.GetExtension(Name);
            }
        }
        public string GetNameByLanguage(int LangCode)
        {
            // was local resources
            if (this.BaseName.EndsWith("/1065") || this.BaseName.EndsWith("/1033") || this.BaseName.EndsWith("/1025"))
            {
                // For "new_/res/1033.resx", BaseName is "new_/res/1033", and with LangCode 1065
                // this returns "new_/res/1065.resx". Replace removes every occurrence of those
                // three codes, not only the last segment.
                return string.Format("{0}{1}{2}", this.BaseName.Replace("1065", "").Replace("1033", "").Replace("1025", ""), LangCode, this.FileExtension);
            }
            else
                // Is Webresource
                return string.Format("{0}.{1}{2}", this.BaseName, LangCode, this.FileExtension);
        }
        public int LanguageCode
        {
            get
            {
                return (int)CrmEntity["languagecode"];
            }
            set
            {
                CrmEntity["languagecode"] = value;
            }
        }

        public string GetContent(Encoding encoding = null)
        {
            var content = (string)CrmEntity["content"];
            // The attribute must hold valid base64; a null or malformed value throws here.
            byte[] bytes = Convert.FromBase64String(content);
            if (encoding == null) encoding = System.Text.Encoding.UTF8;
            var data = encoding.GetString(bytes);
            return data;

        }
        public string UFT8Content
        {
            get
            {
                var content = (string)CrmEntity["content"];
                // Returns null when there is no content; otherwise decodes base64 and then reads
                // the bytes as UTF-8.
                return (string)CrmEntity["content"] == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String((string)CrmEntity["content"]));
            }
            set
            {
                // Mirror of the getter, so a value set here reads back unchanged.
                CrmEntity["content"] = value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            }
        }
        public Guid? ResourceId
        {
            get
            {
                return this.CrmEntity["webresourceid"] != null ? (Guid)this.CrmEntity["webresourceid"] : (Guid?)null;
            }
        }
        public XrmWebResource Copy()
        {
            var entity = new Entity();
            // Attribute values are assigned by reference, so reference-type values such as
            // EntityReference are shared with the source entity.
            foreach (var item in CrmEntity.Attributes.ToList())
            {
                entity[item.Key] = item.Value;
            }
            // The copy gets a fresh webresourceid but keeps an empty Entity.Id, and its solution
            // link is cleared; Fix sets both ids to one new Guid.
            entity.Id = Guid.Empty;
            entity.LogicalName = CrmEntity.LogicalName;
            entity["webresourceid"] = Guid.NewGuid();
            entity["solutionid"] = null;
            entity["webresourceidunique"] = null;
            return new XrmWebResource(entity);
        }
        public void Fix()
        {
            this.CrmEntity.Id = Guid.NewGuid();
            this.CrmEntity["webresourceid"] = this.CrmEntity.Id;
        }
        public bool HasJsonContent
        {
            get
            {
                // Tests only that the key exists; an attribute present with a null value still
                // counts.
                return this.CrmEntity.Attributes.ContainsKey("contentjson");
            }
        }
        public Dictionary<string, object> GetResxDictionary()
        {
            var dict = new Dictionary<string, object>();
            try
            {
                var content = this.GetContent();
                var document = ParseResx(content);
                if (document.Root != null)
                {
                    foreach (var data in document.Root.Elements("data"))
                    {
                        var type = (string)data.Attribute("type");
                        var mimeType = (string)data.Attribute("mimetype");
                        // Skips entries with a mimetype and entries whose declared type is not
                        // string, so only text resources reach the dictionary.
                        if (mimeType != null || (type != null && !IsStringType(type)))
                        {
                            continue;
                        }
                        var valueElement = data.Element("value");
                        try
                        {
                            // Add throws on a duplicate or null name, and the empty catch ignores
                            // it, so the first entry with a given name wins.
                            dict.Add((string)data.Attribute("name"), valueElement == null ? string.Empty : valueElement.Value);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as missing content or invalid XML, is logged, and the entries
                // collected so far are returned.
                logger.ErrorFormat("An error occured while trying to load this WebResource Resx. Name: {0}, Err: {1}", this.Name, ex.Message);
            }
            return dict;
        }
        private static XDocument ParseResx(string content)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // The leading byte-order-mark character is trimmed so the reader starts at the XML
            // declaration. DTDs are ignored and no resolver is set.
            using (var reader = XmlReader.Create(new System.IO.StringReader(content.TrimStart('\uFEFF')), settings))
            {
                return XDocument.Load(reader);
            }
        }
        private static bool IsStringType(string typeName)
        {
            // Keeps only the part of an assembly-qualified name before the first comma; for
            // example, "System.String, mscorlib" gives "System.String".
            return typeName.Split(',')[0].Trim() == typeof(string).FullName;
        }
        public void SetResxDictionary(Dictionary<string, object> values)
        {
            var path = System.IO.Path.GetTempFileName();
            try
            {
                var resxWriter = new ResXResourceWriter(path);
                foreach (var item in values)
                {
                    resxWriter.AddResource(item.Key, item.Value);
                }
                // Generate and Close must both run before reading, so the file holds the complete
                // resx.
                resxWriter.Generate();
                resxWriter.Close();
                this.UFT8Content = System.IO.File.ReadAllText(path);
                System.IO.File.Delete(path);
            }
            catch (Exception ex)
            {
                // On failure the existing content is left unchanged and the error is only logged.
                logger.ErrorFormat("An error occured while trying to write this WebResource Resx. Name: {0}, Err: {1}", this.Name, ex.Message);
            }
        }

        public string ContentJson
        {
            get
            {
                return this.CrmEntity.GetAttributeValue<string>("contentjson");
            }
            set
            {
                this.CrmEntity.Attributes["contentjson"] = value;
            }
        }
        /// <summary>
        /// Every property reads and writes this entity. It is set only by the constructor.
        /// </summary>
        public Entity CrmEntity { get; private set; }
        /// <summary>
        /// A single logger shared by all instances, used by the two resx methods.
        /// </summary>
        protected static DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(XrmWebResource));
    }
}
