/*
 * Represents one language pack, identified by a root folder and a language id, and loads its
 * contents from disk only when asked. The XML metadata files, option set files, import/export
 * files and resource assemblies each have their own cache, filled on first request and rebuilt
 * when a caller passes refresh. GetDictionary builds one lookup from the first three of these
 * caches. Validation and deployment hand the root path and language to UtilsEx. A single shared
 * invariant pack is cached in a static field, and the installed version of that pack is read
 * through the module utilities.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation.Helpers;
using DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    
    public class LangPack
    {
        /// <summary>
        /// Language id whose installed version VERSION looks up through the module utilities.
        /// </summary>
        public const string InvariantLanguage = "1033";
        public const string LangPackFolderName = "LangPacks";
        public const string CrmTranslationFileName = "CrmTranslations.xml";
        protected static ILogger log = typeof(LangPack).GetLogger();
        /// <summary>
        /// Taken once, when the type is first initialized; VERSION makes all of its queries through
        /// this instance.
        /// </summary>
        private static ICrmModuleUtils m_Utils = CrmModuleUtils.Instance;
        /// <summary>
        /// Holds the shared invariant pack; it is only set by the first read of Invariant.
        /// </summary>
        private static LangPack _invariant;
        private string m_RootPath;
        private string m_languageId;
        /// <summary>
        /// Each of these caches stays null until its loader first runs. Loaders hand back the
        /// cached list itself, so every caller shares the same instance.
        /// </summary>
        private List<LangPackXmlFile> m_XmlFiles;
        private List<XmlOptionSetFile> m_OptionSets;
        private List<ImportExportFile> m_ImportFiles;
        private List<ResourceAssemblyHelper> m_ResourceDlls;
        private XmlDictionary m_Dictionary;
        private static ICrmModuleUtils Utility { get { return m_Utils; } }


        /// <summary>
        /// Only stores the two values; no disk access happens until a loader is called.
        /// </summary>
        public LangPack(string langageId, string rootPath)
        {
            m_languageId = langageId;
            m_RootPath = rootPath;
        }

        /// <summary>
        /// Only read when Invariant builds its cached instance, so changing it after the first read
        /// of Invariant has no effect on that instance.
        /// </summary>
        public static bool UseInPlaceInvariant = true;

        /// <summary>
        /// version of invariant language pack
        /// </summary>
        public Version Version { get { return LangPack.VERSION; } }

        /// <summary>
        /// version of invariant language pack
        /// </summary>
        public static Version VERSION
        {
            // Returns null when no installed version string is found; otherwise System.Version
            // parses the string and throws if it is not in version format.
            get
            {
                Version version = null;
                string installState = Utility.GetLangPackInstalledVersion(LangPack.InvariantLanguage);
                if (null != installState)
                {
                    version = new Version(installState);
                }

                return version;
            }
        }


        public string Language { get { return m_languageId; } }

        public string RootPath { get { return m_RootPath; } }

        /// <summary>
        /// For example, RootPath "packs" and Language "1065" combine to "packs\1065" on Windows.
        /// </summary>
        public string LocalePath { get { return Path.Combine(m_RootPath, m_languageId); } }

        public static LangPack Invariant
        {
            get
            {
                if (_invariant == null)
                {
                    _invariant = UtilsEx.ReloadInvariant(UseInPlaceInvariant);
                }
                return _invariant;
            }
        }

        /// <summary>
        /// Passes null and false for the two options this wrapper does not expose.
        /// </summary>
        public List<MissingFile> Validate(bool tryResolve)
        {
            return UtilsEx.ValidatePath(RootPath, m_languageId, tryResolve, null, false);
        }


        /// <summary>
        /// Never refreshes, so it returns whatever GetXmlFiles cached first.
        /// </summary>
        public List<LangPackXmlFile> XmlFiles { get { return GetXmlFiles(); } }
        /// <summary>
        /// Any file whose Open throws is skipped without logging. If EnsureDirectoryExists returns
        /// false, an empty list is cached and later calls return it until refresh is passed.
        /// </summary>
        public List<LangPackXmlFile> GetXmlFiles(bool refresh = false)
        {
            if (refresh) m_XmlFiles = null;

            if (m_XmlFiles == null)
            {
                m_XmlFiles = new List<LangPackXmlFile>();
                string xmlfolder = UtilsEx.GetXmlFolder(RootPath, Language);
                if (UtilsEx.EnsureDirectoryExists(xmlfolder))
                {
                    string[] files = Directory.GetFiles(xmlfolder, "*.xml");
                    foreach (string item in files)
                    {
                        LangPackXmlFile xmlfile = new LangPackXmlFile();
                        try
                        {
                            xmlfile.Open(item);
                            m_XmlFiles.Add(xmlfile);
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                    }
                }
            }
            return m_XmlFiles;

        }



        /// <summary>
        /// Reads the "OptionSets" subfolder of the XML folder. When the XML folder path is empty or
        /// the subfolder is missing, an empty list is cached; this method never creates the folder.
        /// Files that fail to open are skipped.
        /// </summary>
        public List<XmlOptionSetFile> GetOptionSetFiles(bool refresh = false)
        {
            if (m_OptionSets == null || refresh)
            {
                m_OptionSets = new List<XmlOptionSetFile>();

                string xmlfolder = UtilsEx.GetXmlFolder(m_RootPath, m_languageId);
                // The trailing backslash only marks the path as a folder; Directory.Exists and
                // GetFiles accept it either way.
                string optsetdir = string.IsNullOrEmpty(xmlfolder) ? null : Path.Combine(xmlfolder, "OptionSets\\");
                if (!string.IsNullOrEmpty(optsetdir) && Directory.Exists(optsetdir))
                {
                    string[] optsetForInstall = Directory.GetFiles(optsetdir, "*.xml");
                    foreach (string optxmlFile in optsetForInstall)
                    {
                        XmlOptionSetFile optSetFile = new XmlOptionSetFile();
                        try
                        {
                            optSetFile.Open(optxmlFile);
                            m_OptionSets.Add(optSetFile);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }

            }
            return m_OptionSets;


        }
        /// <summary>
        /// Open is not wrapped in a try here, so an unreadable import file throws to the caller
        /// instead of being skipped.
        /// </summary>
        public List<ImportExportFile> GetImportFiles (bool refresh = false)
        {
            if (m_ImportFiles == null || refresh)
            {
                m_ImportFiles = new List<ImportExportFile>();
                string[] exportFiles = UtilsEx.GetAllImportFiles(RootPath, m_languageId);
                foreach (string item in exportFiles)
                {
                    ImportExportFile importExportFile = new ImportExportFile();
                    importExportFile.Open(item);
                    m_ImportFiles.Add(importExportFile);

                }
            }
            return m_ImportFiles;

        }

        /// <summary>
        /// Gets the data dictionary for a the language pack. and all its related lang pacaks (optionset, exports)
        /// </summary>
        /// <param name="refresh"></param>
        public XmlDictionary GetDictionary(bool refresh = false)
        {
            if (m_Dictionary == null || refresh)
            {
                m_Dictionary = new XmlDictionary();
                foreach (LangPackXmlFile xmlFile in this.GetXmlFiles())
                {
                    // Each XML file adds four entity-level entries with a null attribute, then two
                    // entries for each attribute node. A file with 3 attributes adds 4 + 6 = 10
                    // entries.
                    LangPackXmlFile.XmlEntityNode eNode = xmlFile.GetEntityNode();
                    m_Dictionary.AddItem(xmlFile, eNode, null, eNode.LocalizedName);
                    m_Dictionary.AddItem(xmlFile, eNode, null, eNode.LocalizedCollectionName);
                    m_Dictionary.AddItem(xmlFile, eNode, null, eNode.Description);
                    m_Dictionary.AddItem(xmlFile, eNode, null, eNode.DisplayName);

                    foreach (LangPackXmlFile.XmlAttributeNode item in xmlFile.GetAllAttributeNodes())
                    {
                        m_Dictionary.AddItem(xmlFile, eNode, item, item.Description);
                        m_Dictionary.AddItem(xmlFile, eNode, item, item.DisplayName);
                        }

                    }
                
                foreach (XmlOptionSetFile optionSet in this.GetOptionSetFiles())
                {

                    // Each option set adds two entries of its own plus one label entry for each
                    // option.
                    foreach (XmlOptionSetFile.XmlOptionSetNode item in optionSet.GetOptionSets())
                    {
                        m_Dictionary.AddItem(optionSet, item, null, item.Description);
                        m_Dictionary.AddItem(optionSet, item, null, item.DisplayName);
                        
                        foreach (XmlOptionSetFile.XmlOptionNode optNode in item.GetOptions())
                        {
                            m_Dictionary.AddItem(optionSet, item, optNode, optNode.GetLabel());
                                }
                            }
                        }


                // Import files use the two-argument AddItem overload: one entry per label node and
                // one per form node.
                foreach (ImportExportFile importFile in GetImportFiles()){
                    foreach (var lblNode in importFile.GetLabels())
                    {
                        m_Dictionary.AddItem(importFile, lblNode);
                        }
                    foreach (var formNode in importFile.GetFroms())
                    {
                        m_Dictionary.AddItem(importFile, formNode);
                        }
                }


                }
            return m_Dictionary;
        }


        /// <summary>
        /// Like XmlFiles, this never refreshes.
        /// </summary>
        public List<ResourceAssemblyHelper> ResourceAssemblies { get { return LoadResourceAssemblies(false); } }
        /// <summary>
        /// Reads every *.dll in the pack's bin folder. A missing folder gives an empty cached list.
        /// Assemblies that fail to open are logged and skipped, unlike the XML loaders, which skip
        /// without logging.
        /// </summary>
        public List<ResourceAssemblyHelper> LoadResourceAssemblies(bool refresh)
{
            if (m_ResourceDlls == null || refresh)
            {
                m_ResourceDlls = new List<ResourceAssemblyHelper>();
                string path = UtilsEx.GetBinFolder(RootPath, Language);

                if (Directory.Exists(path))
                {

                    string[] files = Directory.GetFiles(path, "*.dll");
                    foreach (string item in files)
                    {
                        ResourceAssemblyHelper raHelper = new ResourceAssemblyHelper();
                        try
                        {
                            raHelper.Open(item);
                            m_ResourceDlls.Add(raHelper);
                    }
                        catch (Exception e)
                        {

                            log.Error("", "An error occured while trying to open a resource assembly:'{0}', File:'{1}'", e.Message, item);
                            continue;
                        }


                    }
                }
            }


            return m_ResourceDlls;
        }

        public ResourceAssemblyHelper GetAssembyByFileName(string fileName)
        {
            // Lowercases the name and removes every ".dll" in it, not only a trailing one, so
            // "Foo.Resources.DLL" becomes "foo.resources". A null name becomes an empty string.
            fileName = fileName == null ? "" : fileName.ToLowerInvariant().Replace(".dll", "");
            // Compares the lowercased simple assembly name and returns the first match, or null
            // when none matches. Going through ResourceAssemblies loads the assemblies on first
            // use.
            return this.ResourceAssemblies.Where(x => x.Assembly != null && x.Assembly.GetName() != null && x.Assembly.GetName().Name != null && x.Assembly.GetName().Name.ToLowerInvariant() == fileName).FirstOrDefault();
        }

        /// <summary>
        /// Passes the invariant pack's installed version, not a version of this language.
        /// </summary>
        public bool PostDeploy(InstallationOptions context)
        {
            return UtilsEx.PostDeploy(context, this.Language, this.Version);

        }

        public bool Deploy(InstallationOptions context)
        {
            return UtilsEx.Deploy(context, this.m_RootPath, this.Language);

        }

        /// <summary>
        /// Works with fixed folders under the process's current directory rather than RootPath or
        /// Language. It opens every XML file in the 1033 metadata folder and collects their entity
        /// names.
        /// </summary>
        public void OpenXmlFiles()
        {
            string inFolder = Path.Combine(Environment.CurrentDirectory, @"LangPack\1033\sql\8\Metadata\Xml");

            string outFolder = Path.GetTempPath();

            string outFolderLocale = Path.Combine(Environment.CurrentDirectory, @"LangPack\1065\sql\8\Metadata\Xml");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(outFolderLocale);

            // Throws DirectoryNotFoundException when the input folder is missing. An exception
            // from Open on any file also ends the method.
            string[] files = Directory.GetFiles(inFolder, "*.xml");
            List<LangPackXmlFile> xmlLst = new List<LangPackXmlFile>();
            foreach (string file in files)
            {
                LangPackXmlFile xmlFile = new LangPackXmlFile();
                xmlFile.Open(file);
                string tableName = xmlFile.GetEntityNode().Name;
                xmlLst.Add(xmlFile);


            }

            List<String> lst = xmlLst.Select(x => x.GetEntityNode().Name).ToList();

        }



       



    }
}
