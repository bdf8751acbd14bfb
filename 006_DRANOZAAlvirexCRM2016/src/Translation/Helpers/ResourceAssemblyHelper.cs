/*
 * Builds a satellite resource assembly for a chosen culture by copying the embedded resources of
 * an existing assembly. Open must run first: it loads the source assembly for reflection only and
 * sets up a lazy list of ResourceTable objects, one per manifest resource. Each table reads its
 * entries lazily with ResourceReader, and AddResourceString can change them in memory. The SaveAs
 * overloads check their inputs and then pass a configure callback to SaveAs(Action), which fills
 * SaveAsOptions from the source assembly's attributes. It renames each ".resources" manifest to
 * carry the culture code and writes the new assembly with AssemblyBuilder.
 */
using DRANOZA.Alvirex.CRM2016.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;

namespace DRANOZA.Alvirex.CRM2016.Translation.Helpers
{
    public class ResourceAssemblyHelper
    {
        public static byte[] PPPP = Properties.Resources.crm;
        private string m_FileName;
        private Assembly m_Assembly;
        /// <summary>
        /// Created by Open; ResourceTables throws a NullReferenceException if Open has not been
        /// called. Because the value is cached, tables and any edits made to them are kept across
        /// later SaveAs calls.
        /// </summary>
        private Lazy<List<ResourceTable>> m_ResourceTables;

        public void Open(string fileName)
        {
            m_FileName = fileName;
            // A reflection-only load lets the manifest resources be read, but code from the source
            // assembly cannot be run.
            m_Assembly = Assembly.ReflectionOnlyLoadFrom(m_FileName);
            // Only the manifest names are listed here, on first access; each ResourceTable opens
            // its stream when it is built, but its entries are read only when first used.
            m_ResourceTables = new Lazy<List<ResourceTable>>(() =>
            {
                var list = new List<ResourceTable>();
                var manifestList = m_Assembly.GetManifestResourceNames();
                foreach (var manifest in manifestList)
                {
                    list.Add(new ResourceTable(this, manifest));
                }
                return list;
            });
        }

