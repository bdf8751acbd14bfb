/*
 * Loads a compiled assembly for reflection only, reads its embedded resource streams into editable
 * key/value tables, and writes them out as a new satellite resource assembly for a chosen culture.
 * Open sets the shared assembly field that the other members read, so it must be called before
 * anything else. GetResourceTables wraps each manifest resource that yields a reader in a
 * ResourceTable, whose entries are loaded lazily and can be changed in memory with
 * AddResourceString. Because the tables are cached, those edits last until the tables are
 * refreshed. The SaveAs overloads and the Clone methods then define a dynamic assembly named after
 * the source with a ".resources" suffix, rename each manifest to carry the culture through
 * fixManifestName, copy the entries through an IResourceWriter and, except for Clone, save the
 * result to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Reflection.Emit;
using System.Globalization;
using System.Collections;
using System.Linq.Expressions;

namespace DRANOZA.Alvirex.SharePoint.Localization.Helpers
{
    /// <summary>
    /// This class is used to clone an assembly containing ResX resources, 
    /// </summary>
    public class ResourceAssemblyHelper
    {
        /// <summary>
        /// Set only by the file-name overload of Open; no member here reads it.
        /// </summary>
        private string m_FileName;
        /// <summary>
        /// Source assembly that the tables, the default names and the copied attributes all come
        /// from. It stays null until Open runs.
        /// </summary>
        private Assembly m_Assembly;
        #region Read
        /// <summary>
        /// Opens the specified assembly file.
        /// </summary>
        /// <param name="fileName">The assembly file name.</param>

        public void Open(string fileName)
        {
            m_FileName = fileName;
            // A reflection-only load cannot run code, but it still exposes manifest resource
            // streams and CustomAttributes data, which is all this class reads.
            m_Assembly = Assembly.ReflectionOnlyLoadFrom(m_FileName);
        }

        /// <summary>
        /// Opens the specified assembly full name.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>        
        public void Open(AssemblyName assemblyName)
        {
            // Loads by display name instead of by path, so m_FileName keeps whatever value an
            // earlier call left in it.
            m_Assembly = Assembly.ReflectionOnlyLoad(assemblyName.FullName);
        }


        /// <summary>
        /// Determines whether [is valid language code] [the specified langcode].
        /// </summary>
        /// <param name="langcode">The langcode.</param>
        /// <returns>
        ///   <c>true</c> if [is valid language code] [the specified langcode]; otherwise, <c>false</c>.
        /// </returns>
        bool isValidLanguageCode(string langcode)
        {
            // A name counts as valid exactly when the CultureInfo constructor accepts it; any
            // exception means false. The answer therefore depends on which cultures the platform
            // knows.
            try
            {
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(langcode);

                return true;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Determines whether [is valid language id] [the specified langcode].
        /// </summary>
        /// <param name="langcode">The langcode.</param>
        /// <returns>
        ///   <c>true</c> if [is valid language id] [the specified langcode]; otherwise, <c>false</c>.
        /// </returns>
        bool isValidLanguageId(int langcode)
        {
            try
            {
                // Same test for a numeric culture identifier (LCID): valid only if CultureInfo can
                // be built from it.
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(langcode);

                return true;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Puts languageCode into a dotted manifest name as the token just before the final one. It
        /// replaces an existing culture token there, or inserts one if there is none. Both the name
        /// suffix and the language code are checked first.
        /// </summary>
        public string fixManifestName(string oldName, string languageCode)
        {
            string result = oldName;
            // The check ignores case, so "X.Resources" passes. Any other ending throws before
            // anything is split.
            if (!result.ToLowerInvariant().EndsWith("resources"))
            {
                throw new InvalidProgramException(
                    string.Format(
                    "Invalid Manifest Name. We expect a manifest name to be ended with 'resources'. Maifest Name:{0}",
                    oldName));
            }
            if (!isValidLanguageCode(languageCode))
            {
                throw new InvalidOperationException(
                    string.Format("Invalid Language Code: {0}", languageCode));
            }


            List<string> tokens = oldName.Split('.').ToList();

            // If the token before the last already parses as a culture, it is overwritten. For
            // example, "App.Strings.de-DE.resources" with "fr-FR" becomes
            // "App.Strings.fr-FR.resources".
            if (tokens.Count > 1 && isValidLanguageCode(tokens[tokens.Count - 2])) // sometimes the manifest name contains language code
            { 
                tokens[tokens.Count - 2] = languageCode;
            }
            else
            {
                // Otherwise the code is inserted before the last token. If "Strings" is not
                // accepted as a culture, "App.Strings.resources" becomes
                // "App.Strings.fr-FR.resources". A single token such as "myresources" becomes
                // "fr-FR.myresources".
                tokens.Insert(tokens.Count-1, languageCode);
            }

            result = "";
            // Adds a dot after every token, so one trailing dot has to be removed afterwards.
            foreach (var token in tokens) result += token + ".";

            // Drops that trailing dot. The result is the tokens joined by single dots.
            result = result.Substring(0, result.Length - 1);

            return result;
        }
        #endregion
        #region Write
        /// <summary>
        /// Saves as.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="fileName">The relative path file name.</param>
        /// <param name="langaugeid">The langaugeid.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public void SaveAs(string path, string fileName, int langaugeid, bool overwrite)
        {
            // Tries to create a missing output directory. A failure is swallowed, and a bad path
            // then shows up only when the assembly is saved.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch
                {

                }

            }

            // With no file name given, the default is the source's simple name plus
            // ".resources.dll", e.g. "App.Web" gives "App.Web.resources.dll".
            fileName = string.IsNullOrEmpty(fileName) ? (m_Assembly.GetName().Name + ".resources.dll") : fileName;

            // The culture id is validated here, before the overwrite check and before any assembly
            // is built.
            if (!isValidLanguageId(langaugeid))
            {
                throw new InvalidOperationException(string.Format("Invalid langugae code:{0}", langaugeid));
            }
            // The path is combined only when it is non-empty. This matches the options overload,
            // which uses no directory when Path is empty.
            if (File.Exists(string.IsNullOrEmpty(path) ? fileName : Path.Combine(path, fileName)) && !overwrite)
            {
                throw new InvalidOperationException(string.Format("File already exists: {0}", fileName));
            }
            // Writing is handed to the options overload. Only Path, FileName and Culture change;
            // the other options keep the defaults taken from the source.
            SaveAs(o => { o.Path = path; o.FileName = fileName; o.Culture = new System.Globalization.CultureInfo(langaugeid); });

        }

        /// <summary>
        /// Saves to.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="langaugeCode">The langauge code.</param>
        /// <param name="overwrite">The overwrite.</param>
        public void SaveAs(string fileName, string langaugeCode, bool overwrite)
        {
            // Validated up front so a bad code fails before any file check. The options overload
            // validates again through fixManifestName.
            if (!isValidLanguageCode(langaugeCode))
            {
                throw new InvalidOperationException(string.Format("Invalid langugae code:{0}", langaugeCode));
            }
            // With overwrite false, an existing file stops the save here, before anything is
            // written.
            if (File.Exists(fileName) && !overwrite)
            {
                throw new InvalidOperationException(string.Format("File already exists: {0}", fileName));
            }
            // The options overload writes manifest and resources into the one named file.
            SaveAs(o => { o.Path = Path.GetDirectoryName(fileName); o.FileName = Path.GetFileName(fileName); o.Culture = new System.Globalization.CultureInfo(langaugeCode); });

        }

        /// <summary>
        /// Clones as specified satelite assembly for the specific culture.
        /// </summary>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="publicToken">The public token.</param>
        /// <returns></returns>
        public AssemblyBuilder Clone(System.Globalization.CultureInfo cultureInfo, byte[] publicToken)
        {
            // Builds a satellite assembly in memory but does not save it. The caller gets the
            // builder back and must call Save on it.
            AssemblyBuilder builder = null;
            AssemblyName name = new System.Reflection.AssemblyName(
                m_Assembly.GetName().Name + ".resources");

            // The module name is taken from the name's string form before version, token and
            // culture are assigned.
            string moduleName = name + ".dll";

            name.Version = m_Assembly.GetName().Version;
            // Unlike the options overload, these bytes are set as a public key token, not as a
            // full public key.
            if (publicToken != null)
                name.SetPublicKeyToken(publicToken);

            if (cultureInfo != null)
                name.CultureInfo = cultureInfo;

            // Save-only access: the builder can be written to disk but cannot run.
            builder = System.AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save);
            ModuleBuilder module = builder.DefineDynamicModule(moduleName, moduleName);

            // Unlike the options overload, every cached table is copied without a name filter. A
            // table whose name does not end in "resources" makes fixManifestName throw and aborts
            // the clone.
            foreach (ResourceTable resourceTable in ResourceTables)
            {
                string manifestName = fixManifestName(resourceTable.Name, cultureInfo.Name);


                // Each table becomes an embedded resource with an empty description. The writer
                // collects the entries, and they are written into the module when the assembly is
                // saved.
                IResourceWriter writer = module.DefineResource(manifestName, "");

                foreach (ResourceEntry resource in resourceTable.ResourceEntries)
                {
                    writer.AddResource(resource.Key, resource.Value);
                }

            }




            // The builder is returned with all resources defined but nothing on disk yet.
            return builder;
        }



        /// <summary>
        /// Clones as specifed satelite assembly for the specified cultureInfo.
        /// </summary>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="path">The path.</param>
        /// <param name="publicToken">The public token.</param>
        /// <returns></returns>
        public bool CloneAndSave(System.Globalization.CultureInfo cultureInfo, string path, byte[] publicToken)
        {
            // Same steps as Clone, except the assembly is given the output directory and is saved.
            // It returns true, or throws if any step fails.
            bool result = false;
            AssemblyBuilder builder = null;
            AssemblyName name = new System.Reflection.AssemblyName(
                m_Assembly.GetName().Name + ".resources");

            string moduleName = name + ".dll";
            string fullPath = string.IsNullOrEmpty(path) ? moduleName : Path.Combine(path, moduleName);

            name.Version = m_Assembly.GetName().Version;
            if (publicToken != null)
                name.SetPublicKeyToken(publicToken);

            if (cultureInfo != null)
                name.CultureInfo = cultureInfo;

            // The directory passed here decides where Save writes the file.
            builder = System.AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, path);
            ModuleBuilder module = builder.DefineDynamicModule(moduleName, moduleName);

            foreach (ResourceTable resourceTable in ResourceTables)
            {
                string manifestName = fixManifestName(resourceTable.Name, cultureInfo.Name);


                IResourceWriter writer = module.DefineResource(manifestName, "");

                foreach (ResourceEntry resource in resourceTable.ResourceEntries)
                {
                    writer.AddResource(resource.Key, resource.Value);
                }

            }





            // The file name passed to Save matches the module name, so the single manifest module
            // is the file written.
            builder.Save(moduleName);
            result = true;

            return result;
        }



        /// <summary>
        /// Applies an attribute whose constructor takes one string. It returns false when no such
        /// constructor exists or when building or applying the attribute throws, so callers go on
        /// without that attribute.
        /// </summary>
        private bool SetCustomAttribute(AssemblyBuilder builder, System.Type attributeType, string value)
        {
            bool result = false;
            Type[] paramTypes = new Type[] { typeof(string) };
            object[] paramVals = new object[] { value };
            try
            {

                System.Reflection.ConstructorInfo constructorInfo = attributeType.GetConstructor(paramTypes);
                if (constructorInfo != null)
                {
                    var customAttr = new CustomAttributeBuilder(constructorInfo, paramVals);
                    builder.SetCustomAttribute(customAttr);
                    result = true;
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Bool counterpart of the string overload; here it is used only to set the delay-sign
        /// attribute.
        /// </summary>
        private bool SetCustomAttribute(AssemblyBuilder builder, System.Type attributeType, bool value)
        {
            bool result = false;
            Type[] paramTypes = new Type[] { typeof(bool) };
            object[] paramVals = new object[] { value };
            try
            {

                System.Reflection.ConstructorInfo constructorInfo = attributeType.GetConstructor(paramTypes);
                if (constructorInfo != null)
                {
                    var customAttr = new CustomAttributeBuilder(constructorInfo, paramVals);
                    builder.SetCustomAttribute(customAttr);
                    result = true;
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// Saves the assembly with specified options to the disc.
        /// </summary>
        /// <param name="configure">The configure.</param>
        /// <returns></returns>
        public bool SaveAs(Action<SaveAsOptions> configure)
        {
            // Main writer that the other two SaveAs overloads call. The options start from the
            // source's defaults, the configure delegate changes them, and then the assembly is
            // built and saved.
            bool result = false;
            AssemblyBuilder builder = null;
            try
            {
                // Defaults come from the loaded source: the ".resources" name, the file name and
                // the descriptive attributes.
                var options = new SaveAsOptions(m_Assembly);
                // Configure runs after the defaults are set, so any value it assigns replaces
                // them.
                if (configure != null) configure(options);

                AssemblyName assemblyName = options.AssemblyName;
                string moduleName = options.FileName;

                
                // The version is always copied from the source, replacing any Version that
                // configure put on the AssemblyName.
                assemblyName.Version = m_Assembly.GetName().Version;
                // PublicToken is passed to SetPublicKey, so it must hold a full public key. When
                // it is null the key is cleared.
                if (options.PublicToken != null)
                    assemblyName.SetPublicKey(options.PublicToken);
                else
                    assemblyName.SetPublicKey(null);
                    

                if (options.Culture != null)
                    assemblyName.CultureInfo = options.Culture;

                // A non-empty Path selects the overload that takes a save directory. Otherwise the
                // file goes to the builder's default location.
                if (!string.IsNullOrEmpty(options.Path))
                {

                builder = System.AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName,
                    AssemblyBuilderAccess.Save, options.Path);
                }
                else
                {
                    builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName,
                        AssemblyBuilderAccess.Save);
                }


                // Copies the descriptive attributes read from the source. If a value cannot be
                // applied, that attribute is silently left out.
                SetCustomAttribute(builder, typeof(AssemblyFileVersionAttribute), options.AssemblyFileVersion);
                SetCustomAttribute(builder, typeof(AssemblyCompanyAttribute), options.AssemblyCompany);
                SetCustomAttribute(builder, typeof(AssemblyTitleAttribute), options.AssemblyTitle);
                SetCustomAttribute(builder, typeof(AssemblyVersionAttribute), options.AssemblyVersion);
                SetCustomAttribute(builder, typeof(AssemblyDescriptionAttribute), options.AssemblyDescription);

                // The delay-sign attribute is added only when it is requested.
                if (options.DelaySign)
                SetCustomAttribute(builder, typeof(AssemblyDelaySignAttribute), true);

                // The module file name equals options.FileName, which is also the name passed to
                // Save below.
                ModuleBuilder module = builder.DefineDynamicModule(moduleName, moduleName);

                foreach (ResourceTable resourceTable in ResourceTables)
                {


                    // Only tables whose names end in "resources" are copied, so tables named
                    // "*.resx" are skipped. With no culture set, names are kept unchanged.
                    if (!string.IsNullOrWhiteSpace(resourceTable.Name) 
                        && (resourceTable.Name.ToLowerInvariant().EndsWith("resources")))
                    {
                        string manifestName = options.Culture != null ? fixManifestName(resourceTable.Name, options.Culture.Name) : resourceTable.Name;


                        IResourceWriter writer = module.DefineResource(manifestName, "");

                        foreach (ResourceEntry resource in resourceTable.ResourceEntries)
                        {
                            writer.AddResource(resource.Key, resource.Value);
                        }
                    }

                }
                // Entries added through AddResourceString are included, because ResourceEntries
                // returns the cached, edited list.
                builder.Save(moduleName);
                result = true;
            }
            catch (Exception)
            {
                // The original exception is rethrown, so true is returned only after a successful
                // save.
                throw;
            }

            
            
            
            return result;
        }


        #region SaveAsOptions

        #region Resource
        #region ResourceEntry

        /// <summary>
        /// Mutable key/value pair. AddResourceString replaces Value in place when the key already
        /// exists.
        /// </summary>
        public class ResourceEntry
        {
            /// <summary>
            /// Gets or sets the key.
            /// </summary>
            /// <value>
            /// The key.
            /// </value>
            public string Key { get; set; }

            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            /// <value>
            /// The value.
            /// </value>
            public object Value { get; set; }

            public ResourceEntry(string key, object value)
            {
                Key = key;
                Value = value;
            }

        }
        #endregion

        #region ResourceTable

        /// <summary>
        /// One manifest resource of the source. Its entries are read lazily and cached, and a
        /// string dictionary view is built from them.
        /// </summary>
        public class ResourceTable
        {
            ResourceAssemblyHelper m_Parent;
            string m_ManifetName;
            System.IO.Stream m_Stream;
            List<ResourceEntry> m_Entries;
            System.Collections.Generic.Dictionary<string, string> m_Dictionary;
            /// <summary>
            /// The stream is opened once and kept for the table's lifetime. Every reader rewinds it
            /// first.
            /// </summary>
            internal ResourceTable(ResourceAssemblyHelper parent, string manifestName)
            {
                m_Parent = parent;
                m_ManifetName = manifestName;
                // For a missing resource the stream is null, and the Seek in GetResourceReader
                // then fails inside its catch.
                m_Stream = parent.Assembly.GetManifestResourceStream(manifestName);
            }

            /// <summary>
            /// Gets the resource reader.
            /// </summary>
            /// <returns></returns>
            public System.Resources.IResourceReader GetResourceReader()
            {
                // Returns null rather than throwing when the stream is missing or unreadable.
                // GetResourceTables uses this to skip such resources.
                System.Resources.IResourceReader result = null;
                try
                {
                    m_Stream.Seek(0, SeekOrigin.Begin);
                    // The reader is chosen by name suffix: ".resx" names get a ResX reader, and
                    // all others the binary resources reader.
                    if (this.Name.ToLowerInvariant().EndsWith("resx"))
                    {
                        result = new System.Resources.ResXResourceReader(m_Stream);
                    }
                    else
                    {
                        result = new System.Resources.ResourceReader(m_Stream);
                    }
                }
                catch
                {

                }
                return result;
            }

            /// <summary>
            /// Gets the resource entries.
            /// </summary>
            /// <returns></returns>

            public List<ResourceEntry> GetEntries(bool refresh = false)
            {
                // Entries are read once and cached. Refresh re-reads the stream and discards any
                // edits made in memory.
                if (m_Entries == null || refresh)
                {
                    // Rewound because an earlier reader may have left the stream positioned
                    // elsewhere.
                    m_Stream.Seek(0, SeekOrigin.Begin);
                    List<ResourceEntry> result = new List<ResourceEntry>();

                    List<System.Collections.DictionaryEntry> Entries;

                    if (this.Name.ToLowerInvariant().EndsWith("resx"))
                    {
                        System.Resources.ResXResourceReader reader = new ResXResourceReader(m_Stream);
                        Entries = reader.OfType<System.Collections.DictionaryEntry>().ToList();
                    }
                    else
                    {
                        System.Resources.ResourceReader reader = new System.Resources.ResourceReader(m_Stream);
                        Entries = reader.OfType<System.Collections.DictionaryEntry>().ToList();
                    }




                    // Keys are turned into strings, while values keep their original object types.
                    m_Entries = Entries.Select(x => new ResourceEntry(x.Key.ToString(), x.Value)).ToList();
                }
                return m_Entries;
            }

            /// <summary>
            /// Gets the resource dictionary.
            /// </summary>
            /// <value>
            /// The dictionary.
            /// </value>
            public System.Collections.Generic.Dictionary<string, string> Dictionary
            {
                get
                {


                    // Built on first use and reset to null by AddResourceString, so the next read
                    // rebuilds it from the current entries.
                    if (m_Dictionary == null)
                    {
                        m_Dictionary = new System.Collections.Generic.Dictionary<string, string>();


                        foreach (ResourceString resourceString in this.ResourceStrings)
                        {
                            // With duplicate keys, the later entry's value wins instead of
                            // throwing.
                            if (m_Dictionary.ContainsKey(resourceString.Key))
                            {
                                m_Dictionary[resourceString.Key] = resourceString.Value;
                            }
                            else
                            {

                                m_Dictionary.Add(resourceString.Key, resourceString.Value);
                            }

                        }
                    }
                    return m_Dictionary;

                }
            }

            /// <summary>
            /// Gets the assembly.
            /// </summary>
            /// <value>
            /// The assembly.
            /// </value>
            public Assembly Assembly
            {
                get { return m_Parent.Assembly; }
            }

            /// <summary>
            /// Gets the resource entries.
            /// </summary>
            /// <value>
            /// The resource entries.
            /// </value>
            public IReadOnlyList<ResourceEntry> ResourceEntries
            {
                get { return GetEntries(); }
            }



            /// <summary>
            /// Gets the resource strings.
            /// </summary>
            /// <value>
            /// The resource strings.
            /// </value>
            public IReadOnlyList<ResourceString> ResourceStrings
            {
                get
                {
                    // Keeps entries with null or exactly string values and wraps each one. A new
                    // list is built on every call.
                    return this.ResourceEntries.Where(x => x.Value == null || x.Value.GetType() == typeof(string))
                        .Select(x => new ResourceString(this, x)).ToList();
                }
            }
            /// <summary>
            /// Gets the by key.
            /// </summary>
            /// <param name="key">The key.</param>
            /// <returns></returns>
            ResourceEntry GetByKey(string key)
            {
                // Returns the first entry whose key matches exactly, or null.
                return GetEntries().Where(x => x.Key != null && x.Key.ToString() == key).FirstOrDefault();

            }

            public void AddResourceString(string key, string value)
            {
                // This is the cached list itself, so the change below shows up in ResourceEntries
                // and in anything saved later.
                List<ResourceEntry> resources = GetEntries();
                var oldResource = resources.Where(x => x.Key != null && x.Key.ToString() == key).FirstOrDefault();
                if (oldResource != null && oldResource.Key != null && oldResource.Key.ToString() == key )
                    oldResource.Value = value;
                else
                    resources.Add(new ResourceEntry(key, value));
                
                // Clears the dictionary cache so lookups see the new or changed value.
                m_Dictionary = null;
            }

            /// <summary>
            /// Gets the resource string.
            /// </summary>
            /// <param name="key">The key.</param>
            /// <returns></returns>
            public string GetResourceString(string key)
            {
                if (Dictionary == null)
                {
                    return this.ResourceStrings.Where(x => x.Key == key).FirstOrDefault() != null ? this.ResourceStrings.Where(x => x.Key == key).FirstOrDefault().Value : null;

                }
                else
                {
                    string result = null;
                    // Returns null both when the key is missing and when the stored value is null.
                    return Dictionary.TryGetValue(key, out result) ? result : null;
                }
            }

            public string Name
            {
                get { return m_ManifetName; }
            }
        }

        #endregion

        #region ResourceString


        /// <summary>
        /// Read-only string view over one entry. It keeps a reference to that entry, so later
        /// changes to the entry's value show through.
        /// </summary>
        public class ResourceString
        {
            ResourceEntry m_Entry = null;
            ResourceTable m_Parent = null;
            internal ResourceString(ResourceTable parentTable, ResourceEntry entry)
            {
                m_Entry = entry;
                m_Parent = parentTable;
            }

            public string Key
            {
                get { return m_Entry.Key.ToString(); }
            }

            public string Value
            {
                // Non-string values are converted with ToString, and null stays null.
                get { return m_Entry.Value == null ? null : m_Entry.Value.ToString(); }
            }
        }
        #endregion
        #endregion

        #region SaveAsOptions
        /// <summary>
        /// Settings for the options overload of SaveAs. When built from an assembly, the names and
        /// attribute values default to those of the source.
        /// </summary>
        public class SaveAsOptions
        {
            Assembly m_Assembly;
            /// <summary>
            /// Gives no defaults: AssemblyName, FileName and the attribute values all stay null.
            /// </summary>
            public SaveAsOptions() : this(null)
            {
                
            }


            public SaveAsOptions(Assembly assembly)
            {
                m_Assembly = assembly;

                if (m_Assembly != null)
                {

                    // ".resources" is appended unless the name already ends with it, ignoring
                    // case. "App.Web" becomes "App.Web.resources" and the file name
                    // "App.Web.resources.dll".
                    this.AssemblyName = new System.Reflection.AssemblyName(m_Assembly.GetName().Name +
                        (m_Assembly.GetName().Name.ToLowerInvariant().EndsWith(".resources") ? "" : ".resources"));
                    FileName = AssemblyName.Name+".dll";
                    this.AssemblyFileVersion = GetAttributeValue(m_Assembly, typeof(System.Reflection.AssemblyFileVersionAttribute));
                    this.AssemblyVersion = GetAttributeValue(m_Assembly, typeof(System.Reflection.AssemblyVersionAttribute));
                    this.AssemblyTitle = GetAttributeValue(m_Assembly, typeof(System.Reflection.AssemblyTitleAttribute));
                    this.AssemblyDescription = GetAttributeValue(m_Assembly, typeof(System.Reflection.AssemblyDescriptionAttribute));
                    this.AssemblyCompany = GetAttributeValue(m_Assembly, typeof(System.Reflection.AssemblyCompanyAttribute));
                }
            }

            /// <summary>
            /// Returns the first string constructor argument of the first attribute of exactly this
            /// type, or null. It reads CustomAttributes data, which works for reflection-only
            /// assemblies.
            /// </summary>
            private string GetAttributeValue(Assembly asm, System.Type attributeType)
            {
                return asm == null ? null : m_Assembly.CustomAttributes
                                        .Where(x => x.AttributeType == attributeType)
                                        .Select(x => (x.ConstructorArguments != null
                                        && x.ConstructorArguments.Count > 0
                                        && x.ConstructorArguments[0].Value != null
                                        && x.ConstructorArguments[0].Value.GetType() == typeof(string))
                                        ? (string)x.ConstructorArguments[0].Value : null)
                                        .FirstOrDefault();
                                        
            }

            public AssemblyName AssemblyName { get; set; }

            public string FileName { get; set; }

            /// <summary>
            /// When empty, the assembly is defined without a save directory.
            /// </summary>
            public string Path { get; set; }

            public System.Globalization.CultureInfo Culture { get; set; }

            /// <summary>
            /// Used by SaveAs as a full public key, not as a token.
            /// </summary>
            public byte[] PublicToken { get; set; }

            /// <summary>
            /// When true, SaveAs adds the delay-sign attribute set to true.
            /// </summary>
            public bool DelaySign { get; set; }

       

            public string AssemblyFileVersion { get; set; }

            public string AssemblyVersion { get; set; }

            public string AssemblyTitle { get; set; }

            public string AssemblyDescription { get; set; }

            public string AssemblyCompany { get; set; }
        }
        #endregion
        #endregion
        #endregion

        #region Helpers
        /// <summary>
        /// The loaded source assembly. ResourceTable reads its manifest streams through this
        /// property.
        /// </summary>
        public Assembly Assembly { get { return m_Assembly; } }

        List<ResourceTable> _resourceTables = null;
        /// <summary>
        /// Gets the resource tables.
        /// </summary>
        /// <param name="refresh">if set to <c>true</c> will refresh the resource tables</param>
        /// <returns></returns>
        public List<ResourceTable> GetResourceTables(bool refresh = false)
        {
            // Rebuilds the cache when it is empty, or on request when an assembly is loaded.
            // Rebuilding replaces the table objects and so discards any unsaved edits.
            if (_resourceTables == null || (refresh && m_Assembly != null))
            {
                _resourceTables = new List<ResourceTable>();

                string[] names = m_Assembly.GetManifestResourceNames();


                foreach (string name in names)
                {
                    // A probe table checks that a reader can be created. Only then is a fresh
                    // table for the same name stored.
                    var resourceTable = new ResourceTable(this, name);
                    if (resourceTable.GetResourceReader() != null)
                        _resourceTables.Add(new ResourceTable(this, name));
                }
            }
            return _resourceTables;

        }


        /// <summary>
        /// Gets the resource tables.
        /// </summary>
        /// <value>
        /// The resource tables.
        /// </value>
        public List<ResourceTable> ResourceTables { get { return GetResourceTables(); } }
        #endregion
    }
}