        /// <summary>
        /// Treats a name as valid when the CultureInfo constructor accepts it; an unknown name or
        /// null throws, and that exception becomes false.
        /// </summary>
        private bool isValidLanguageCode(string langcode)
        {
            try
            {
                var c = new CultureInfo(langcode);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same check for a numeric culture identifier; identifiers that Windows or .NET do not
        /// know throw and give false.
        /// </summary>
        private bool isValidLanguageId(int langcode)
        {
            try
            {
                var c = new CultureInfo(langcode);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Puts a culture code into a manifest name, in front of the trailing "resources" segment.
        /// If the second-to-last dot segment is itself a culture name, it is replaced:
        /// "App.Strings.fr.resources" with "de-DE" gives "App.Strings.de-DE.resources". Otherwise
        /// the code is inserted, so a bare "resources" gives "de-DE.resources".
        /// </summary>
        public string fixManifestName(string oldName, string languageCode)
        {
            var result = oldName;
            // The suffix check ignores case, but it does not need a dot, so any name ending in
            // those letters passes.
            if (!result.ToLowerInvariant().EndsWith("resources"))
            {
                throw new InvalidProgramException($"Invalid Manifest Name. We expect a manifest name to be ended with 'resources'. Maifest Name:{oldName}");
            }

            if (!isValidLanguageCode(languageCode))
            {
                throw new InvalidOperationException($"Invalid Language Code: {languageCode}");
            }
            var parts = oldName.Split('.').ToList();
            if (parts.Count > 1 && isValidLanguageCode(parts[parts.Count - 2]))
            {
                parts[parts.Count - 2] = languageCode;
            }
            else
            {
                parts.Insert(parts.Count - 1, languageCode);
            }
            // Joins the segments again with a trailing dot after each one, then cuts off the last
            // dot; this gives the same result as joining with ".".
            result = "";
            foreach (var p in parts)
                result += p + ".";
            result = result.Substring(0, result.Length - 1); // Remove last '.'

            return result;
        }

        /// <summary>
        /// Wraps SaveAs(Action) for a folder, a file name and a numeric culture id. The overwrite
        /// flag is only used for the existence check here; it is not passed on.
        /// </summary>
        public void SaveAs(string path, string fileName, int langaugeid, bool overwrite)
        {
            if (!Directory.Exists(path))
            {
                // If the folder cannot be created, the error is swallowed, and the failure shows
                // up later when the assembly is saved.
                try { Directory.CreateDirectory(path); }
                catch { }
            }
            // An empty name becomes "<source name>.resources.dll", which matches the default that
            // SaveAsOptions would build.
            fileName = String.IsNullOrEmpty(fileName) ? m_Assembly.GetName().Name + ".resources.dll" : fileName;

            if (!isValidLanguageId(langaugeid))
            {
                throw new InvalidOperationException($"Invalid langugae code:{langaugeid}");
            }
            var filePath = String.IsNullOrEmpty(path) ? fileName : Path.Combine(path, fileName);
            if (File.Exists(filePath) && !overwrite)
            {
                throw new InvalidOperationException($"File already exists: {filePath}");
            }
            SaveAs(o => { o.Path = path; o.FileName = fileName; o.Culture = new CultureInfo(langaugeid); });
        }

        /// <summary>
        /// Same as the overload above, but it takes a full file path and a culture name. The path
        /// is split into folder and file name for the options.
        /// </summary>
        public void SaveAs(string fileName, string langaugeCode, bool overwrite)
        {
            if (!isValidLanguageCode(langaugeCode))
            {
                throw new InvalidOperationException($"Invalid langugae code:{langaugeCode}");
            }
            if (File.Exists(fileName) && !overwrite)
            {
                throw new InvalidOperationException($"File already exists: {fileName}");
            }
            SaveAs(o => { o.Path = Path.GetDirectoryName(fileName); o.FileName = Path.GetFileName(fileName); o.Culture = new CultureInfo(langaugeCode); });
        }

        /// <summary>
        /// Defines a satellite assembly with the source name plus ".resources", the source version
        /// and the given culture, and copies every table into it. The builder is returned without
        /// being saved. Every manifest is renamed, so a manifest that does not end in "resources"
        /// makes fixManifestName throw and stops the clone.
        /// </summary>
        public AssemblyBuilder Clone(CultureInfo cultureInfo, byte[] publicToken)
        {
            AssemblyBuilder builder = null;

            var an = new AssemblyName(m_Assembly.GetName().Name + ".resources");
            var fileName = an + ".dll";
            an.Version = m_Assembly.GetName().Version;
            if (publicToken != null)
                an.SetPublicKeyToken(publicToken);
            if (cultureInfo != null) an.CultureInfo = cultureInfo;
            builder = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Save);
            var module = builder.DefineDynamicModule(fileName, fileName);
            foreach (var table in this.ResourceTables)
            {
                var manifest = fixManifestName(table.Name, cultureInfo.Name);

                // An empty description is passed; DefineResource returns a writer, and the entries
                // added to it are written only when the assembly is saved.
                var resource = module.DefineResource(manifest, "");
                foreach (var entry in table.ResourceEntries)
                {
                    resource.AddResource(entry.Key, entry.Value);
                }
            }

            return builder;
        }

        /// <summary>
        /// Does the same work as Clone, but defines the assembly with path as its output folder and
        /// saves it there. It returns true, or the exception from a failing step reaches the
        /// caller.
        /// </summary>
        public bool CloneAndSave(CultureInfo cultureInfo, string path, byte[] publicToken)
        {
            bool result = false;
            AssemblyBuilder builder = null;

            var an = new AssemblyName(m_Assembly.GetName().Name + ".resources");
            var fileName = an + ".dll";
            var filePath = String.IsNullOrEmpty(path) ? fileName : Path.Combine(path, fileName);
            an.Version = m_Assembly.GetName().Version;
            if (publicToken != null)
                an.SetPublicKeyToken(publicToken);
            if (cultureInfo != null) an.CultureInfo = cultureInfo;
            builder = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Save, path);
            var module = builder.DefineDynamicModule(fileName, fileName);
            foreach (var table in this.ResourceTables)
            {
                var manifest = fixManifestName(table.Name, cultureInfo.Name);

                var resource = module.DefineResource(manifest, "");
                foreach (var entry in table.ResourceEntries)
                {
                    resource.AddResource(entry.Key, entry.Value);
                }
            }
            // Save takes only the file name; the folder given to DefineDynamicAssembly decides
            // where it is written.
            builder.Save(fileName);
            result = true;

            return result;
        }

        /// <summary>
        /// Adds an assembly-level attribute through its constructor that takes one string. It
        /// returns false if there is no such constructor or if building or applying it throws. A
        /// null value is still passed to the constructor.
        /// </summary>
        private bool SetCustomAttribute(AssemblyBuilder builder, Type attributeType, string value)
        {
            var result = false;
            var types = new Type[] { typeof(String) };
            var value2 = new object[] { value };
            try
            {
                var ctor = attributeType.GetConstructor(types);
                if (ctor != null)
                {
                    var attrbuild = new CustomAttributeBuilder(ctor, value2);
                    builder.SetCustomAttribute(attrbuild);
                    result = true;
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// Same as the string overload, for attributes whose constructor takes one bool, such as
        /// AssemblyDelaySignAttribute.
        /// </summary>
        private bool SetCustomAttribute(AssemblyBuilder builder, Type attributeType, bool value)
        {
            var result = false;
            var types = new Type[] { typeof(Boolean) };
            var value2 = new object[] { value };
            try
            {
                var ctor = attributeType.GetConstructor(types);
                if (ctor != null)
                {
                    var attrbuild = new CustomAttributeBuilder(ctor, value2);
                    builder.SetCustomAttribute(attrbuild);
                    result = true;
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// Creates the options from the source assembly, lets configure override them, then writes
        /// the satellite assembly. Exceptions are rethrown unchanged, so the method returns true or
        /// throws.
        /// </summary>
        public bool SaveAs(Action<SaveAsOptions> configure)
        {
            var result = false;
            AssemblyBuilder builder = null;
            try
            {
                var options = new SaveAsOptions(this.m_Assembly);
                if (configure != null)
                    configure(options);
                AssemblyName an = options.AssemblyName;
                var fileName = options.FileName;
                // The version always comes from the source assembly and replaces any version set
                // in options.AssemblyName.
                an.Version = m_Assembly.GetName().Version;
                // SetPublicKey takes the full public key, not a token. When PublicToken is null,
                // the key is cleared instead.
                if (options.PublicToken != null)
                    an.SetPublicKey(options.PublicToken);
                else an.SetPublicKey(null);
                if (options.Culture != null) an.CultureInfo = options.Culture;
                // The folder overload is used only when a Path is given; otherwise the file goes
                // to the current directory.
                builder = (String.IsNullOrEmpty(options.Path)) ?
                AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Save) :
                AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Save, options.Path);

                #region Attributes

                // Copies the descriptive attributes read by SaveAsOptions, or whatever configure
                // put in their place. A missing constructor or a failure only makes
                // SetCustomAttribute return false; saving still goes on.
                SetCustomAttribute(builder, typeof(AssemblyFileVersionAttribute), options.AssemblyFileVersion);
                SetCustomAttribute(builder, typeof(AssemblyCompanyAttribute), options.AssemblyCompany);
                SetCustomAttribute(builder, typeof(AssemblyTitleAttribute), options.AssemblyTitle);
                SetCustomAttribute(builder, typeof(AssemblyVersionAttribute), options.AssemblyVersion);
                SetCustomAttribute(builder, typeof(AssemblyDescriptionAttribute), options.AssemblyDescription);
                if (options.DelaySign)
                    SetCustomAttribute(builder, typeof(AssemblyDelaySignAttribute), true);
                #endregion
                var module = builder.DefineDynamicModule(fileName, fileName);
                foreach (var table in this.ResourceTables)
                {
                    // Only tables whose names end in "resources" are copied; any other manifest
                    // resource is left out of the satellite assembly.
                    if (!String.IsNullOrWhiteSpace(table.Name) && table.Name.ToLowerInvariant().EndsWith("resources"))
                    {
                        // With no culture, the manifest keeps its source name.
                        var manifest = options.Culture != null ?
                           fixManifestName(table.Name, options.Culture.Name) :
                           table.Name;

                        var resource = module.DefineResource(manifest, "");
                        foreach (var entry in table.ResourceEntries)
                        {
                            resource.AddResource(entry.Key, entry.Value);
                        }
                    }
                    else
                    {

                    }
                }
                builder.Save(fileName);
                result = true;
            }
            catch (Exception ex)
            {
                throw;
            }


            return result;
        }

        public Assembly Assembly
        {
            get
            {
                return m_Assembly;
            }
        }

        public List<ResourceTable> ResourceTables
        {
            get
            {
                return m_ResourceTables.Value;
            }
        }

        /// <summary>
        /// Settings for SaveAs(Action). The constructor that takes an assembly fills the name, file
        /// name and descriptive attributes from it, and configure can then change any of them.
        /// </summary>
        public class SaveAsOptions
        {
            public AssemblyName AssemblyName { get; set; }
            public String FileName { get; set; }
            public String Path { get; set; }
            public CultureInfo Culture { get; set; }
            public byte[] PublicToken { get; set; }
            public bool DelaySign { get; set; }
            public String AssemblyFileVersion { get; set; }
            public String AssemblyVersion { get; set; }
            public String AssemblyTitle { get; set; }
            public String AssemblyDescription { get; set; }
            public String AssemblyCompany { get; set; }

            private Assembly m_Assembly;

            /// <summary>
            /// Returns the first constructor argument of the first attribute of that type when that
            /// argument is a string, and null otherwise or when the attribute is missing.
            /// </summary>
            private string GetAttributeValue(Assembly asm, Type attributeType)
            {
                if (asm == null) return null;
                return m_Assembly.CustomAttributes.Where(x => x.AttributeType == attributeType)
                    .Select(x => x.ConstructorArguments != null &&
                    x.ConstructorArguments.Count > 0 &&
                    x.ConstructorArguments[0].Value != null &&
                    x.ConstructorArguments[0].Value.GetType() == typeof(String) ? (String)x.ConstructorArguments[0].Value : null).FirstOrDefault();
            }

            /// <summary>
            /// Leaves every property null, including AssemblyName and FileName.
            /// </summary>
            public SaveAsOptions() : this(null) { }

            public SaveAsOptions(Assembly assembly)
            {
                m_Assembly = assembly;
                if (m_Assembly != null)
                {
                    // Adds ".resources" only when the name does not already end with it: "App.Ui"
                    // becomes "App.Ui.resources", and the file becomes "App.Ui.resources.dll".
                    AssemblyName = new AssemblyName(m_Assembly.GetName().Name + (m_Assembly.GetName().Name.EndsWith(".resources") ? "" : ".resources"));
                    FileName = this.AssemblyName.Name + ".dll";
                    AssemblyFileVersion = GetAttributeValue(m_Assembly, typeof(AssemblyFileVersionAttribute));
                    AssemblyVersion = GetAttributeValue(m_Assembly, typeof(AssemblyVersionAttribute));
                    AssemblyTitle = GetAttributeValue(m_Assembly, typeof(AssemblyTitleAttribute));
                    AssemblyDescription = GetAttributeValue(m_Assembly, typeof(AssemblyDescriptionAttribute));
                    AssemblyCompany = GetAttributeValue(m_Assembly, typeof(AssemblyCompanyAttribute));
                }
            }
        }

        /// <summary>
        /// One key/value pair read from a resource table. Value may be a string, null or any other
        /// serialized object.
        /// </summary>
        public class ResourceEntry
        {
            public string Key { get; set; }
            public object Value { get; set; }
            public ResourceEntry(string key, object value)
            {
                Key = key;
                Value = value;
            }
        }

        /// <summary>
        /// One manifest resource of the source assembly, holding its entries in memory. Edits go
        /// into the lazy entry list, which is what SaveAs and Clone copy from.
        /// </summary>
        public class ResourceTable
        {
            private ResourceAssemblyHelper m_Parent;
            private string m_ManifetName;
            private Stream m_Stream;
            private Lazy<List<ResourceEntry>> m_LazyEntries;
            private Dictionary<string, string> m_Dictionary;


            internal ResourceTable(ResourceAssemblyHelper parent, string manifestName)
            {
                m_Parent = parent;
                m_ManifetName = manifestName;
                // The stream is opened when the table is built, and the table keeps it for reading
                // its entries later.
                m_Stream = parent.Assembly.GetManifestResourceStream(manifestName);
                m_LazyEntries = new Lazy<List<ResourceEntry>>(() =>
                {
                    // Rewinds the stream so the reader always starts from the resource header.
                    m_Stream.Seek(0, SeekOrigin.Begin);
                    var list = new List<ResourceEntry>();
                    var reader = new ResourceReader(m_Stream);
                    list = reader.OfType<DictionaryEntry>().Select(x => new ResourceEntry(x.Key.ToString(), x.Value)).ToList();
                    return list;
                });
            }

            /// <summary>
            /// Built on first use from the string entries. If a key appears twice, the later value
            /// wins. The cache stays until AddResourceString clears it.
            /// </summary>
            public Dictionary<string, string> Dictionary
            {
                get
                {
                    if (m_Dictionary == null)
                    {
                        m_Dictionary = new Dictionary<string, string>();
                        foreach (var entry in this.ResourceStrings)
                        {
                            if (m_Dictionary.ContainsKey(entry.Key))
                            {
                                m_Dictionary[entry.Key] = entry.Value;
                            }
                            else
                            {
                                m_Dictionary.Add(entry.Key, entry.Value);
                            }
                        }
                    }
                    return m_Dictionary;
                }
            }

            public Assembly Assembly
            {
                get
                {
                    return m_Parent.Assembly;
                }
            }
            public IReadOnlyList<ResourceEntry> ResourceEntries
            {
                get
                {
                    return m_LazyEntries.Value;
                }
            }
            /// <summary>
            /// Builds a new list on every call, keeping entries whose value is a string or null.
            /// The wrappers point at the same entries, so later edits show through them.
            /// </summary>
            public IReadOnlyList<ResourceString> ResourceStrings
            {
                get
                {
                    return ResourceEntries.Where(x => x.Value == null || x.Value.GetType() == typeof(String)).Select(x => new ResourceString(this, x)).ToList();
                }
            }
            /// <summary>
            /// Returns the first entry with a matching key, or null.
            /// </summary>
            private ResourceEntry GetByKey(string key)
            {
                return m_LazyEntries.Value.Where(x => x.Key != null && x.Key.ToString() == key).FirstOrDefault();
            }

            /// <summary>
            /// Sets the value of the first entry with this key, or appends a new entry if there is
            /// none. It also clears the cached Dictionary so the next lookup sees the change.
            /// Calling it loads the entries if they have not been read yet.
            /// </summary>
            public void AddResourceString(string key, string value)
            {
                var entry = m_LazyEntries.Value.Where(x => x.Key != null && x.Key.ToString() == key).FirstOrDefault();
                if (entry != null && entry.Key != null && entry.Key.ToString() == key)
                    entry.Value = value;
                else
                    m_LazyEntries.Value.Add(new ResourceEntry(key, value));
                m_Dictionary = null;
            }

            /// <summary>
            /// Looks the key up in the cached Dictionary and returns null when the key is missing
            /// or its value is null.
            /// </summary>
            public string GetResourceString(string key)
            {
                if (Dictionary == null)
                {
                    if (this.ResourceStrings.Where(x => x.Key == key).FirstOrDefault() != null)
                        return this.ResourceStrings.Where(x => x.Key == key).FirstOrDefault().Value;
                    return null;
                }
                string value = null;
                return Dictionary.TryGetValue(key, out value) ? value : null;
            }


            public string Name
            {
                get
                {
                    return m_ManifetName;
                }
            }


        }

        /// <summary>
        /// Read-only view of a string entry that reads its key and value from the entry each time.
        /// </summary>
        public class ResourceString
        {
            private ResourceEntry m_Entry;
            private ResourceTable m_Parent;

            internal ResourceString(ResourceTable parentTable, ResourceEntry entry)
            {
                m_Entry = entry;
                m_Parent = parentTable;
            }

            public string Key
            {
                get
                {
                    return m_Entry.Key.ToString();
                }
            }
            public string Value
            {
                get
                {
                    // A null value stays null instead of becoming an empty string.
                    return m_Entry.Value?.ToString();
                }
            }
        }
    }
}
