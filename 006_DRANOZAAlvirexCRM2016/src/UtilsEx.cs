using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.CRM2016.Translation.Helpers;
using DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Properties;
using DRANOZA.Alvirex.Library.Services;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Text;
using System.Globalization;

namespace DRANOZA.Alvirex.CRM2016
{
    public static class UtilsEx
    {
        /// <summary>
        /// Code of the reference language pack. Build, BuildAssemblyFiles and Build(lang, file)
        /// reject it as a target, and label, XML-folder and import-file lookups fall back to it
        /// when no other code is given.
        /// </summary>
        public const string InvariantLanguage = "1033";

        /// <summary>
        /// Folder name that ReloadInvariant and GetAllImportFiles append to the CRM installation
        /// path. GetServerLangPackPath, IsCrm2019 and the XCopy paths spell the same 'LangPacks'
        /// text as literals, so renaming the folder means changing those places too.
        /// </summary>
        public const string LangPackFolderName = "LangPacks";
        /// <summary>
        /// Entry name under which BuildTranslationZip stores the workbook XML in the archive, and
        /// the file name Build writes the finished workbook to inside the working folder.
        /// </summary>
        public const string CrmTranslationFileName = "CrmTranslations.xml";

        #region Internals And Debug
        private static ILogger log = typeof(UtilsEx).GetLogger();
        /// <summary>
        /// Appears only in the warning and exception texts written after a failed XCopy; none of
        /// the FileSystemServices.XCopy calls in this class take it as an argument.
        /// </summary>
        private static int MAX_COPY_TIMEOUT = 60000;
        #endregion

        #region Utility
        /// <summary>
        /// Resolved once, when UtilsEx is first used, from the Utils of the CrmModuleContext
        /// singleton. Every method here that goes through Utility or m_Utils shares this one
        /// instance.
        /// </summary>
        private static ICrmModuleUtils m_Utils = ((IServiceContext<ICrmModuleContext, ICrmModuleConfiguration, ICrmModuleUtils>)ServiceContextBase<CrmModuleContext, ICrmModuleContext>.Instance).Utils;

        private static ICrmModuleUtils Utility
        {
            get { return m_Utils; }
        }

        public static Version VERSION
        {
            get
            {
                Version ver = null;
                string installedVersion = Utility.GetLangPackInstalledVersion(InvariantLanguage);

                if(installedVersion != null)
            { 
                    ver = new Version(installedVersion);
            }

                return ver;
            }
        }

        #endregion

        #region Files & Folders
        /// <summary>
        /// Chooses how Invariant loads on first access. true reads the server LangPacks folder in
        /// place; false first copies the shipped source folder into the working folder and loads
        /// from there. Changing it after Invariant has been read has no effect until
        /// ReloadInvariant is called.
        /// </summary>
        public static bool UseInPlaceInvariant = true;
        /// <summary>
        /// Cache of full paths behind XmlFileNames. It is filled on first read and assigned nowhere
        /// else, so a list that came out empty stays empty for the life of the process.
        /// </summary>
        private static List<string> _xmlFiles;
        /// <summary>
        /// The five assembly names that ValidatePath checks and restores in each bin folder and
        /// that GetAssemblyNames hands out.
        /// </summary>
        private static string[] _DllFileNames = new[] { "Microsoft.Crm.Application.Components.Strings.dll", "Microsoft.Crm.MetadataService.dll", "Microsoft.Crm.ObjectModel.dll", "Microsoft.Crm.Reporting.dll", "Microsoft.Crm.Tools.ImportExportPublish.dll" };
        #endregion

        #region Translations

        /// <summary>
        /// Cached invariant pack. ReloadInvariant assigns it and Invariant reads it;
        /// BuildAssemblyFiles and the Build overloads use LangPack.Invariant instead.
        /// </summary>
        private static LangPack _invariant;
        #endregion


        #region API
        /// <summary>
        /// Gets the assemblies NAMES.
        /// This does NOT include CrmAppliction.Strings.DLL
        /// </summary>
        /// <returns></returns>
        public static string[] GetAssemblyNames()
        {
            // Returns the static array itself, so a caller that writes into it changes the list
            // ValidatePath checks for every later call.
            return _DllFileNames;
        }

        public static bool IsPersian(string str)
        {
            // Returns true at the first character whose code lies between U+0627 and U+06CC
            // inclusive. null or empty input returns false. For example 'abc' returns false, while
            // a mixed string with one character from that range returns true.
            if(str != null)
            for (int i = 0; i < str.Length; i++)
            {
                    if (str[i] >= '\u0627' && str[i] <= '\u06CC')
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Runs the organization-facing post-deploy sequence for one language. It first records
        /// version and reads it back, throwing before any organization work if the two differ. With
        /// a valid organization it provisions the language unless DoNotProvision is set. When a
        /// workbook is present in context.Xl and import is not disabled, it also imports
        /// translations, updates web resources, writes static files, runs the installedLocales.js
        /// step, publishes and stores the archive. Any exception sets result to false and is
        /// rethrown, so log.Returns is reached only on normal completion.
        /// </summary>
        public static bool PostDeploy(InstallationOptions context, string language, Version version)
        {
            ICrmModuleUtils Utils = m_Utils;
            DeployOptions options = context.DeployOptions;
            CRMUtility u = CRMUtility.Instance;

            bool result = false;
            string methodName = "PostDeploy";
            try
            {
                context.Dialogue.SetMessage(ResourceStrings.OPERATION_PROVISION);
                log.Informantion(methodName, "Post Deploy Operation Starts");
                // version must not be null here. A null version throws at ToString, which the
                // outer catch rethrows before anything has been recorded.
                log.Debug(methodName, "Updating LangPack Version in Registry. Version:'{0}' ", version.ToString());

                u.SetLangPackInstalledVersion(language, version.ToString());
                result = Utils.GetLangPackInstalledVersion(language) == version.ToString();
                if (!result) { throw new Exception(string.Format("Failed to Update LangPack Version in Registry. Probbaly this is because of some permissiong issued. ")); }

                // Everything inside this branch needs an organization connection. Without one,
                // only the version record above has been written and the method returns true.
                if (context.IsOrganizationValid())
                {
                    Func<bool> doit = null;
                    LangPackOrganizationServices service = context.GetOrganizationServiceHelper();

                    context.Dialogue.SetMessage(ResourceStrings.STEP_PROVISION);
                    if (!options.DoNotProvision)
                    {
                        Func<bool> check = null;
                        context.Dialogue.SetMessage(ResourceStrings.STEP_PROVISION);
                        // language must be numeric text such as '1065'. Any other text makes
                        // int.Parse throw here, after the version has already been recorded.
                        int langId = int.Parse(language);
                        log.Informantion(methodName, "Enabling Language: {0}", language);

                        bool langFound = service.RetrieveProvisionedLanguagePacks().Contains(langId);

                        // An already provisioned language is first deprovisioned so that
                        // provisioning runs again and picks up the new translation. A failed
                        // deprovision is only logged, and provisioning is still attempted.
                        if (langFound)
                        {
                            log.Debug(methodName, "Language is already enabled. We will diable it, so that new translation be applied in provisioning process.");

                            if (!service.DeprovisionLanguage(langId))
                                log.Warning(methodName, "Deprovisioning Language Failed.");
                            else
                            {
                                log.Informantion(methodName, "Language {0} Successfully DIsabled (Deprovisioned).", langId);
                            }
                        }

                        // Utils.Run receives the provisioning call, a progress callback that feeds
                        // SecondaryProgress, and a check that looks for langId among the
                        // provisioned packs; true, 240 and 5 are passed as given. result is
                        // assigned inside the lambda, so after the call it holds whatever
                        // ProvisionLanguage last returned.
                        Utils.Run(
                            doit = () =>
                            {
                                result = context.GetOrganizationServiceHelper().ProvisionLanguage(langId);

                                return result;
                            }, (x, y) => { context.Dialogue.SecondaryProgress = x; },
                            check = () => service.RetrieveProvisionedLanguagePacks().Contains(langId), true, 240, 5);

                        // The provisioned list is queried again on its own. A language that is
                        // still absent is logged as an error, but result keeps the value from the
                        // provisioning call and the method carries on.
                        langFound = service.RetrieveProvisionedLanguagePacks().Contains(langId);
                        if (!langFound)
                        {
                            log.Error(methodName, "Provisioning Failed. Request for Provisioning this language did not have completed within the given time. Refer to CRM Trace Logs for details.");

                        }

                        // The step line shows the ProvisionLanguage return value, not the re-query
                        // above. The 1, 2, 3 arguments fill any placeholders in the resource
                        // texts.
                        context.Dialogue.AddStepResult(result, string.Format(ResourceStrings.STEP_PROVISION_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PROVISION_FAILED, 1, 2, 3));
                    }

                    if (context.Xl != null && !options.DoNotImportTranslation)
                    {
                        context.Dialogue.SetMessage(ResourceStrings.STEP_IMPORT_TRANSLATION);
                        try
                        {
                            // result is ANDed in the lambda, so a false from an earlier step stays
                            // false. The lambda always returns true, so imported shows that the
                            // call came back, not what ImportCrmTranslation answered.
                            bool imported = Utils.Run(
                                () =>
                                {
                                    result = result && context.GetOrganizationServiceHelper().ImportCrmTranslation(context.Xl.XmlDocument.OuterXml);
                                    return true;
                                }, (x, y) =>
                                {
                                    // When the second callback argument is an exception it is
                                    // logged as a warning instead of moving the progress bar;
                                    // otherwise x is shown as SecondaryProgress.
                                    if (y != null && y is Exception)
                                    {
                                        log.Warning(methodName, "An error occured while trying to 'Import Translation'. Err:{0}", (y as Exception).Message);
                                    }
                                    else
                                    {
                                        string dots = ".";
                                        for (int i = 0; i < x; i++)
                                            dots += ".";

                                        context.Dialogue.SecondaryProgress = x;
                                    }
                                }, null, true,
                                240, 5);
                            result = result && imported;
                        }
                        catch (TimeoutException)
                        {
                            // A timeout only logs a warning. result keeps its value from before
                            // the import, and the web resource, static file and publish steps
                            // still run.
                            log.Warning(methodName, "TimeOut occured while trying to import translation. We will ignore ot because normally  this operation takes more thatn 2 minutes which is greater than CRM WebService Timeout.");
                        }
                        if (result)
                            log.Informantion(methodName, "ImportTranslation Successfully Completed.");
                        else
                            log.Warning(methodName, "ImortTranslation Failed.");

                        context.Dialogue.AddStepResult(result, string.Format(ResourceStrings.STEP_IMPORT_TRANSLATION_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_IMPORT_TRANSLATION_FAILED, 1, 2, 3));

                        TranslationZipFile archive = context.UserTranslationArchive;

                        // Web resources are updated only when a user translation archive is
                        // attached to the context. Without one this step is skipped, but the
                        // static-file step below falls back to other archives.
                        if (archive == null)
                        {
                            log.Warning(methodName, "Translation Archive is not set. 'Web Resource Deploy' will be skipped.");
                        }
                        else
                        {
                            // Each resource retrieved for 1025 acts as the template for a 1065
                            // one. Its name has '1025' swapped for '1065'; the content comes from
                            // the archive entry with that file name or else from the 1025 content.
                            // An existing 1065 resource with that file name is reused, otherwise
                            // res1025.Copy() is used.
                            List<XrmWebResource> o1065 = context.GetOrganizationServiceHelper().RetrieveWebResources(1065);
                            List<XrmWebResource> o1025 = context.GetOrganizationServiceHelper().RetrieveWebResources(1025);

                            bool successed = true;
                            context.Dialogue.SetMessage(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE);
                            int stepProgress = 0;

                            foreach (XrmWebResource res1025 in o1025)
                            {
                                XrmWebResource res1065 = null;
                                // Path.GetFileName also splits on '/', so a resource named
                                // 'new_/1025/form.js' gives 'form.js' after the swap to
                                // 'new_/1065/form.js'. Every '1025' in the name is replaced, not
                                // just the folder part.
                                string fileName1065 = Path.GetFileName(res1025.Name.Replace("1025", "1065"));

                                stepProgress++;
                                // stepProgress is raised before the division, so with 4 resources
                                // the bar shows 25, 50, 75 and 100. The body only runs when o1025
                                // has items, so Count is never zero here.
                                context.Dialogue.SecondaryProgress = (stepProgress * 100) / o1025.Count;
                                context.Dialogue.SetItem(fileName1065);
                                try
                                {
                                    // The match is on FileName, the name without its path. Two
                                    // 1065 resources with the same file name in different folders
                                    // resolve to the first one returned.
                                    res1065 = o1065.Where(x => x.FileName == fileName1065).FirstOrDefault() ?? res1025.Copy();
                                    TranslationZipFile.TranslationEntry t1 = archive.GetByName(fileName1065);
                                    res1065.UFT8Content = t1 == null ? res1025.UFT8Content : t1.GetContentString();
                                    res1065.Name = res1025.Name.Replace("1025", "1065");
                                    res1065.LanguageCode = 1065;
                                    // A null display name becomes an empty string; otherwise every
                                    // '1025' in it becomes '1065', the same rule applied to Name
                                    // above.
                                    res1065.DisplayName = res1065.DisplayName == null ? "" : res1065.DisplayName.Replace("1025", "1065");
                                    context.GetOrganizationServiceHelper().Update(res1065);
                                    log.Informantion(methodName, "Web Resource Successfuly Updated. Name: {0}", fileName1065);
                                }
                                catch (Exception ex)
                                {
                                    successed = false;
                                    log.Error(methodName, "An error occured while trying to update 'Web Resource': {0}", res1025.Name.Replace("1025", "1065"));
                                    // The rethrow ends the loop and PostDeploy at the first
                                    // resource that fails, so resources later in o1025 are not
                                    // processed and the outer catch rethrows again.
                                    throw new Exception(string.Format("An error occured while trying to update 'Web Resource': {0}", res1025.Name.Replace("1025", "1065")), ex);
                                }
                            }
                            context.Dialogue.AddStepResult(successed, string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_FAILED, 1, 2, 3));
                        }

                        // The static-file outcome is only logged. It does not change result, and
                        // no step result line is added for it.
                        bool result3 = PostDeploy_StaticFiles(context, context.UserTranslationArchive);
                        if (result3)
                            log.Informantion(methodName, "Static files successfully installed.");
                        else
                            log.Warning(methodName, "Failed to install at least one 'static file.");

                        context.Dialogue.SetMessage(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS);

                        // The installedLocales.js step runs with false as its argument. Its
                        // outcome is both shown as a step result and ANDed into result.
                        bool result2 = Utils.FixInstalledLocaleJs(false);
                        if (result2)
                            log.Informantion(methodName, "Fixup for 'installedLocales.JS' Successfully Completed");
                        else
                            log.Warning(methodName, "Fixup for 'installedLocales.JS' Failed");

                        context.Dialogue.AddStepResult(result2, string.Format(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_FAILED, 1, 2, 3));

                        result = result && result2;

                        bool result4;
                        context.Dialogue.SetMessage(ResourceStrings.STEP_PUBLISH_ALL_CUSTOMIZATION);
                        context.Dialogue.SetItem("");
                        // Publishing runs through Utils.Run with the same 240 and 5 arguments as
                        // the import. Its return value is logged and ANDed into result.
                        result4 = Utils.Run(
                            () =>
                            {
                                return service.PublishAllCostumization();
                            }, (x, y) =>
                            {
                                context.Dialogue.SecondaryProgress = x;
                            }, null, true,
                           240, 5);

                        if (result4)
                            log.Informantion(methodName, "Customizations Successfully Published.");
                        else
                            log.Error(methodName, "Failed to Publish Customizations.");

                        result = result && result4;

                        context.Dialogue.AddStepResult(result2, string.Format(ResourceStrings.STEP_PUBLISH_ALL_CUSTOMIZATION_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PUBLISH_ALL_CUSTOMIZATION_FAILED, 1, 2, 3));
                        if (context.UserTranslationArchive != null)
                        {
                            string path = GetServerLangPackPath();
                            // An archive can only be stored when CRM is installed and its
                            // LangPacks folder exists. Otherwise this throws after provisioning,
                            // import and publishing have already completed.
                            if (string.IsNullOrWhiteSpace(path) || !DirectoryExists(path))
                                throw new FileNotFoundException("Invaid Server Path.");

                            // Writes CrmTranslation.zip in the server LangPacks folder, the file
                            // that GetLatestTranslationFileName and GetLatestTranslationZip look
                            // for, overwriting the previous one.
                            string xfileName = Path.Combine(path, "CrmTranslation.zip");
                            context.UserTranslationArchive.SaveAs(xfileName);

                            // An 'Archive' subfolder is created on demand. When it exists, a
                            // second copy is saved there under the name from GetNowVersion, which
                            // keeps one file per second of the Persian calendar clock.
                            string oldFilesBasePath = Path.Combine(path, "Archive");
                            if (DirectoryExists(oldFilesBasePath, true))
                            {
                                xfileName = Path.Combine(path, "Archive/" + GetNowVersion());
                                context.UserTranslationArchive.SaveAs(xfileName);
                            }
                        }
                    }

                }
                else
                {
                    log.Warning(methodName, "Organization is empty or invalid. Organization based deployments will be skipped.");
                }

            }
            catch (Exception)
            {
                // The exception is rethrown unchanged. Callers see the original error, and result
                // is never returned as false from this path.
                result = false;
                throw;
            }

            log.Returns(result, methodName);
            return result;
        }

        internal static XrmWebResource PostDeployResXWebResource()
        {
            return null;
        }

        /// <summary>
        /// Runs only the web-resource step. It loads the archive from the argument, then the
        /// server's CrmTranslation.zip, then the embedded default, and throws when none loads. It
        /// also throws without a valid organization connection. Unlike the loop in PostDeploy, a
        /// failing resource is logged and the loop moves on, with successed reported as false at
        /// the end. result becomes true once the loop finishes, whatever successed says.
        /// </summary>
        public static bool PostDeployWebResources(InstallationOptions context, TranslationZipFile archive = null)
        {
            bool result = false;
            string methodName = "PostDeployWebResources";
            try
            {
                ICrmModuleUtils Utils = m_Utils;
                DeployOptions options = context.DeployOptions;
                CRMUtility u = CRMUtility.Instance;

                // GetLatestTranslationZip already falls back to the embedded default internally,
                // so the last alternative only matters when that call returns null, for example
                // after an exception inside it.
                archive = archive ?? GetLatestTranslationZip() ?? GetDefaultTranslationZip();
                if (archive == null)
                {
                    throw new InvalidOperationException("Failed to load a valid 'Translation File'.");
                }

                // Both arguments are passed through to IsOrganizationValid;
                // AskForOrganizationDataByDefault comes from the context.
                if (!context.IsOrganizationValid(false, context.AskForOrganizationDataByDefault))
                {
                    throw new InvalidOperationException("Invalid Organization Connection. We need a valid Organization Connection to deploy WebResources.");
                }

                if (archive == null)
                {
                    log.Warning(methodName, "Translation Archive is not set. 'Web Resource Deploy' will be skipped.");
                }
                else
                {
                    List<XrmWebResource> o1065 = context.GetOrganizationServiceHelper().RetrieveWebResources(1065);
                    List<XrmWebResource> o1025 = context.GetOrganizationServiceHelper().RetrieveWebResources(1025);
                    List<XrmWebResource> o1033 = context.GetOrganizationServiceHelper().RetrieveWebResources(1033);
                    
                    XrmWebResource wr1065 = context.GetOrganizationServiceHelper().RetrieveWebResources(1065).Where(x => x.Name.Contains("ReadOnlyGris")).FirstOrDefault();

                    List<XrmWebResource> oContr1025 = o1025.Where(x => x.Name.Contains("Control")).ToList();
                    List<XrmSolution> solutions = context.GetOrganizationServiceHelper().RetreiveSolutions();
                    
                    bool successed = true;

                    context.Dialogue.SetMessage(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE);
                    int stepProgress = 0;

                    foreach (XrmWebResource res1025 in o1025)
                    {
                        XrmWebResource res1065 = null;
                        string fileName1065 = Path.GetFileName(res1025.Name.Replace("1025", "1065"));

                        stepProgress++;
                        context.Dialogue.SecondaryProgress = (stepProgress * 100) / o1025.Count;

                        // The same percentage as SecondaryProgress is raised to external listeners
                        // together with the target resource name, for example 'Web Resource:
                        // new_/1065/form.js'.
                        context.RaiseProgress(string.Format("Web Resource: {0}", res1025.Name.Replace("1025", "1065")), (stepProgress * 100) / o1025.Count);

                        context.Dialogue.SetItem(fileName1065);
                        try
                        {
                            // The lookup and replacement rules here match the loop in PostDeploy:
                            // an existing 1065 resource with the same file name is reused,
                            // otherwise res1025.Copy() becomes the new one.
                            res1065 = o1065.Where(x => x.FileName == fileName1065).FirstOrDefault() ?? res1025.Copy();

                            TranslationZipFile.TranslationEntry t1 = archive.GetByName(fileName1065);

                            res1065.UFT8Content = t1 == null ? res1025.UFT8Content : t1.GetContentString();
                           
                            res1065.Name = res1025.Name.Replace("1025", "1065");

                            res1065.LanguageCode = 1065;
                            res1065.DisplayName = res1065.DisplayName == null ? "" : res1065.DisplayName.Replace("1025", "1065");
                            context.GetOrganizationServiceHelper().Update(res1065);
                            log.Informantion(methodName, "Web Resource Successfuly Updated. Name: {0}", fileName1065);

                        }
                        catch (Exception)
                        {
                            // Only a log entry and a false flag come out of a failure; the
                            // exception is dropped and the next resource is processed.
                            successed = false;
                            log.Error(methodName, "An error occured while trying to update 'Web Resource': {0}", res1025.Name.Replace("1025", "1065"));
                        }
                  
                    }
                    context.Dialogue.AddStepResult(successed, string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_FAILED, 1, 2, 3));

                    result = true;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to 'Deploy Web Resources'. Error: {0}", ex.Message);

                result = false;
                throw;
            }

            log.Returns(result, methodName);
            return result;
        }

        /// <summary>
        /// Post-deploy steps that need no organization connection. It records version
        /// (LangPack.VERSION when null) for language and throws if it does not read back the same.
        /// It then writes the archive's static files and runs the installedLocales.js step. The
        /// return value is the version check ANDed with the installedLocales.js result; the
        /// static-file outcome is only logged.
        /// </summary>
        public static bool PostDeployStaticFiles(InstallationOptions context, TranslationZipFile archive = null, 
            string language = "1065",
            Version version = null)
        {
            bool result = false;
            string methodName = "PostDeploy_StaticFiles";
            try
            {
                ICrmModuleUtils Utils = m_Utils;
                DeployOptions options = context.DeployOptions;
                CRMUtility u = CRMUtility.Instance;

                // LangPack.VERSION is taken from the LangPack type, not the VERSION property of
                // this class, which reads the value recorded in the registry entry for 1033.
                version = version ?? LangPack.VERSION;

                context.Dialogue.SetMessage(ResourceStrings.OPERATION_PROVISION);
                log.Informantion(methodName, "Post Deploy Operation Starts");
                log.Debug(methodName, "Updating LangPack Version in Registry. Version:'{0}' ", version.ToString());

                u.SetLangPackInstalledVersion(language, version.ToString());
                result = u.GetLangPackInstalledVersion(language) == version.ToString();
                if (!result) { throw new Exception(string.Format("Failed to Update LangPack Version in Registry. Probbaly this is because of some permissiong issued. ")); }

                // archive may be null; PostDeploy_StaticFiles then picks the server zip or the
                // embedded default itself.
                bool result3 = PostDeploy_StaticFiles(context, archive);
                if (result3)
                    log.Informantion(methodName, "Static files successfully installed.");
                else
                    log.Warning(methodName, "Failed to install at least one 'static file.");

                context.Dialogue.SetMessage(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS);

                bool result2 = Utils.FixInstalledLocaleJs(false);
                if (result2)
                    log.Informantion(methodName, "Fixup for 'installedLocales.JS' Successfully Completed");
                else
                    log.Warning(methodName, "Fixup for 'installedLocales.JS' Failed");

                context.Dialogue.AddStepResult(result2, string.Format(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_FAILED, 1, 2, 3));

                result = result && result2;
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            log.Returns(result, methodName);
            return result;
        }

        /// <summary>
        /// Post-deploy without provisioning, translation import or publishing. With a valid
        /// organization and a workbook in context.Xl it only updates the 1065 web resources,
        /// rethrowing at the first failing one. The static files, installedLocales.js step and
        /// archive storage run after the organization block whether or not the organization was
        /// valid. Any exception is rethrown with result set to false.
        /// </summary>
        public static bool PostDeployEx(InstallationOptions context, string language = "1065", Version version = null)
        {
            bool result = false;
            string methodName = "PostDeploy";
            try
            {
                ICrmModuleUtils Utils = m_Utils;
                DeployOptions options = context.DeployOptions;
                CRMUtility u = CRMUtility.Instance;

                version = version ?? LangPack.VERSION;

                context.Dialogue.SetMessage(ResourceStrings.OPERATION_PROVISION);
                log.Informantion(methodName, "Post Deploy Operation Starts");
                log.Debug(methodName, "Updating LangPack Version in Registry. Version:'{0}' ", version.ToString());

                u.SetLangPackInstalledVersion(language, version.ToString());
                result = u.GetLangPackInstalledVersion(language) == version.ToString();
                if (!result) { throw new Exception(string.Format("Failed to Update LangPack Version in Registry. Probbaly this is because of some permissiong issued. ")); }

                if (context.IsOrganizationValid())
                {
                    LangPackOrganizationServices service = context.GetOrganizationServiceHelper();

                    // context.Xl must be non-null even though only the user archive is read inside
                    // this branch; with no workbook attached, web resources are left as they are.
                    if (context.Xl != null && !options.DoNotImportTranslation)
                    {
                        TranslationZipFile archive = context.UserTranslationArchive;

                        if (archive == null)
                        {
                            log.Warning(methodName, "Translation Archive is not set. 'Web Resource Deploy' will be skipped.");
                        }
                        else
                        {
                            List<XrmWebResource> o1065 = context.GetOrganizationServiceHelper().RetrieveWebResources(1065);
                            List<XrmWebResource> o1025 = context.GetOrganizationServiceHelper().RetrieveWebResources(1025);

                            bool successed = true;
                            context.Dialogue.SetMessage(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE);
                            int stepProgress = 0;

                            foreach (XrmWebResource res1025 in o1025)
                            {
                                XrmWebResource res1065 = null;
                                string fileName1065 = Path.GetFileName(res1025.Name.Replace("1025", "1065"));

                                stepProgress++;
                                context.Dialogue.SecondaryProgress = (stepProgress * 100) / o1025.Count;
                                context.Dialogue.SetItem(fileName1065);
                                try
                                {
                                    res1065 = o1065.Where(x => x.FileName == fileName1065).FirstOrDefault() ?? res1025.Copy();
                                    TranslationZipFile.TranslationEntry t1 = archive.GetByName(fileName1065);
                                    res1065.UFT8Content = t1 == null ? res1025.UFT8Content : t1.GetContentString();
                                    res1065.Name = res1025.Name.Replace("1025", "1065");
                                    res1065.LanguageCode = 1065;
                                    res1065.DisplayName = res1065.DisplayName == null ? "" : res1065.DisplayName.Replace("1025", "1065");
                                    context.GetOrganizationServiceHelper().Update(res1065);
                                    log.Informantion(methodName, "Web Resource Successfuly Updated. Name: {0}", fileName1065);

                                }
                                catch (Exception ex)
                                {
                                    successed = false;
                                    log.Error(methodName, "An error occured while trying to update 'Web Resource': {0}", res1025.Name.Replace("1025", "1065"));
                                    throw new Exception(string.Format("An error occured while trying to update 'Web Resource': {0}", res1025.Name.Replace("1025", "1065")), ex);
                                }
                            }
                            context.Dialogue.AddStepResult(successed, string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_FAILED, 1, 2, 3));
                        }
                    }
                }
                else
                {
                    log.Warning(methodName, "Organization is empty or invalid. Organization based deployments will be skipped.");
                }
                //..... All organization based instructions end here.

                bool result3 = PostDeploy_StaticFiles(context, context.UserTranslationArchive);
                // result3 only chooses the log line here, as in PostDeploy.
                if (result3)
                    log.Informantion(methodName, "Static files successfully installed.");
                else
                    log.Warning(methodName, "Failed to install at least one 'static file.");

                context.Dialogue.SetMessage(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS);

                bool result2 = Utils.FixInstalledLocaleJs(false);
                if (result2)
                    log.Informantion(methodName, "Fixup for 'installedLocales.JS' Successfully Completed");
                else
                    log.Warning(methodName, "Fixup for 'installedLocales.JS' Failed");

                context.Dialogue.AddStepResult(result2, string.Format(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_FAILED, 1, 2, 3));

                result = result && result2;

                // The archive storage is the same as in PostDeploy: CrmTranslation.zip in the
                // server folder plus a timestamped copy under 'Archive'. A missing server folder
                // throws.
                if (context.UserTranslationArchive != null)
                {
                    string path = GetServerLangPackPath();
                    if (string.IsNullOrWhiteSpace(path) || !DirectoryExists(path))
                        throw new FileNotFoundException("Invaid Server Path.");

                    string xfileName = Path.Combine(path, "CrmTranslation.zip");
                    context.UserTranslationArchive.SaveAs(xfileName);

                    string oldFilesBasePath = Path.Combine(path, "Archive");
                    if (DirectoryExists(oldFilesBasePath, true))
                    {
                        xfileName = Path.Combine(path, "Archive/" + GetNowVersion());
                        context.UserTranslationArchive.SaveAs(xfileName);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
                throw;
            }

            log.Returns(result, methodName);
            return result;
        }
        /// <summary>
        /// Deploy the translated binaries to their target location. this is final step before deployment.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="m_languageId"></param>
        /// <returns></returns>
        public static bool DeploylAssemblies(InstallationOptions context, string m_languageId = "1065")
        {
            // Works only on files already in the server LangPacks folder. It first rewrites the
            // office templates for m_languageId. It then makes two passes over
            // '1065\bin\*.resources.dll', adding verification skipping for every assembly before
            // installing any of them into the GAC. A failed registration or install throws. The
            // return value is the template result, and a template failure is only a warning.
            bool result = false;
            string methodName = "Deploy";
            try
            {
                string m_RootPath = GetWorkingFolder();
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_DEPLOY);
                context.Dialogue.SetItem("");
                log.Informantion(methodName, "Deploy Assemblies Starts. ");

                // GetServerLangPackPath returns null when CRM is not installed, and
                // DirectoryExists turns that into false, so this throw covers both the missing
                // install and the missing folder.
                string serverPath = GetServerLangPackPath();
                if (!DirectoryExists(serverPath))
                {
                    throw new Exception(string.Format("Server Language Pack Folder Not Found. We exected it at:'{0}'", serverPath));
                }

                string officeTemplates = Path.Combine(Path.Combine(serverPath, string.Format("{0}\\OfficeDocumentTemplates\\DocumentTemplatesNames.xml", m_languageId)));
                result = FixOfficeTemplateDocuments(serverPath, m_languageId);
                if (!result) log.Warning(methodName, "Failed to Fix Office Templates. ");

                context.Dialogue.SetMessage(ResourceStrings.STEP_ASSEMBLY_DEPLOY);

                context.Dialogue.AddStepResult(result, string.Format(ResourceStrings.STEP_COPY_FILES_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_COPY_FILES_FAILED, 1, 2, 3));

                string fileName;
                int fileCounter;
                // The bin folder is '1065\bin' whatever m_languageId says; only the template
                // rewrite above uses the parameter.
                string[] assemblies = Directory.GetFiles(Path.Combine(serverPath, "1065\\bin"), "*.resources.dll");
                for (int i = 0; i < assemblies.Length; i++)
                {
                    fileName = assemblies[i];
                    log.Debug(methodName, "Assembly Signature Fixup. Assembly: {0}", fileName);

                    context.Dialogue.SetItem(fileName);

                    // Each assembly must be registered before the GAC pass below. One failed
                    // registration throws, and no assembly has been installed by then.
                    if (!Utility.VerficationSkippingAdd(fileName))
                        throw new Exception(string.Format("Assembly Singnature Failed. We failed to enable 'Verification Skipping' for assembly:'{0}'", fileName));

                }
                fileCounter = 0;
                // The folder is listed again for the install pass, so the same set of files is
                // seen unless something changes it between the two passes.
                assemblies = Directory.GetFiles(Path.Combine(serverPath, "1065\\bin"), "*.resources.dll");
                for (int i = 0; i < assemblies.Length; i++)
                {
                    fileName = assemblies[i];
                    log.Debug(methodName, "Assembly Signature Fixup. Assembly: {0}", fileName);

                    context.Dialogue.SetItem(fileName);
                    fileCounter++;
                    // Progress is measured against a fixed divisor of 5, the number of names in
                    // _DllFileNames. The second assembly shows 40 and the fifth shows 100.
                    context.Dialogue.SecondaryProgress = (fileCounter * 100) / 5;

                    context.RaiseProgress(string.Format("Deploy Assembly: {0}", fileName), (fileCounter * 100) / 5);

                    // Uses the global platform services' GAC wrapper; true is passed as its second
                    // argument and a false return throws.
                    IPlatformServices s1 = GlobalInsance.Default.PlatformServices;
                    if (!s1.Gac.Install(fileName, true))
                        throw new Exception(string.Format("Failed to Install Assembly in GAC. Assemlby:'{0}'", fileName));

                    log.Debug(methodName, "Assembly Successfuly Installed in GAC: '{0}'", fileName);
                }

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_ASSEMBLY_DEPLOY_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_ASSEMBLY_DEPLOY_FAILED, 1, 2, 3));

                context.RaiseProgress(string.Format("Deploy Assemblies Completed.", 100), 100);

                log.Informantion(methodName, "Deploy Operation Successfully Completed.");
            }
            catch (Exception ex)
            {
                // Only the message text of the original exception is carried over; the wrapped
                // exception is not attached as InnerException.
                throw new Exception(string.Format("An error occured while trying to deploy language pack: {0}", ex.Message));
            }
            return result;
        }
        /// <summary>
        /// Copy the builded files into server installation folder.
        /// In Depth Method Description:
        /// 1- Copy the 1033 org server lang path to 1065.
        /// 2- Copy the working folder 1065 to 1065 org server lang path.
        /// 3- Fix office templates.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static bool DeployFiles(InstallationOptions context, string lang = "1065")
        {
            // Prepares the server '1065' folder without touching the GAC. It first copies server
            // 1033 into server 1065 so every file exists, then lays the working-folder 1065 build
            // output over it. It then rewrites the office templates for lang and, when that
            // succeeds, records LangPack.VERSION as installed for '1065'. Errors are rethrown as a
            // new Exception carrying only the message.
            bool result = false;
            string methodName = "Deploy";
            try
            {
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_DEPLOY);
                context.Dialogue.SetItem("");
                // A blank lang becomes '1065'. The copy sources and targets below always use
                // '1065'; only the template rewrite follows lang.
                lang = string.IsNullOrWhiteSpace(lang) ? "1065" : lang;

                string workingPath = GetWorkingFolder();
                log.Informantion(methodName, "Deploy Operation Starts. Language:'{0}', Path:'{1}'", lang, workingPath);

                #region Copy files from invariant culture 1033 to CRM server lang path 1065.
                string serverPath = GetServerLangPackPath();
                if (!DirectoryExists(serverPath))
                {
                    throw new Exception(string.Format("Server Language Pack Folder Not Found. We exected it at:'{0}'", serverPath));
                }
                context.Dialogue.SetMessage(ResourceStrings.STEP_COPY_FILES);
                // Text of an equivalent XCOPY command line, used only in the dialogue item, logs
                // and exception messages. The copy itself goes through FileSystemServices.XCopy
                // with silent and sub-folder flags.
                string cm1033 = string.Format(" \"{0}\" \"{1}\" /e/q/i/s/y", Path.Combine(serverPath, "1033\\*.*"), Path.Combine(serverPath, "1065\\*.*"));
                EnsureDirectoryExists(Path.Combine(serverPath, "1065"));
                log.Debug(methodName, "Copying files from invariant cuture (1033). XCOPY {0}", cm1033);

                context.Dialogue.SetItem(string.Format("XCOPY {0}", cm1033));
                string sourcepath = Path.Combine(serverPath, "1033\\*.*");
                string destinationPath = Path.Combine(serverPath, "1065\\");
                bool silent = true;
                bool subFolders = true;

                // The callback returns false only for an error that has no current file. An error
                // tied to a named file is logged as a warning and true is returned, so single-file
                // problems do not by themselves make the copy fail.
                result = FileSystemServices.XCopy(sourcepath, destinationPath, silent, subFolders, (x) =>
                {
                    switch (x.Status)
                    {
                        case FileSystemServices.XCopyContext.StatusCodes.Error:
                            if (string.IsNullOrEmpty(x.CurrentFile)) return false;

                            log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Start:
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Finished:
                            // PercentComplete is cast to int for the dialogue, while RaiseProgress
                            // receives it unchanged with the current file name.
                            context.Dialogue.SecondaryProgress = (int)x.PercentComplete;
                            context.RaiseProgress(string.Format("Copy File :{0}", x.CurrentFile), x.PercentComplete);
                            break;
                        default:
                            break;
                    }
                    return true;
                });

                // A false result throws; the timeout in the message is the class field, not a
                // limit the copy used.
                if (!result)
                {
                    log.Warning(methodName, "XCOP Command Failed. TimeOut:'{0}', Command:'{1}'", MAX_COPY_TIMEOUT, string.Format("XCOPY {0}", cm1033));
                    throw new Exception(string.Format("XCOPY Operation Failed. Command:'{0}', TimeOut:'{1}'. ", string.Format("XCOPY {0}", cm1033), MAX_COPY_TIMEOUT));
                }
                #endregion

                #region Copy files from working folder to CRM Server.
                // The working folder is created by GetWorkingFolder if absent, so this check only
                // fails if creation did not leave a directory.
                string languagePath = workingPath;
                if (!DirectoryExists(languagePath))
                {
                    throw new Exception(string.Format("Language Pack Folder Not Found. We exected it at:'{0}'", languagePath));
                }

                // Same command text pattern as the first copy, now from the working folder's
                // '1065' into the server '1065', so files from the build replace the 1033 copies
                // of the same name.
                cm1033 = string.Format(" \"{0}\" \"{1}\" /e/q/i/s/y", Path.Combine(languagePath, "1065\\*.*"), Path.Combine(serverPath, "1065\\*.*"));

                EnsureDirectoryExists(Path.Combine(serverPath, "1065"));

                log.Debug(methodName, "Copying files from working folder to server path. XCOPY {0}", cm1033);
                context.Dialogue.SetItem(string.Format("XCOPY {0}", cm1033));

                sourcepath = Path.Combine(languagePath, "1065\\*.*");
                destinationPath = Path.Combine(serverPath, "1065\\");
                silent = true;
                subFolders = true;

                result = FileSystemServices.XCopy(sourcepath, destinationPath, silent, subFolders, (x) =>
                {
                    switch (x.Status)
                    {
                        case FileSystemServices.XCopyContext.StatusCodes.Error:
                            if (string.IsNullOrEmpty(x.CurrentFile)) return false;

                            log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Start:
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Finished:
                            context.Dialogue.SecondaryProgress = (int)x.PercentComplete;
                            break;
                        default:
                            break;
                    }
                    return true;
                });
                if (!result)
                {
                    result = false;
                    log.Warning(methodName, "XCOP Command Failed. TimeOut:'{0}', Command:'{1}'", MAX_COPY_TIMEOUT, string.Format("XCOPY {0}", cm1033));
                    throw new Exception(string.Format("XCOPY Operation Failed. Command:'{0}', TimeOut:'{1}'. ", string.Format("XCOPY {0}", cm1033), MAX_COPY_TIMEOUT));
                }

                // Reaching this line means both copies returned true, so result depends on the
                // template rewrite alone. A missing DocumentTemplatesNames.xml makes it false and
                // the installed version is then not recorded.
                result = result && FixOfficeTemplateDocuments(GetServerLangPackPath(), lang);

                if (result)
                {
                    // The installed version is recorded for '1065' even when lang names another
                    // code.
                    Utility.SetLangPackInstalledVersion("1065", LangPack.VERSION.ToString());
                }

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_ASSEMBLY_DEPLOY_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_ASSEMBLY_DEPLOY_FAILED, 1, 2, 3));
                log.Informantion(methodName, "'Deploy Files' Successfully Completed.");
                #endregion

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("An error occured while trying to deploy language pack: {0}", ex.Message));
            }
            return result;
        }
        /// <summary>
        /// DeployFiles and DeploylAssemblies in a single pass: the same two copies into server
        /// '1065', the template rewrite for m_languageId, then verification skipping and GAC
        /// install for every '1065\bin\*.resources.dll'. The working folder comes from
        /// GetWorkingFolder. The return value is the template result, and a template failure is
        /// only a warning, so the assemblies are still installed.
        /// </summary>
        public static bool Deploy(InstallationOptions context, string m_RootPath, string m_languageId)
        {
            bool result = false;
            string methodName = "Deploy";
            try
            {
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_DEPLOY);
                context.Dialogue.SetItem("");

                // m_RootPath appears only in this log line.
                log.Informantion(methodName, "Deploy Operation Starts. Language:'{0}', Path:'{1}'", m_languageId, m_RootPath);

                #region Copy files from invariant culture 1033 to CRM server lang path 1065.
                string serverPath = GetServerLangPackPath();
                if (!DirectoryExists(serverPath))
                {
                    throw new Exception(string.Format("Server Language Pack Folder Not Found. We exected it at:'{0}'", serverPath));
                }
                context.Dialogue.SetMessage(ResourceStrings.STEP_COPY_FILES);
                string cm1033 = string.Format(" \"{0}\" \"{1}\" /e/q/i/s/y", Path.Combine(serverPath, "1033\\*.*"), Path.Combine(serverPath, "1065\\*.*"));
                EnsureDirectoryExists(Path.Combine(serverPath, "1065"));
                log.Debug(methodName, "Copying files from invariant cuture (1033). XCOPY {0}", cm1033);

                context.Dialogue.SetItem(string.Format("XCOPY {0}", cm1033));
                string sourcepath = Path.Combine(serverPath, "1033\\*.*");
                string destinationPath = Path.Combine(serverPath, "1065\\");
                bool silent = true;
                bool subFolders = true;

                result = FileSystemServices.XCopy(sourcepath, destinationPath, silent, subFolders, (x) =>
                {
                    switch (x.Status)
                    {
                        case FileSystemServices.XCopyContext.StatusCodes.Error:
                            if (string.IsNullOrEmpty(x.CurrentFile)) return false;

                            log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Start:
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Finished:
                            context.Dialogue.SecondaryProgress = (int)x.PercentComplete;
                            break;
                        default:
                            break;
                    }
                    return true;
                });

                if (!result)
                {
                    log.Warning(methodName, "XCOP Command Failed. TimeOut:'{0}', Command:'{1}'", MAX_COPY_TIMEOUT, string.Format("XCOPY {0}", cm1033));
                    throw new Exception(string.Format("XCOPY Operation Failed. Command:'{0}', TimeOut:'{1}'. ", string.Format("XCOPY {0}", cm1033), MAX_COPY_TIMEOUT));
                }
                #endregion

                #region Copy files from working folder to CRM Server then call the assemblies publish command.
                string fileName;
                int fileCounter;
                string[] assemblies;

                string languagePath = GetWorkingFolder();
                if (!DirectoryExists(languagePath))
                {
                    throw new Exception(string.Format("Language Pack Folder Not Found. We exected it at:'{0}'", languagePath));
                }

                // The working-folder copy uses '1065' in both paths, independent of m_languageId.
                cm1033 = string.Format(" \"{0}\" \"{1}\" /e/q/i/s/y", Path.Combine(languagePath, "1065\\*.*"), Path.Combine(serverPath, "1065\\*.*"));

                EnsureDirectoryExists(Path.Combine(serverPath, "1065"));

                log.Debug(methodName, "Copying files from working folder to server path. XCOPY {0}", cm1033);
                context.Dialogue.SetItem(string.Format("XCOPY {0}", cm1033));

                sourcepath = Path.Combine(languagePath, "1065\\*.*");
                destinationPath = Path.Combine(serverPath, "1065\\");
                silent = true;
                subFolders = true;

                result = FileSystemServices.XCopy(sourcepath, destinationPath, silent, subFolders, (x) =>
                {
                    switch (x.Status)
                    {
                        case FileSystemServices.XCopyContext.StatusCodes.Error:
                            if (string.IsNullOrEmpty(x.CurrentFile)) return false;

                            log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Start:
                            break;
                        case FileSystemServices.XCopyContext.StatusCodes.Finished:
                            context.Dialogue.SecondaryProgress = (int)x.PercentComplete;
                            break;
                        default:
                            break;
                    }
                    return true;
                });
                if (!result)
                {
                    result = false;
                    log.Warning(methodName, "XCOP Command Failed. TimeOut:'{0}', Command:'{1}'", MAX_COPY_TIMEOUT, string.Format("XCOPY {0}", cm1033));
                    throw new Exception(string.Format("XCOPY Operation Failed. Command:'{0}', TimeOut:'{1}'. ", string.Format("XCOPY {0}", cm1033), MAX_COPY_TIMEOUT));
                }

                string officeTemplates = Path.Combine(Path.Combine(serverPath, string.Format("{0}\\OfficeDocumentTemplates\\DocumentTemplatesNames.xml", m_languageId)));

                // The template rewrite runs before the assembly passes, and the 'copy files' step
                // result below reports its outcome.
                result = FixOfficeTemplateDocuments(serverPath, m_languageId);
                if (!result) log.Warning(methodName, "Failed to Fix Office Templates. ");

                context.Dialogue.SetMessage(ResourceStrings.STEP_ASSEMBLY_DEPLOY);

                context.Dialogue.AddStepResult(result, string.Format(ResourceStrings.STEP_COPY_FILES_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_COPY_FILES_FAILED, 1, 2, 3));
                assemblies = Directory.GetFiles(Path.Combine(serverPath, "1065\\bin"), "*.resources.dll");
                for (int i = 0; i < assemblies.Length; i++)
                {
                    fileName = assemblies[i];
                    log.Debug(methodName, "Assembly Signature Fixup. Assembly: {0}", fileName);

                    context.Dialogue.SetItem(fileName);

                    if (!Utility.VerficationSkippingAdd(fileName))
                        throw new Exception(string.Format("Assembly Singnature Failed. We failed to enable 'Verification Skipping' for assembly:'{0}'", fileName));

                }
                fileCounter = 0;
                assemblies = Directory.GetFiles(Path.Combine(serverPath, "1065\\bin"), "*.resources.dll");
                for (int i = 0; i < assemblies.Length; i++)
                {
                    fileName = assemblies[i];
                    log.Debug(methodName, "Assembly Signature Fixup. Assembly: {0}", fileName);

                    context.Dialogue.SetItem(fileName);
                    fileCounter++;
                    context.Dialogue.SecondaryProgress = (fileCounter * 100) / 5;

                    IPlatformServices s1 = GlobalInsance.Default.PlatformServices;
                    if (!s1.Gac.Install(fileName, true))
                        throw new Exception(string.Format("Failed to Install Assembly in GAC. Assemlby:'{0}'", fileName));

                    log.Debug(methodName, "Assembly Successfuly Installed in GAC: '{0}'", fileName);
                }
                #endregion

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_ASSEMBLY_DEPLOY_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_ASSEMBLY_DEPLOY_FAILED, 1, 2, 3));
                log.Informantion(methodName, "Deploy Operation Successfully Completed.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("An error occured while trying to deploy language pack: {0}", ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Full path of 'CrmTranslation.zip' in the server LangPacks folder, the file that the
        /// post-deploy methods write. It returns null when CRM is not installed, the folder is
        /// missing or the file does not exist.
        /// </summary>
        public static string GetLatestTranslationFileName()
        {
            return DirectoryExists(GetServerLangPackPath()) && File.Exists(Path.Combine(GetServerLangPackPath(), "CrmTranslation.zip")) ? Path.Combine(GetServerLangPackPath(), "CrmTranslation.zip") : null;
        }

        /// <summary>
        /// For an existing directory, adding a dummy '1.txt' and taking its parent yields the
        /// directory's own name even with a trailing separator, so 'C:\a\b\' gives 'b'. For any
        /// other path it returns the name of the parent folder, so 'C:\a\b\c.xml' gives 'b'.
        /// </summary>
        private static string GetFolderName(string path)
        {
            return Directory.Exists(path) ? Path.GetFileName(Path.GetDirectoryName(Path.Combine(path, "1.txt"))) : Path.GetFileName(Path.GetDirectoryName(path));
        }

        /// <summary>
        /// Last filter on a translated resource string. The two listed keys return en, the
        /// untranslated text; every other key returns fa unchanged. fileName is not consulted, so a
        /// listed key is overridden in every table.
        /// </summary>
        public static string TranslationFinalCheck(string fileName, string key, string en, string fa)
        {
            switch (key)
            {
                case "MenuItem_ToolTip_NewObject_Casing":
                    return en;

                case "Dialog_DepartGroups_Description_Casing":
                    return en;

                default:
                    break;
            }

            return fa;
        }
        /// <summary>
        /// Builds Satelite assemblies.
        /// </summary> 
        public static bool BuildAssemblyFiles(string lang, ExcelXmlFile xl, InstallationOptions context)
        {
            // Builds only the satellite assemblies. With xl null it takes the workbook from the
            // user archive, else the server's latest zip, else the embedded default. For each
            // known DLL it writes every key's worksheet value, after TranslationFinalCheck, into
            // the invariant assembly's first resource table and saves the result into the working
            // '{lang}\bin' folder. A DLL without an invariant assembly or without a worksheet is
            // skipped. Errors are logged and rethrown.
            string methodName = "Build";
            bool result = false;
            LangPack invariant = LangPack.Invariant;

            // lanId receives the parsed code from int.TryParse below and later becomes the
            // CultureInfo of each saved assembly, for example 1065.
            int lanId = 1;
            try
            {
                log.InfoFormat("Processing  Assemblies Starts...");
                lang = string.IsNullOrWhiteSpace(lang) ? "1065" : lang;
                // context.UserTranslationArchive.GetExcelXmlFile() is called twice, once to test
                // and once to use.
                if (xl == null)
                    xl = (context.UserTranslationArchive != null && context.UserTranslationArchive.GetExcelXmlFile() != null) ? context.UserTranslationArchive.GetExcelXmlFile() : (GetLatestTranslation() ?? GetDefaultTranslationExcelXml());
                if (xl == null || !xl.Validate(false))
                {
                    throw new Exception(string.Format("Invalid Translation File: {0}", xl.FileName));
                }
                // Accepted codes are numeric, at least four characters and not '1033'. '1065'
                // passes; '1033', '106', 'fa-IR' and '' fail. '0000' also fails, because
                // LangCodeToLangId returns 0 for it.
                if (string.IsNullOrEmpty(lang) || lang.Length < 4 || lang == InvariantLanguage || !int.TryParse(lang, out lanId) || LangCodeToLangId(lang) == 0)
                {
                    throw new InvalidOperationException(string.Format("Invalid language id. Language should be a 4 digit string and should not be '1033'. Lang:{0}", lang));
                }
                // Validate(false) runs a second time inside the branch to obtain the list. The
                // message shows the total count and the first missing entry.
                if (invariant.Validate(false).Count > 0)
                {
                    List<MissingFile> missingFiles = invariant.Validate(false);
                    if (missingFiles.Count > 0)
                    {
                        throw new InvalidOperationException(string.Format("Missing files. There are some missing files in 'Invariant Culture'. We need a valid invriat culture to be used in build process. \r\nMissing Count:'{0}', First missing file:'{1}'", missingFiles.Count, missingFiles[0]));
                    }
                }
                log.Informantion(methodName, "Invariant culture successfully loaded. Path:{0}", invariant.RootPath);

                // GetBinFolder already tries to create the folder. The create-and-recheck below
                // throws DirectoryNotFoundException only when the folder still does not exist.
                string binFolder = GetBinFolder(GetWorkingFolder(), lang);

                if (!Directory.Exists(binFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(binFolder);
                    }
                    catch
                    {
                    }
                }
                if (!Directory.Exists(binFolder))
                {
                    throw new DirectoryNotFoundException(binFolder);
                }
                context.Dialogue.SetMessage(ResourceStrings.STEP_PROCESSING_DLLS);
                foreach (KnownDllFiles file in KnownDllFiles.Map)
                {
                    context.Dialogue.SetItem(file.FileName);
                    context.Raise(null, x =>
                        {
                            x.Step = KnownSteps_Deprecated.ProcessingAssembly;
                            x.Option.DialogItem = file.FileName;
                        });

                    // The invariant assembly supplies the keys and the default values; the
                    // worksheet named by ExcelTableName supplies the translations.
                    ResourceAssemblyHelper ass = invariant.GetAssembyByFileName(file.FileName);
                    ResourceWorksheet ws = xl.GetResourceWorksheet(file.ExcelTableName, false);
                    string fileName = string.Empty;
                    log.Debug(methodName, "Processing resource assembly:'{0}", file.FileName);

                    if (ass != null && ws != null)
                    {
                        int stepCounter = 0;
                        // Only the first resource table is read and written. Dividing by total + 1
                        // keeps the bar below 100 and avoids dividing by zero: with 199 strings
                        // the last one shows 198*100/200 = 99.
                        int total = ass.ResourceTables[0].ResourceStrings.Count;
                        foreach (ResourceAssemblyHelper.ResourceString str in ass.ResourceTables[0].ResourceStrings)
                        {
                            ResourceWorksheet.ResourceRow r = ws.GetByKey(str.Key);
                            // When the key has no row or no cell for lang, the invariant value
                            // str.Value is kept, so every key is still written.
                            string val = r != null && r.GetLabelCell(lang) != null ? r.GetLabelCell(lang).Value : str.Value;

                            // The invariant value is passed as en and the chosen value as fa. A
                            // different return is logged with both values and replaces val.
                            string val2 = TranslationFinalCheck(file.ExcelTableName, str.Key, str.Value, val);
                            if (val2 != val)
                            {
                                log.WarnFormat("Translation changed by final check point. This means that the translation was not acceptable. Table: '{0}', Key: '{1}', Value: : '{2}', Replaced With : '{3}'", file.ExcelTableName, str.Key, val, val2);
                                val = val2;
                                log.WarnFormat("{0}", val);
                            }

                            // The chosen text is stored under the same key in the invariant
                            // assembly's table, which SaveAs below writes out as the satellite
                            // assembly.
                            ass.ResourceTables[0].AddResourceString(str.Key, val);

                            context.Dialogue.SecondaryProgress = (stepCounter * 100) / (total + 1);
                            // Tick values depend on the clock rather than a counter, so this
                            // raises external progress for roughly one string in eleven at random;
                            // the dialogue above is updated on every string.
                            if (DateTime.Now.Ticks % 11 == 0)
                                context.RaiseProgress(string.Format("Processing Assembly: '{0}'", Path.GetFileName(file.FileName)), (stepCounter * 100) / (total + 1));

                            stepCounter++;
                        }

                        // The satellite is saved with the target culture (from lanId, e.g. 1065)
                        // and is delay-signed. It carries the public key from Properties.Resources.crm unless
                        // DonotSignResourceAssemblies is set.
                        ass.SaveAs(x =>
                        {
                            x.Path = binFolder;
                            x.Culture = new CultureInfo(lanId);
                            x.DelaySign = true;
                            x.PublicToken = context.DonotSignResourceAssemblies ? null : Properties.Resources.crm;
                            // fileName is captured inside the SaveAs callback only so the log line
                            // below can show where the assembly was written.
                            fileName = Path.Combine(x.Path, x.FileName);
                        });


                        log.Informantion(methodName, "Resource Satelite Assembly Successfully Processed and Saved: '{0}' ", fileName);
                    }

                }//next file

                // The step is shown as successful whether or not some DLLs were skipped for lack
                // of an assembly or worksheet.
                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_PROCESSING_DLLS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PROCESSING_DLLS_FAILED, 1, 2, 3));

                context.RaiseProgress(string.Format("Satelite Assemblies Successfully Processed.", 100), 100);
                result = true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to 'Build Assemblies'. Error: {0}", ex.Message);
                throw;
            }

            return result;
        }
        /// <summary>
        /// Build Xmls (outputs files to 'working folder')
        /// Completes installation setp 2 (build).
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static LangPack BuildXmlFiles(InstallationOptions context)
        {
            // The workbook is picked the same way as in BuildAssemblyFiles: user archive first,
            // then the server's latest zip, then the embedded default. XML is then built for
            // '1065' against the cached Invariant pack with an empty root and no progress
            // callback, so progress goes to context.RaiseProgress.
            ExcelXmlFile xl = (context.UserTranslationArchive != null && context.UserTranslationArchive.GetExcelXmlFile() != null) ? context.UserTranslationArchive.GetExcelXmlFile() : (GetLatestTranslation() ?? GetDefaultTranslationExcelXml());
            if (xl == null) throw new InvalidProgramException("Failed to load 'Translation Excel File.'");

            return BuildXmlFiles(Invariant, xl, "1065", "", null, context);
        }
        /// <summary>
        /// Copies the invariant XML and newimport files into the working folder and loads them as a
        /// LangPack for lang. It then replaces each label found by object id, entity and column,
        /// and saves the XML, option-set and import files. The LangPack first built from lang and
        /// root is replaced by the one loaded from the working folder, so root does not affect the
        /// returned pack. Errors are logged and rethrown.
        /// </summary>
        public static LangPack BuildXmlFiles(LangPack invariant, ExcelXmlFile xl, string lang, string root, Func<string, int?, bool> reportProgress, InstallationOptions context)
        {
            LangPack result = new LangPack(lang, root);
            // The default callback forwards the message and percent to context.RaiseProgress and
            // always returns true.
            if (reportProgress == null) reportProgress = (x, y) => { context.RaiseProgress(null, x, y); return true; };

            if (xl == null)
            {
                log.WarnFormat("'ExcelXlmFile' Passed is NULL. We will default to latest/defalut translation.");
                xl = GetLatestTranslation() ?? GetDefaultTranslationExcelXml();
            }
            log.InfoFormat("Building Xml Files Starts. Using Translation '{0}'", xl.FileName);

            string methodName = "BuildXmlFiles";
            try
            {
                string folderName = GetXmlFolder(GetWorkingFolder(), lang);
                // The trailing separator is trimmed so that GetDirectoryName goes up one level.
                // '...\1033\sql\8\Metadata\xml\' becomes '...\1033\sql\8\Metadata', so the copy
                // below takes the whole Metadata folder.
                folderName = folderName.EndsWith("\\") ? folderName.Substring(0, folderName.Length - 1) : folderName;

                string folderSource = GetXmlFolder(invariant.RootPath, invariant.Language);
                folderSource = folderSource.EndsWith("\\") ? folderSource.Substring(0, folderSource.Length - 1) : folderSource;

                log.Debug(methodName, "Preparing destination Xml folder. Source Path: '{0}', Destination Path: '{1}'", folderSource, folderName);
                // EnsureDirectoryExists creates the invariant XML folder if it is absent, so the
                // copy is skipped only when that creation fails.
                if (EnsureDirectoryExists(folderSource))
                {
                    // For example, '...\LangPacks\1033\sql\8\Metadata\*.*' is copied into the
                    // working '...\1065\sql\8\Metadata', keeping the xml subfolder layout. XCopy's
                    // result is not checked; the count check below catches a short copy.
                    string sourcepath = Path.GetDirectoryName(folderSource) + "\\*.*";
                    string destinationPath = Path.GetDirectoryName(folderName);
                    bool silent = true;
                    bool subFolders = true;

                    FileSystemServices.XCopy(sourcepath, destinationPath, silent, subFolders, (x) =>
                    {
                        switch (x.Status)
                        {
                            case FileSystemServices.XCopyContext.StatusCodes.Error:
                                if (string.IsNullOrEmpty(x.CurrentFile)) return false;

                                log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                                break;
                            case FileSystemServices.XCopyContext.StatusCodes.Start:
                                break;
                            case FileSystemServices.XCopyContext.StatusCodes.Finished:
                                reportProgress.Invoke(string.Format("Creating: {0}", Path.GetFileName(x.CurrentFile)), x.PercentComplete);
                                break;
                            default:
                                break;
                        }
                        return true;
                    });
                }

                // When the invariant import folder is missing, GetAllImportFiles returns one empty
                // string, so this loop runs once and logs an error for it.
                string[] importFiles = GetAllImportFiles(invariant.RootPath, invariant.Language);
                foreach (string file in importFiles)
                {
                    try
                    {
                        string root2 = invariant.RootPath.EndsWith("\\") ? invariant.RootPath.Substring(0, invariant.RootPath.Length - 1) : invariant.RootPath;
                        string root3 = GetWorkingFolder().EndsWith("\\") ? GetWorkingFolder().Substring(0, GetWorkingFolder().Length - 1) : GetWorkingFolder();
                        // The path is lowercased before the invariant root is swapped for the
                        // working root (which keeps its own casing). Every occurrence of the
                        // invariant code is then replaced, so
                        // '...\langpacks\1033\sql\8\x\newimport.xml' becomes
                        // '<working>\1065\sql\8\x\newimport.xml'.
                        string newFileName = file.ToLowerInvariant().Replace(root2.ToLowerInvariant(), root3).Replace(invariant.Language, lang);
                        EnsureDirectoryExists(Path.GetDirectoryName(newFileName));
                        File.Copy(file, newFileName, true);
                        log.Informantion(methodName, "'Import File' Successfully Prepared. FileName:{0}", newFileName);
                    }
                    catch (Exception ex)
                    {
                        log.Error(methodName, "An error occured while trying to prepare 'newimport'. File:{0}, Error:{1}", file, ex.Message);
                    }
                }

                // The working XML folder must exist after the copy; otherwise the build stops with
                // DirectoryNotFoundException.
                if (!Directory.Exists(folderName))
                {
                    throw new DirectoryNotFoundException(folderName);
                }
                result = new LangPack(lang, GetWorkingFolder());
                // The working pack must hold as many XML files as the invariant pack lists. Any
                // shortfall from the copy surfaces here as InvalidProgramException with both
                // counts.
                if (result.GetXmlFiles(false).Count != invariant.XmlFiles.Count)
                {
                    throw new InvalidProgramException(string.Format("Invalid number of Xml Files. Expected:{0}, Actual:{1}", invariant.GetXmlFiles(false).Count(), result.GetXmlFiles(false).Count()));
                }

                log.Debug(methodName, "#{0} Xml files successfully loaded in target language pack.", result.GetXmlFiles(false).Count());

                XmlDictionary d = null;
                // The dictionary is built inside Utils.Run with progress sent to
                // SecondaryProgress; false, 240 and 5 are passed as given. d stays null if the
                // lambda never runs.
                Utility.Run(() =>
                {
                    d = result.GetDictionary(false);
                    return true;
                }, (a, b) => { context.Dialogue.SecondaryProgress = a; }, null, false, 240, 5);
                // Every entry is stamped with the target language code so that the saved XML
                // carries lang instead of the invariant code.
                foreach (XmlLookupEntry entry in d.GetAllEntries())
                {
                    if (entry.Item != null) entry.Item.LanguageCode = lang;
                    if (entry.ImportLabel != null) entry.ImportLabel.LanguageCode = lang;
                }

                // The LocalizedLabels worksheet drives the replacement. Without it the build
                // throws after the XML files have already been copied.
                LocalizedLabelsXmlWorksheet ws = xl.LocalizedLabels;
                List<LocalizedLabelsXmlWorksheet.LocalizedLabelRow> missedLabels = new List<LocalizedLabelsXmlWorksheet.LocalizedLabelRow>();
                if (ws != null)
                {
                    log.Debug(methodName, "#{0} labels selected for build process.", ws.Labels.Count);
                    int rowCount = 0;
                    foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow row in ws.Labels)
                    {
                        try
                        {
                            if (rowCount % 100 == 0)
                            {
                                reportProgress("Building Lables...", (rowCount * 100) / (ws.Labels.Count));
                            }
                            rowCount++;
                            string entityName = row.EntityNameCell == null ? null : row.EntityNameCell.Value;
                            string objectId = row.ObjectIdCell == null ? null : row.ObjectIdCell.Value;
                            string colName = row.ObjectColumnNameCell == null ? null : row.ObjectColumnNameCell.Value;
                            string label = row.GetLabelCell(lang) == null ? null : row.GetLabelCell(lang).Value;
                            string label1033 = row.GetLabelCell(InvariantLanguage) == null ? null : row.GetLabelCell(InvariantLanguage).Value;
                            // A blank target label falls back to the 1033 text. A row with an
                            // empty 1065 cell and 'Account' in 1033 therefore writes 'Account'.
                            label = string.IsNullOrWhiteSpace(label) ? label1033 : label;

                            Guid g;
                            // Rows whose object id is not a GUID are skipped with a warning; every
                            // other row goes through d.Replace.
                            if (Guid.TryParse(objectId, out g))
                            {
                                // Replace returns how many places were updated. Zero means no XML
                                // file holds that id, entity and column, and the row is added to
                                // missedLabels.
                                int count = d.Replace(g, entityName, colName, label);
                                if (count == 0)
                                {
                                    log.Debug(methodName, "Failed to update value. Id:'{0}', Entity:'{1}', Column:'{2}.", g, entityName, colName);
                                    missedLabels.Add(row);
                                }
                            }
                            else
                            {
                                log.Warning("", "Invalid object id :{0}", objectId);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(methodName, "An error occured while trying to build this label. Id:{0}, Err:{1}", row.ObjectIdCell == null ? "" : row.ObjectIdCell.Value, ex.Message);
                        }
                    }
                }
                else throw new Exception(string.Format("Invalid 'Localized Labels WorkSheet'. We failed to find the 'Localized Labels' worksheet in the 'Translation File'."));

                log.InfoFormat("Finished Building Labels. #{0} Lables Processed. #{1} Lables Missed (Not found in any of target Xml Files'.", ws.Labels.Count, missedLabels.Count);
                // The extra warning is logged only when more than 100 labels could not be placed.
                if (missedLabels.Count > 100)
                {
                    log.WarnFormat("Failed to replace '{0}' items in target Xml Files. Probably there is something wrong with build 'Dictionary'  or some of Xml Files are not correctly loaded.", missedLabels);
                }

                int step = 0;
                int totalSteps = result.GetXmlFiles(false).Count;
                // XML files are saved first, with progress per file, then option-set files and
                // import files without progress. All three lists come from the working pack.
                foreach (LangPackXmlFile file in result.GetXmlFiles(false))
                {
                    log.DebugFormat("Saving XmlFile: '{0}'", file.FileName);
                    reportProgress.Invoke(string.Format("Saving: {0}", Path.GetFileName(file.FileName)), (step * 100) / totalSteps);
                    step++;
                    file.Save();
                }
                foreach (XmlOptionSetFile file in result.GetOptionSetFiles(false))
                {
                    log.DebugFormat("Saving OptionSet XmlFile: '{0}'", file.FileName);
                    file.Save();
                }
                foreach (ImportExportFile file in result.GetImportFiles(false))
                {
                    log.DebugFormat("Saving Import XmlFile: '{0}'", file.FileName);
                    file.Save();
                }
                log.InfoFormat("'BuildXmlFiles Successfully Completed.'. #{0} files processed.", totalSteps);

                reportProgress.Invoke(string.Format("BuildXmlFiles Successfully Completed.", 100), 100);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to 'BuildXmlFiles'. Error: '{0}'", ex.Message);
                throw;
            }

            return result;
        }
        /// <summary>
        /// Builds the language pack:
        /// (1) Copies all zypped Xml files from 'xml\1033' to target language 'xml>{lang}>'
        /// (2) Reads all labels from 'LocalizedLabels' worksheet and updates target language Xml Files.
        /// (3) Overwrites existing target Xml Files.
        /// (Output is written in the sourceXmKlFolder)
        /// Completes installation setp 2 (build).
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="xl"></param>
        /// <returns></returns>
        public static LangPack Build(string lang, ExcelXmlFile xl, InstallationOptions context)
        {
            // The full build in one call. First it builds the satellite assemblies as in
            // BuildAssemblyFiles, but without TranslationFinalCheck and with the crm public key
            // always set and DelaySign left untouched. Then it builds the XML files as in
            // BuildXmlFiles and writes the workbook to the working folder as CrmTranslations.xml.
            // xl and lang are not defaulted here. Every exception is wrapped in a new Exception
            // that keeps the original as its inner exception.
            string methodName = "Build";
            LangPack result = null;
            LangPack invariant = LangPack.Invariant;

            int lanId = 1;
            try
            {
                if (xl == null || !xl.Validate(false))
                {
                    throw new Exception(string.Format("Invalid Translation File: {0}", xl.FileName));
                }
                // Same language rule as BuildAssemblyFiles: numeric, at least four characters, not
                // '1033' and not zero.
                if (string.IsNullOrEmpty(lang) || lang.Length < 4 || lang == InvariantLanguage || !int.TryParse(lang, out lanId) || LangCodeToLangId(lang) == 0)
                {
                    throw new InvalidOperationException(string.Format("Invalid language id. Language should be a 4 digit string and should not be '1033'. Lang:{0}", lang));
                }
                if (invariant.Validate(false).Count > 0)
                {
                    List<MissingFile> missingFiles = invariant.Validate(false);
                    if (missingFiles.Count > 0)
                    {
                        throw new InvalidOperationException(string.Format("Missing files. There are some missing files in 'Invariant Culture'. We need a valid invriat culture to be used in build process. \r\nMissing Count:'{0}', First missing file:'{1}'", missingFiles.Count, missingFiles[0]));
                    }
                }
                log.Informantion(methodName, "Invariant culture successfully loaded. Path:{0}", invariant.RootPath);

                #region Building Satelite Assemblies.
                string binFolder = GetBinFolder(GetWorkingFolder(), lang);

                if (!Directory.Exists(binFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(binFolder);
                    }
                    catch
                    {
                    }
                }
                if (!Directory.Exists(binFolder))
                {
                    throw new DirectoryNotFoundException(binFolder);
                }
                context.Dialogue.SetMessage(ResourceStrings.STEP_PROCESSING_DLLS);
                foreach (KnownDllFiles file in KnownDllFiles.Map)
                {
                    context.Dialogue.SetItem(file.FileName);
                    context.Raise(null, x =>
                    {
                        x.Step = KnownSteps_Deprecated.ProcessingAssembly;
                        x.Option.DialogItem = file.FileName;
                    });

                    ResourceAssemblyHelper ass = invariant.GetAssembyByFileName(file.FileName);
                    ResourceWorksheet rws = xl.GetResourceWorksheet(file.ExcelTableName, false);
                    string fileName = string.Empty;
                    log.Debug(methodName, "Processing resource assembly:'{0}", file.FileName);

                    if (ass != null && rws != null)
                    {
                        int stepCounter = 0;
                        int total = ass.ResourceTables[0].ResourceStrings.Count;
                        foreach (ResourceAssemblyHelper.ResourceString str in ass.ResourceTables[0].ResourceStrings)
                        {
                            ResourceWorksheet.ResourceRow r = rws.GetByKey(str.Key);
                            // A missing row or cell keeps the invariant value, so the saved
                            // assembly always has every key.
                            string val = r != null && r.GetLabelCell(lang) != null ? r.GetLabelCell(lang).Value : str.Value;
                            ass.ResourceTables[0].AddResourceString(str.Key, val);

                            context.Dialogue.SecondaryProgress = (stepCounter * 100) / (total + 1);

                            stepCounter++;
                        }

                        // Unlike BuildAssemblyFiles, the public key here does not depend on
                        // DonotSignResourceAssemblies.
                        ass.SaveAs(x =>
                        {
                            x.Path = binFolder;
                            x.Culture = new CultureInfo(lanId);
                            x.PublicToken = Properties.Resources.crm;
                            fileName = Path.Combine(x.Path, x.FileName);
                        });


                        log.Informantion(methodName, "Resource Satelite Assembly Successfully Processed and Saved: '{0}' ", fileName);
                    }


                }//next file

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_PROCESSING_DLLS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PROCESSING_DLLS_FAILED, 1, 2, 3));
                #endregion

                #region Building XmlFiles
                // The XML half begins here and follows the same copy, load, stamp and replace
                // sequence as BuildXmlFiles, with progress sent to the dialogue instead of a
                // callback.
                context.Dialogue.SetMessage(ResourceStrings.STEP_PROCESSING_XMLS);
                context.Dialogue.SecondaryProgress = 0;
                string folderName = GetXmlFolder(GetWorkingFolder(), lang);
                folderName = folderName.EndsWith("\\") ? folderName.Substring(0, folderName.Length - 1) : folderName;

                string folderSource = GetXmlFolder(invariant.RootPath, invariant.Language);
                folderSource = folderSource.EndsWith("\\") ? folderSource.Substring(0, folderSource.Length - 1) : folderSource;

                log.Debug(methodName, "Preparing destination Xml folder. Source Path: '{0}', Destination Path: '{1}'", folderSource, folderName);
                if (EnsureDirectoryExists(folderSource))
                {
                    context.Raise(null, x =>
                    {
                        x.Step = KnownSteps_Deprecated.ProcessingXmlFiles; x.Option.DialogItem = string.Format("XCOPY '{0}' to '{1}'", folderSource, folderName);
                    });

                    string sourcepath = Path.GetDirectoryName(folderSource) + "\\*.*";
                    string destinationPath = Path.GetDirectoryName(folderName);
                    bool silent = true;
                    bool subFolders = true;

                    FileSystemServices.XCopy(sourcepath, destinationPath, silent, subFolders, (x) =>
                    {
                        switch (x.Status)
                        {
                            case FileSystemServices.XCopyContext.StatusCodes.Error:
                                if (string.IsNullOrEmpty(x.CurrentFile)) return false;

                                log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                                break;
                            case FileSystemServices.XCopyContext.StatusCodes.Start:
                                break;
                            case FileSystemServices.XCopyContext.StatusCodes.Finished:
                                context.Dialogue.SecondaryProgress = (int)x.PercentComplete;
                                break;
                            default:
                                break;
                        }
                        return true;
                    });
                }

                // Import files are copied one by one with the same path rewrite as BuildXmlFiles.
                // A failing file is logged and the others continue.
                string[] importFiles = GetAllImportFiles(invariant.RootPath, invariant.Language);
                foreach (string file in importFiles)
                {
                    try
                    {
                        string root = invariant.RootPath.EndsWith("\\") ? invariant.RootPath.Substring(0, invariant.RootPath.Length - 1) : invariant.RootPath;
                        string root2 = GetWorkingFolder().EndsWith("\\") ? GetWorkingFolder().Substring(0, GetWorkingFolder().Length - 1) : GetWorkingFolder();
                        string newFileName = file.ToLowerInvariant().Replace(root.ToLowerInvariant(), root2).Replace(invariant.Language, lang);
                        EnsureDirectoryExists(Path.GetDirectoryName(newFileName));
                        File.Copy(file, newFileName, true);
                        log.Informantion(methodName, "'Import File' Successfully Prepared. FileName:{0}", newFileName);
                    }
                    catch (Exception ex)
                    {
                        log.Error(methodName, "An error occured while trying to prepare 'newimport'. File:{0}, Error:{1}", file, ex.Message);
                    }
                }

                if (!Directory.Exists(folderName))
                {
                    throw new DirectoryNotFoundException(folderName);
                }
                // The working pack must have the same number of XML files as the invariant pack
                // before labels are applied.
                result = new LangPack(lang, GetWorkingFolder());
                if (result.GetXmlFiles(false).Count != invariant.XmlFiles.Count)
                {
                    throw new InvalidProgramException(string.Format("Invalid number of Xml Files. Expected:{0}, Actual:{1}", invariant.GetXmlFiles(false).Count(), result.GetXmlFiles(false).Count()));
                }

                log.Debug(methodName, "#{0} Xml files successfully loaded in target language pack.", result.GetXmlFiles(false).Count());

                XmlDictionary d = null;
                Utility.Run(() =>
                {
                    d = result.GetDictionary(false);
                    return true;
                }, (x, y) => { context.Dialogue.SecondaryProgress = x; }, null, false, 240, 5);
                foreach (XmlLookupEntry entry in d.GetAllEntries())
                {
                    if (entry.Item != null) entry.Item.LanguageCode = lang;
                    if (entry.ImportLabel != null) entry.ImportLabel.LanguageCode = lang;
                }
                log.InfoFormat("Translation Dictionary Successfully Loaded.");

                LocalizedLabelsXmlWorksheet ws = xl.LocalizedLabels;
                List<LocalizedLabelsXmlWorksheet.LocalizedLabelRow> missedLabels = new List<LocalizedLabelsXmlWorksheet.LocalizedLabelRow>();
                if (ws != null)
                {
                    log.Debug(methodName, "#{0} labels selected for build process.", ws.Labels.Count);
                    int rowCount = 0;
                    foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow row in ws.Labels)
                    {
                        try
                        {
                            if (rowCount % 100 == 0)
                            {
                                context.Dialogue.SecondaryProgress = (rowCount * 100) / (ws.Labels.Count);
                            }
                            rowCount++;
                            string entityName = row.EntityNameCell == null ? null : row.EntityNameCell.Value;
                            string objectId = row.ObjectIdCell == null ? null : row.ObjectIdCell.Value;
                            string colName = row.ObjectColumnNameCell == null ? null : row.ObjectColumnNameCell.Value;
                            string label = row.GetLabelCell(lang) == null ? null : row.GetLabelCell(lang).Value;
                            string label1033 = row.GetLabelCell(InvariantLanguage) == null ? null : row.GetLabelCell(InvariantLanguage).Value;
                            label = string.IsNullOrWhiteSpace(label) ? label1033 : label;

                            Guid g;
                            if (Guid.TryParse(objectId, out g))
                            {
                                // The replace count is not checked here, so unplaced labels are
                                // not collected or reported.
                                d.Replace(g, entityName, colName, label);
                            }
                            else
                            {
                                log.Warning("", "Invalid object id :{0}", objectId);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(methodName, "An error occured while trying to build this label. Id:{0}, Err:{1}", row.ObjectIdCell == null ? "" : row.ObjectIdCell.Value, ex.Message);
                        }
                    }
                }
                else throw new Exception(string.Format("Invalid 'Localized Labels WorkSheet'. We failed to find the 'Localized Labels' worksheet in the 'Translation File'."));

                // Each saved file raises progress 0 with its name, so listeners see which file is
                // being written rather than a percentage.
                foreach (LangPackXmlFile file in result.GetXmlFiles(false))
                {
                    context.Dialogue.SetItem(file.FileName);
                    context.RaiseProgress(string.Format("Saving : {0}", Path.GetFileName(file.FileName)), 0);
                    file.Save();
                }
                foreach (XmlOptionSetFile file in result.GetOptionSetFiles(false))
                    file.Save();
                foreach (ImportExportFile file in result.GetImportFiles(false))
                    file.Save();

                // An existing CrmTranslations.xml is deleted first, with errors ignored. If the
                // file is still there afterwards, the workbook is not saved and only a warning is
                // logged.
                string xlFile = Path.Combine(GetWorkingFolder(), CrmTranslationFileName);
                if (File.Exists(xlFile))
                {
                    try
                    {
                        File.Delete(xlFile);
                    }
                    catch
                    {
                    }
                }
                if (File.Exists(xlFile)) log.Warning(methodName, "Failed to overwrite existing translation file. We won't be able to copy the latest translation to target folder.");
                else
                {
                    xl.Save(xlFile);
                }

                #endregion

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_PROCESSING_XMLS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_PROCESSING_XMLS_FAILED, 1, 2, 3));
                log.InfoFormat("XmlFiles Successfully Built.");
                context.RaiseProgress("Building XmlFiles Successfully Completed.", 100);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while trying to build language pack.", ex);
            }
            return result;
        }
        /// <summary>
        /// Builds the language pack:
        /// (1) Copies all zypped Xml files from 'xml\1033' to target language 'xml>{lang}>'
        /// (2) Reads all labels from 'LocalizedLabels' worksheet and updates target language Xml Files.
        /// (3) Overwrites existing target Xml Files.
        /// (Output is written in the sourceXmKlFolder)
        /// Completes installation setp 2 (build).
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static LangPack Build(string lang, string translationFile, InstallationOptions context)
        {
            // Opens the workbook from translationFile, or from GetLatestTranslationFileName when
            // it is blank, then validates it and lang and hands both to the other Build overload.
            // An error while opening is logged and turns into an 'Invalid Translation File'
            // exception. All exceptions are wrapped again, so the other overload's wrapper ends up
            // nested inside this one.
            string methodName = "Build";
            LangPack result = null;
            LangPack invariant = LangPack.Invariant;

            int lanId = 1;
            try
            {
                if (string.IsNullOrWhiteSpace(translationFile)) translationFile = GetLatestTranslationFileName();

                log.Informantion(methodName, "Building Language Pack Starts. Translation File:{0}", translationFile);

                ExcelXmlFile xl = null;
                try
                {
                    log.Debug(methodName, "Trying to open 'Translation File' from:{0}", translationFile);
                    xl = new ExcelXmlFile();
                    xl.Open(translationFile);
                }
                catch (Exception err)
                {
                    xl = null;
                    log.Error(methodName, "An error occured while trying top open the latest translation at:'{0}', Error:", translationFile, err.Message);
                }
                // xl is null here after a failed open, so an open error and a validation failure
                // give the same message.
                if (xl == null || !xl.Validate(false))
                {
                    throw new Exception(string.Format("Invalid Translation File: {0}", translationFile));
                }
                if (string.IsNullOrEmpty(lang) || lang.Length < 4 || lang == InvariantLanguage || !int.TryParse(lang, out lanId) || LangCodeToLangId(lang) == 0)
                {
                    throw new InvalidOperationException(string.Format("Invalid language id. Language should be a 4 digit string and should not be '1033'. Lang:{0}", lang));
                }
                // lang is checked in this method and checked again in the called overload.
                result = Build(lang, xl, context);

            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while trying to build language pack.", ex);
            }
            return result;
        }

        /// <summary>
        /// Runs only the template rewrite against the server LangPacks folder for m_languageId. A
        /// missing server folder throws a wrapped Exception; a missing template file just returns
        /// false with a warning.
        /// </summary>
        public static bool PostDeployFixOfficeTemplates(InstallationOptions context, string m_languageId = "1065")
        {
            bool result = false;
            string methodName = "Deploy";
            try
            {
                string serverPath = GetServerLangPackPath();
                if (!DirectoryExists(serverPath))
                {
                    throw new Exception(string.Format("Server Language Pack Folder Not Found. We exected it at:'{0}'", serverPath));
                }

                string officeTemplates = Path.Combine(Path.Combine(serverPath, string.Format("{0}\\OfficeDocumentTemplates\\DocumentTemplatesNames.xml", m_languageId)));
                result = FixOfficeTemplateDocuments(serverPath, m_languageId);
                if (!result) log.Warning(methodName, "Failed to Fix Office Templates. ");
                else
                    log.Informantion(methodName, "OfficeTemplates Successfully Fixed.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("An error occured while trying to 'FixOfficeTemplates' {0}", ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Records version (LangPack.VERSION when null) as installed for language and reads it
        /// back. A mismatch throws, so the method returns true or throws.
        /// </summary>
        public static bool PostDeploy_UpdateLangPackVersion(InstallationOptions context, string language = "1065", Version version = null)
        {
            bool result = false;
            string methodName = "PostDeploy)UpdateLangPackVersion";
            try
            {
                ICrmModuleUtils Utils = m_Utils;
                DeployOptions options = context.DeployOptions;
                CRMUtility u = CRMUtility.Instance;

                version = version ?? LangPack.VERSION;

                context.Dialogue.SetMessage(ResourceStrings.OPERATION_PROVISION);
                log.Informantion(methodName, "Post Deploy Operation Starts");
                log.Debug(methodName, "Updating LangPack Version in Registry. Version:'{0}' ", version.ToString());

                u.SetLangPackInstalledVersion(language, version.ToString());
                // The check compares the stored text with version.ToString(), the same rule as in
                // PostDeploy.
                result = u.GetLangPackInstalledVersion(language) == version.ToString();
                if (!result) { throw new Exception(string.Format("Failed to Update LangPack Version in Registry. Probably this is because of some permissiong issued. ", version.ToString())); }
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            log.Returns(result, methodName);
            return result;
        }
        /// <summary>
        /// Writes each entry of the archive's static folder to the same relative path under the CRM
        /// installation's 'CRMWeb' folder. Existing files are overwritten using the entry's own
        /// encoding. Entries that resolve outside that folder, or whose directory cannot be
        /// created, are logged and skipped. The returned value is true when at least one file was
        /// written.
        /// </summary>
        public static bool PostDeploy_StaticFiles(InstallationOptions context, TranslationZipFile archive)
        {
            bool result = false;
            // The archive falls back to the server's CrmTranslation.zip and then the embedded
            // default. The line below switches to the embedded default again when the chosen
            // archive has no static-folder entries.
            archive = archive ?? GetLatestTranslationZip() ?? GetDefaultTranslationZip();
            if (archive.GetSaticFolderFiles().Count == 0) archive = GetDefaultTranslationZip();
            string methodName = "PostDeploy_StaticFiles";
            if (archive == null)
            {
                log.Warning(methodName, "Translation Archive is not set. 'Static Files' will be skipped.");
            }
            else
            {
                List<TranslationZipFile.TranslationEntry> entries = archive.GetSaticFolderFiles();
                int successCount = 0;
                // An empty entry list only logs a warning. The loop then does nothing, and both
                // result assignments after it give false.
                if (entries.Count == 0)
                {
                    log.WarnFormat("'Static Files Not Found.'. Archive doesnot contain '_static' folder. We are not able to fix static files.");
                    result = false;
                }

                foreach (TranslationZipFile.TranslationEntry e in entries)
                {
                    string relativePath = e.FullName;
                    // The web root is read again for every entry. Entry names are relative paths
                    // such as 'isv\x.js' below it.
                    string root = Utility.GetCRMInstallationPath() + "\\CRMWeb\\";
                    string file = Path.Combine(root, relativePath);

                    result = true;
                    try
                    {
                        context.RaiseProgress(string.Format("Static File: {0}", file), (successCount * 100) / entries.Count);

                        // An entry named '..\web.config' resolves above CRMWeb, fails this test
                        // and is skipped without being written or counted.
                        if (!IsPathInsideFolder(root, file))
                        {
                            log.ErrorFormat("Static file path is outside of the web folder: '{0}'", relativePath);
                            continue;
                        }

                        // DirectoryExists with create = true makes any missing folders on the way
                        // to the file; when that fails the entry is skipped.
                        if (!DirectoryExists(Path.GetDirectoryName(file), true))
                        {
                            log.ErrorFormat("Failed to create directory: '{0}'", Path.GetDirectoryName(file));
                            continue;
                        }
                        // append = false overwrites the file, written in e.FileEncoding. An
                        // exception here is caught below, logged, and the entry is not counted.
                        StreamWriter w = new StreamWriter(file, false, e.FileEncoding);
                        w.Write(e.GetContentString());
                        w.Flush();
                        w.Close();
                        log.DebugFormat("Static File Successfully Saved: {0}", file);
                        successCount++;
                    }
                    catch (Exception ex)
                    {
                        log.Error(methodName, "An error occured while trying to copy static file: '{0}', Error:'{1}'", file, ex.Message);

                        result = false;
                    }
                }
                // This first value only chooses the log line: it is true only when every entry was
                // written. With 3 of 4 written it logs '#1 of #4 Static Files Failed'.
                result = entries.Count > 0 && successCount == entries.Count;
                context.RaiseProgress(string.Format("Static Files Completed.", 100), 100);

                if (result)
                {
                    log.InfoFormat("#{0} of #{1} Static Files Successfully Copied.", successCount, entries.Count);
                }
                else
                {
                    log.WarnFormat("#{0} of #{1} Static Files Failed", entries.Count - successCount, entries.Count);
                }

                // The returned value is true when at least one file was written, so the 3-of-4
                // case above still returns true.
                result = entries.Count > 0 && successCount > 0;
            }

            return result;
        }

        /// <summary>
        /// Both paths are made absolute, so '..' segments collapse before the comparison. A
        /// separator is added to the folder so that a sibling such as 'CRMWeb2\a.js' is not counted
        /// as inside 'CRMWeb'. Case is ignored, and the folder path itself without a file does not
        /// count as inside.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #region Utils and Sub Routines
        /// <summary>
        /// Gets the a timestamped default filename for translation Archive. FAarsi Month Names.
        /// </summary>
        /// <returns></returns>
        public static string GetNowVersion()
        {
            // Builds the archive name from the current local time in the Persian calendar, for a
            // name sorted by year, month, day, hour, minute and second.
            PersianCalendar pc = new PersianCalendar();
            DateTime d = DateTime.Now;
            // Year is padded to four digits and the other parts to two, with hours in 24-hour
            // form. The result has the shape 'CrmTranslation[yyyy-MM-dd HH-mm-ss].zip'.
            return string.Format("CrmTranslation[{0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}].zip", pc.GetYear(d), pc.GetMonth(d), pc.GetDayOfMonth(d), pc.GetHour(d), pc.GetMinute(d), pc.GetSecond(d));

        }

        /// <summary>
        /// fixes the Office Templates in target server.
        /// </summary>
        /// <param name="serverLangPath">The expected server root path: normally ('c:\program files\Microsoft Dynamic CRM\')</param>
        /// <param name="language">The target culture (normally 0x1065)</param>
        /// <returns></returns>
        public static bool FixOfficeTemplateDocuments(string serverLangPath, string language)
        {
            // Reads '{language}\OfficeDocumentTemplates\DocumentTemplatesNames.xml' under
            // serverLangPath as UTF-8, replaces each '-1033-' with '-{language}-' (for example
            // '-1065-') and writes the file back. Callers pass the server LangPacks folder. A
            // missing file returns false without error; a read or write failure is logged and
            // returns false. A second run finds no '-1033-' left and writes back the same text.
            bool result = false;
            string methodName = "FixOfficeTemplateDocuments";
            try
            {
                string officeTemplates = Path.Combine(Path.Combine(serverLangPath, string.Format("{0}\\OfficeDocumentTemplates\\DocumentTemplatesNames.xml", language)));
                log.Debug(methodName, "Trying to 'Fix Office Templates' in: '{0}' ", officeTemplates);
                if (File.Exists(officeTemplates))
                {
                    string contents = File.ReadAllText(officeTemplates, Encoding.UTF8);
                    contents = contents.Replace("-1033-", string.Format("-{0}-", language));
                    File.WriteAllText(officeTemplates, contents, Encoding.UTF8);
                    result = true;
                    log.Informantion(methodName, "Office Templates Successfully Fixed.", officeTemplates);

                }
            }
            catch (Exception err)
            {
                log.Error(methodName, "An error occured while trying to 'Fix Office Templates'. Error: '{0}'", err.Message);
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Returns the CRM installation path from the globally registered ICrmModuleUtils, without
        /// 'LangPacks' appended.
        /// </summary>
        public static string GetDefaultLangPackPath()
        {
            string langPath = GlobalContext.GetService<ICrmModuleUtils>().GetCRMInstallationPath();

            return langPath;
        }
        /// <summary>
        /// Gets the latest translation in the default location.
        /// (Empty string in no translation file was found.)
        /// </summary>
        /// <returns></returns>
        public static ExcelXmlFile GetLatestTranslation()
        {
            // Returns the workbook inside GetLatestTranslationZip's archive. That archive already
            // falls back to the embedded default. The result is null when no archive opens or
            // anything throws.
            ExcelXmlFile xl = null;
            try
            {
                TranslationZipFile archive = GetLatestTranslationZip();
                if (archive != null)
                {
                    xl = archive.GetExcelXmlFile();
                }
            }
            catch (Exception)
            {
            }
            return xl;
        }

        /// <summary>
        /// Plain integer parse: '1065' gives 1065, while 'abc', '' or null give 0. Negative text
        /// such as '-1' parses as -1, which the language checks above do not reject on this basis.
        /// </summary>
        public static int LangCodeToLangId(string code)
        {
            int r = 0;
            return int.TryParse(code, out r) ? r : 0;
        }
        /// <summary>
        /// If directory is not exists tries to create it.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>Returns true if the path contains a valid existing directory.</returns>
        public static bool EnsureDirectoryExists(string path)
        {
            // Any exception from the check or the creation is swallowed, and the method returns
            // false.
            bool r = false;
            try
            {
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                r = Directory.Exists(path);
            }
            catch
            {
            }
            return r;
        }
        /// <summary>
        /// Prefers 'DefaultTranslations.xml' in the server LangPacks folder, then the one in the
        /// source LangPacks folder. It returns an empty string when neither exists.
        /// GetSourceLangPath may create the source folder as a side effect.
        /// </summary>
        public static string GetDefaultrmTranslationFileName()
        {
            string svrPath = DirectoryExists(GetServerLangPackPath()) && File.Exists(Path.Combine(GetServerLangPackPath(), "DefaultTranslations.xml")) ? Path.Combine(GetServerLangPackPath(), "DefaultTranslations.xml") : string.Empty;
            string srcPath = DirectoryExists(GetSourceLangPath()) && File.Exists(Path.Combine(GetSourceLangPath(), "DefaultTranslations.xml")) ? Path.Combine(GetSourceLangPath(), "DefaultTranslations.xml") : string.Empty;

            return string.IsNullOrWhiteSpace(svrPath) ? srcPath : svrPath;
        }

        public static string[] GetAllImportFiles(string langPackPath, string langCode)
        {
            // When the import folder does not exist, this one-element array containing an empty
            // string is returned instead of an empty array.
            string[] result = new string[] { "" };
            langPackPath = !string.IsNullOrWhiteSpace(langPackPath) ? langPackPath :
                !string.IsNullOrWhiteSpace(CrmModuleUtils.Instance.GetCRMInstallationPath()) ?
                    Path.Combine(CrmModuleUtils.Instance.GetCRMInstallationPath(), UtilsEx.LangPackFolderName) : null;

            langCode = string.IsNullOrWhiteSpace(langCode) ? UtilsEx.InvariantLanguage : langCode;
            // Blank langPackPath falls back to the CRM installation's LangPacks folder and blank
            // langCode to '1033'. The default import folder is '{langCode}\sql\8', searched
            // recursively for '*newimport.xml'.
            string importPath = Path.Combine(langPackPath, string.Format("{0}\\sql\\8",langCode.Trim()));
            // The folder layout is decided from the server folder, not from langPackPath. When
            // that layout test holds, '{langCode}\xrm\sql\9' is searched instead.
            if (IsCrm2019())
                importPath = Path.Combine(langPackPath, string.Format("{0}\\xrm\\sql\\9", langCode.Trim()));
            if (Directory.Exists(importPath))
                result = Directory.GetFiles(importPath, "*newimport.xml", SearchOption.AllDirectories);

            return result;
        }

        /// <summary>
        /// Fills the server and working candidate paths on file and returns the first one that
        /// exists, or an empty string. XML candidates lie in the 1033 metadata XML folder under the
        /// working folder or the server LangPacks folder. DLL candidates lie in the working
        /// '1033\bin' folder or the CRM 'server\bin' folder. Without an explicit preference, the
        /// server copy is tried first only for an invariant-language file.
        /// </summary>
        public static string TryLocateMissingFile(MissingFile file, bool? preferServerLocation = null)
        {
            string result = string.Empty;
            string correctRoot1033 = InvariantLanguage;

            if (file.Type == LangPackFileTypes.Xml)
            {
                string fileName = Path.GetFileName(file.Path);
                // Each candidate base becomes an empty string when its root or XML folder is
                // missing. Combining that with the file name leaves a bare name, whose empty
                // directory makes DirectoryExists false, so such a candidate is never returned.
                string workingPath = string.IsNullOrEmpty(GetWorkingFolder()) || !Directory.Exists(GetWorkingFolder()) ? string.Empty : (string.IsNullOrEmpty(GetXmlFolder(GetWorkingFolder(), correctRoot1033)) || !Directory.Exists(GetXmlFolder(GetWorkingFolder(), correctRoot1033))) ? string.Empty : GetXmlFolder(GetWorkingFolder(), correctRoot1033);
                string serverPath = string.IsNullOrEmpty(GetServerLangPackPath()) || !Directory.Exists(GetServerLangPackPath()) ? string.Empty : (string.IsNullOrEmpty(GetXmlFolder(GetServerLangPackPath(), correctRoot1033)) || !Directory.Exists(GetXmlFolder(GetServerLangPackPath(), correctRoot1033))) ? string.Empty : GetXmlFolder(GetServerLangPackPath(), correctRoot1033);

                file.SeverPath = Path.Combine(serverPath, fileName);
                file.WorkingPath = Path.Combine(workingPath, fileName);

            }
            else if (file.Type == LangPackFileTypes.Dll)
            {
                string fileName = Path.GetFileName(file.Path);
                string workingPath = GetBinFolder(GetWorkingFolder(), correctRoot1033);
                // The server DLL candidate is taken from the CRM installation's 'server\bin'
                // folder rather than a LangPacks folder.
                string serverPath = string.IsNullOrEmpty(Utility.GetCRMInstallationPath()) || !Directory.Exists(Utility.GetCRMInstallationPath()) ? string.Empty : Path.Combine(Utility.GetCRMInstallationPath(), "server\\bin");

                file.SeverPath = Path.Combine(serverPath, fileName);
                file.WorkingPath = Path.Combine(workingPath, fileName);
            }

            preferServerLocation = preferServerLocation ?? file.LanguageId == InvariantLanguage;

            // For a '1033' file with both candidates present, the server path wins. For a '1065'
            // file, the working path is tried first and the server path second.
            if (preferServerLocation.Value)
                result = DirectoryExists(Path.GetDirectoryName(file.SeverPath)) && File.Exists(file.SeverPath) ? file.SeverPath : (DirectoryExists(Path.GetDirectoryName(file.WorkingPath)) && File.Exists(file.WorkingPath)) ? file.WorkingPath : string.Empty;
            else result = DirectoryExists(Path.GetDirectoryName(file.WorkingPath)) && File.Exists(file.WorkingPath) ? file.WorkingPath : DirectoryExists(Path.GetDirectoryName(file.SeverPath)) && File.Exists(file.SeverPath) ? file.SeverPath : string.Empty;

            return result;
        }
        /// <summary>
        /// Tries to Copy missing files from 'Server Path' to 'languagePath'
        /// </summary>
        /// <param name="path"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public static List<MissingFile> ValidatePath(string path, string languageId, bool tryResolve, bool? preferServerPath = null, bool forceDllUpdate = false)
        {
            // Checks path for every name in XmlFileNames in its '{languageId}' XML folder and for
            // the five DLLs in its bin folder, creating the folders if it can. With tryResolve, a
            // missing file is copied from the location TryLocateMissingFile finds. Whatever is
            // still absent afterwards is returned as a MissingFile, so an empty list means the
            // folder is complete. forceDllUpdate copies every DLL again even when present.
            List<MissingFile> result = new List<MissingFile>();

            // The expected XML names come from the cached invariant listing, so a folder is judged
            // against the file set found on the server or in the source folder.
            string[] fileNames = XmlFileNames;
            string folder = GetXmlFolder(path, languageId);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                try { Directory.CreateDirectory(folder); }
                catch { }
            }
            foreach (string fileName in fileNames)
            {
                string fileName2 = Path.Combine(folder, fileName);
                if (!File.Exists(fileName2))
                {
                    MissingFile f = new MissingFile(fileName2, LangPackFileTypes.Xml, languageId);
                    string f2 = tryResolve ? TryLocateMissingFile(f) : null;
                    if (!string.IsNullOrEmpty(f2) && File.Exists(f2) && Directory.Exists(folder))
                    {
                        // The XML copy does not overwrite and is not guarded, so an exception here
                        // propagates to the caller. The DLL copy below ignores its own errors.
                        File.Copy(f2, fileName2);
                    }

                    if (!File.Exists(fileName2)) result.Add(f);
                }
            }

            folder = GetBinFolder(path, languageId);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                try { Directory.CreateDirectory(folder); }
                catch { }
            }
            foreach (string fileName in _DllFileNames)
            {
                // When the bin folder cannot be used, fileName2 is the bare DLL name. Such an
                // entry is always reported as missing because the folder check below fails.
                string fileName2 = !string.IsNullOrEmpty(GetBinFolder(path, languageId)) && Directory.Exists(GetBinFolder(path, languageId)) ? Path.Combine(GetBinFolder(path, languageId), fileName) : fileName;
                // With forceDllUpdate every DLL goes through resolve and copy. A DLL is reported
                // only if it is still absent afterwards.
                if (!Directory.Exists(folder) || !File.Exists(fileName2) || forceDllUpdate)
                {
                    MissingFile f = new MissingFile(fileName2, LangPackFileTypes.Dll, languageId);
                    string f2 = tryResolve ? TryLocateMissingFile(f, preferServerPath) : null;

                    if (!string.IsNullOrEmpty(f2) && File.Exists(f2) && Directory.Exists(Path.GetDirectoryName(fileName2)))
                    {
                        try
                        {
                            File.Copy(f2, fileName2, true);
                        }
                        catch { }
                    }

                    if (!Directory.Exists(folder) || !File.Exists(fileName2))
                    {
                        result.Add(f);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The folder layout decides, not a version number: the result is true when
        /// '1033\Xrm\sql\9' exists under the server LangPacks folder. Each call checks the file
        /// system, and GetXmlFolder and GetAllImportFiles call it every time.
        /// </summary>
        public static bool IsCrm2019()
        {
            var pathx = GetServerLangPackPath();
            return Directory.Exists(pathx + "\\1033\\Xrm\\sql\\9");
        }

        /// <summary>
        /// For path 'C:\P\LangPacks\' and language '1065' the result is
        /// 'C:\P\LangPacks\1065\sql\8\Metadata\xml\', or '...\1065\xrm\sql\9\Metadata\xml\' in the
        /// newer layout. The trailing separator is always present, and language must not be null
        /// because of Trim.
        /// </summary>
        public static string GetXmlFolder(string path, string language)
        {
            if (IsCrm2019())
            {
              return Path.Combine(path, string.Format("{0}\\xrm\\sql\\9\\Metadata\\xml\\", language.Trim()));
            }
            else
            {
                string folder = Path.Combine(path, string.Format("{0}\\sql\\8\\Metadata\\xml\\", language.Trim()));
                return folder;
            }
        }

        /// <summary>
        /// Blank or null paths give false without touching the disk. With create set, a missing
        /// directory is created and errors are ignored; the final answer always comes from a fresh
        /// existence check.
        /// </summary>
        public static bool DirectoryExists(string path, bool create = false)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                if (!Directory.Exists(path) && create)
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch { }
                }
            }
            return !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);
        }

        /// <summary>
        /// Lists the invariant XML file names (names only, not paths). They are read once and
        /// cached in _xmlFiles for the life of the process.
        /// </summary>
        public static string[] XmlFileNames
        {
            get
            {
                if (_xmlFiles == null)
                {
                    _xmlFiles = new List<string>();
                    // The server's 1033 XML folder is preferred, then the same folder under the
                    // source path. When neither exists, path is null and the list stays empty.
                    string path = DirectoryExists(GetServerLangPackPath()) && DirectoryExists(GetXmlFolder(GetServerLangPackPath(), InvariantLanguage)) ? GetXmlFolder(GetServerLangPackPath(), InvariantLanguage) : (DirectoryExists(GetSourceLangPath()) && DirectoryExists(GetXmlFolder(GetSourceLangPath(), InvariantLanguage))) ? GetXmlFolder(GetSourceLangPath(), InvariantLanguage) : null;

                    if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        _xmlFiles = new List<string>();
                        string[] files = Directory.GetFiles(path, "*.xml");
                        _xmlFiles.AddRange(files);
                    }
                    // With fewer than 10 files the server folder is read again when CRM is
                    // installed. An empty result is still cached and returned as an empty array.
                    if (_xmlFiles == null || _xmlFiles.Count < 10)
                    {
                        path = string.IsNullOrEmpty(GetServerLangPackPath()) || !Directory.Exists(GetServerLangPackPath()) ? null : GetXmlFolder(GetServerLangPackPath(), InvariantLanguage);
                        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                        {
                            _xmlFiles = new List<string>();
                            string[] files = Directory.GetFiles(path, "*.xml");
                            _xmlFiles.AddRange(files);
                        }
                    }
                }
                // Only file names are returned, so ValidatePath can look for each name in another
                // language's folder.
                return _xmlFiles.Select(x => Path.GetFileName(x)).ToList().ToArray();
            }
        }

        /// <summary>
        /// Gets the working folder= '%appData%\Alvirex.CRM\LangPacks'
        /// </summary>
        /// <returns></returns>
        public static string GetWorkingFolder()
        {
            // Returns ApplicationData plus 'Alvirex.CRM\LangPacks\', with a trailing separator
            // that several callers trim. The folder is created on every call if missing; unlike
            // GetSourceLangPath, creation errors propagate.
            string r = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alvirex.CRM\\LangPacks\\");
            if (!Directory.Exists(r))
            {
                Directory.CreateDirectory(r);
            }
            return r;
        }

        public static string GetTranslationArchivePath()
        {
            return Utility.GetTranslationArchivePath();
        }

        /// <summary>
        /// Returns null when CRM is not installed; otherwise the installation path plus
        /// 'LangPacks\', with a trailing separator.
        /// </summary>
        public static string GetServerLangPackPath()
        {
            string serverPath = Utility.IsCrmInstalled() ? Path.Combine(Utility.GetCRMInstallationPath(), "LangPacks\\") : null;
            return serverPath;
        }

        /// <summary>
        /// Built from Environment.CurrentDirectory, so the result follows the process's current
        /// directory at the time of the call. Returns null when the folder neither exists nor can
        /// be created.
        /// </summary>
        public static string GetSourceLangPath()
        {
            string sourcePath = Path.Combine(Environment.CurrentDirectory, "LangPacks\\");
            if (!Directory.Exists(sourcePath))
            {
                try
                {
                    Directory.CreateDirectory(sourcePath);
                }
                catch
                {
                }
            }
            return Directory.Exists(sourcePath) ? sourcePath : null;
        }
        /// <summary>
        /// Gets %sourcepath%\ (culture)\bin
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static string GetBinFolder(string sourcePath, string culture)
        {
            // For sourcePath 'C:\W\' and culture '1065' this gives 'C:\W\1065\bin'. The folder is
            // created if possible, and the path is returned even when creation failed.
            string r = Path.Combine(sourcePath, string.Format("{0}\\bin", culture));
            if (!Directory.Exists(r))
            {
                try { Directory.CreateDirectory(r); }
                catch { }
            }

            return r;
        }
        /// <summary>
        /// Gets the Inavriant culture (1033) reference package.
        /// </summary>
        public static LangPack Invariant
        {
            // The invariant pack is loaded on first read using UseInPlaceInvariant. If
            // ReloadInvariant throws for missing files, _invariant has already been assigned, so
            // the next read returns that pack without validating it again. Only the 'not found'
            // case leaves it null.
            get
            {
                if (_invariant == null)
                {
                    _invariant = ReloadInvariant(UseInPlaceInvariant);
                }
                return _invariant;
            }
        }

        /// <summary>
        /// Re-initializes the invariant language pack.
        /// </summary>
        /// <param name="useServerPath">if false the files are copied in working folder to be used for running 'build' process.</param>
        public static LangPack ReloadInvariant(bool useServerPath = true)
        {
            // The cache is cleared first, so a failure in the lookup below leaves Invariant unset
            // until a later load succeeds.
            _invariant = null;
            string source = GetSourceLangPath();
            string destination = GetWorkingFolder();
            string langId = UtilsEx.InvariantLanguage;
            string serverPath = Utility.IsCrmInstalled() ? Utility.GetCRMInstallationPath() : null;
            string path = string.Empty;
            List<MissingFile> files = new List<MissingFile>();

            //In depth:
            //(1) If we don't find a valid 1033 folder we copy the 'Resources' folder (shipped with the build) to target app data folder.
            //(2a) '1033' is the best to be loaded: 
            //      (a) Check it for missing files (mainly caused by version incompatibilities).
            //      (b) if missing file were found we won't copy them because the '1033' here is maybe in 'Program Files' folder and we dont to mess with original files.
            //(2b) '1033' is not valid: we load the files from 'appData\Alvirex.CRM\LangPacks\1033\'
            if (useServerPath)
            {
                if (DirectoryExists(serverPath) && DirectoryExists(Path.Combine(serverPath, LangPackFolderName)))
                {
                    path = Path.Combine(serverPath, LangPackFolderName);
                    // The server folder is checked with resolve, a server-preferred lookup and
                    // forceDllUpdate, so the five DLLs are copied again on every load and any
                    // files still missing make the method throw below.
                    files = ValidatePath(path, langId, true, true, true);
                    _invariant = new LangPack(InvariantLanguage, path);
                }
            }
            else
            {
                // In working-folder mode the shipped source folder, when present, is copied into
                // the working folder for the 1033 language before validation. The copy result r is
                // not consulted; ValidatePath reports what is still missing.
                path = destination;
                if (source != null)
                {
                    bool r = Utility.CopyFolder(source, destination, langId, true);
                }

                files = ValidatePath(destination, langId, true, null, false);
                _invariant = new LangPack(InvariantLanguage, destination);
            }
            if (_invariant == null)
            {
                throw new InvalidProgramException(string.Format("Invariant Culture Not Found. 'Invariant Culture' (normally 1033) is required to be used as a reference base in LangPack tools. On a 'Crm Server' it is usually loacted in 'Program Files/Microsoft Dynamic CRM/LangPacks/1033'. We failed to loacte it in path:'{0}' ", path));
            }

            // Up to ten missing file names are joined with commas for the message, for example
            // 'a.xml,b.xml,'. Any error while building the list is ignored so the main exception
            // is still thrown.
            if (files.Count > 0)
            {
                string fileNames = string.Empty;
                try { files.Take(10).ToList().ForEach(x => fileNames = fileNames + Path.GetFileName(x.Path) + ","); }
                catch { }
                throw new Exception(string.Format("Required file(s) no found. {0} required files are missing from the invariant folder. The first 10 files are:'{1}'  ", files.Count, fileNames));
            }

            return _invariant;
        }

        /// <summary>
        /// Adds every key of each 1033 ResX web resource to target's ResX worksheet under
        /// 'BaseName|key', with the 1033 text, and fills the translated column from the source
        /// archive's ResX worksheet. With ReplaceOption Always, a missing translation, or one equal
        /// to the English text, is replaced by xl.Translate of the English text. A failing entry or
        /// resource is logged and skipped.
        /// </summary>
        public static void ImportResourceResxFiles(InstallationOptions context, TranslationZipFile translationsSource, ExcelXmlFile target)
        {
            // A null target becomes a clone of the template workbook; that clone exists only
            // inside this call.
            if (target == null) { target = ExcelXmlFile.Template.Clone(); }
            ResourceWorksheet worksheetResX = target.GetResXWorksheet();

            // Only ResX web resources are used. Each one retrieved for 1025 drives the loop and
            // names the 1033 resource that supplies the source text.
            List<XrmWebResource> resx1025s = context.GetOrganizationServiceHelper().RetrieveWebResources(1025).Where(x => x.IsResX).ToList();
            List<XrmWebResource> resx1033s = context.GetOrganizationServiceHelper().RetrieveWebResources(1033).Where(x => x.IsResX).ToList();
            List<XrmWebResource> resx1065s = context.GetOrganizationServiceHelper().RetrieveWebResources(1065).Where(x => x.IsResX).ToList();

            // The archive falls back to the source archive in the export options and then to the
            // original archive, both requested with false.
            if (translationsSource == null) translationsSource = context.ExportTranslationOptions.GetSourceTranslationArchive(false);
            if (translationsSource == null) translationsSource = context.ExportTranslationOptions.GetOriginalTranslationArchive(false);

            ExcelXmlFile xl = translationsSource.GetExcelXmlFile();
            ResourceWorksheet translations = translationsSource.GetExcelXmlFile().GetResXWorksheet();

            int stepCounter = 0;
            try
            {
                foreach (XrmWebResource resx1025 in resx1025s)
                {
                    // The 1033 resource is matched by name, ignoring case, using the 1033 name its
                    // 1025 counterpart reports.
                    XrmWebResource resx1033 = resx1033s.Where(x => string.Compare(x.Name, resx1025.GetNameByLanguage(1033), true) == 0).FirstOrDefault();
                    try
                    {

                        // Throwing inside the inner try logs a missing 1033 resource and continues
                        // with the next ResX resource.
                        if (resx1033 == null)
                            throw new Exception(string.Format("WebResource Not Found. Name:{0}", resx1025.GetNameByLanguage(1033)));

                        Dictionary<string, object> resource = resx1033.GetResxDictionary();
                        int n = 0;
                        foreach (KeyValuePair<string, object> i in resource)
                        {
                            // For BaseName 'new_strings' and key 'Save', the row key is
                            // 'new_strings|Save'. The same key is used to look up the translation.
                            string KEY = resx1033.BaseName + "|" + i.Key;
                            try
                            {
                                ResourceWorksheet.ResourceRow row = worksheetResX.AddOrUpdate(KEY, InvariantLanguage, i.Value.ToString());
                                ResourceWorksheet.ResourceRow translated = translations.GetByKey(KEY);
                                string val = translated == null ? null : translated.Fa;
                                // Automatic translation is used only when ReplaceOption is Always.
                                // It applies when the stored translation is blank or merely
                                // repeats the English text.
                                if ((string.IsNullOrWhiteSpace(val) || val == row.En) && context.ExportTranslationOptions.ReplaceOption == ReplaceOptions.Always)
                                {
                                    val = xl.Translate(row.En);
                                }
                                // A blank result becomes an empty string, so a row never keeps a
                                // stale translated value.
                                row.Fa = string.IsNullOrWhiteSpace(val) ? "" : val;
                                n++;

                            }
                            catch (Exception ex)
                            {
                                log.ErrorFormat("An error occured while trying to import a WebResource ResX entry. Err:{0}", ex.Message);
                            }
                        }//next row

                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("An error occured while trying to import this ResX Webresource. Name:{0}, Err:{1}", resx1025.GetNameByLanguage(1033), ex.Message);
                    }

                    stepCounter++;
                    context.RaiseProgress(string.Format("Importing Web Resources {0}", resx1025.NeutralName), (stepCounter * 100) / resx1025s.Count);
                }//next resx
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to import ResX WebResources. Err:{0}", ex.Message);
            }
        }
        /// <summary>
        /// Assembles a translation archive. It picks source, default and target workbooks and
        /// optionally downloads the organization's translation export as the target. It then
        /// overlays labels and DLL resource strings, removes label rows without an entity or 1033
        /// text, imports ResX resources and auto-translates. Finally it packs the workbook and the
        /// non-ResX web resources into a new TranslationZipFile. Any exception is logged and the
        /// method returns null, or the partly filled archive if the failure came after it was
        /// created.
        /// </summary>
        public static TranslationZipFile BuildTranslationZip(InstallationOptions context)
        {
            string methodName = "BuildTranslationZip";
            TranslationZipFile result = null;
            try
            {
                TranslationZipFile defTrans = GetDefaultTranslationZip(false);
                TranslationZipFile sourceTrans = null; //translations to be imported
                ExcelXmlFile targetTranslation = null;
                ExcelXmlFile defaultTranslation = null; //translations strings will be replaced with this if the match is found
                ExcelXmlFile sourceTranslation = null;

                ExportTranslationOptions options = context.ExportTranslationOptions;
                bool downloadCrmTranslation = options.ImportLocalizedLables;
                bool replaceString = options.ReplaceOption != ReplaceOptions.Never;
                bool replaceStrngsForce = options.ReplaceOption == ReplaceOptions.Always;
                bool extractResourceStrings = options.ExtractDlls;

                sourceTrans = options.GetSourceTranslationArchive(false);
                if (!string.IsNullOrWhiteSpace(options.TranslationFileName) && sourceTrans == null)
                {
                    log.Error(methodName, "'Invalid Translation Archive'. File: '{0}'", options.TranslationFileName);
                }

                // defTrans is taken from the export options here, replacing the embedded default
                // loaded at the start.
                defTrans = options.GetOriginalTranslationArchive(false);
                defaultTranslation = defTrans == null ? null : defTrans.GetExcelXmlFile();
                // sourceTrans is the archive named in the options when it loaded. Otherwise it is
                // the original archive when BaseTranslation is 0, else the latest archive.
                sourceTrans = sourceTrans != null ? sourceTrans : (int)options.BaseTranslation == 0 ? defTrans : options.GetLatestTranslationArchive(false);
                sourceTranslation = sourceTrans == null ? null : sourceTrans.GetExcelXmlFile();

                context.Dialogue.SetHeader(ResourceStrings.OPERATION_EXPORT_TRANSLATION);

                #region 'Download Translation'
                //We need a target translation which will be Crm Translation Export
                string organzationTranslationFile = string.Empty;
                // A download needs both ImportLocalizedLables and a valid organization;
                // IsOrganizationValid is called with true, true.
                downloadCrmTranslation = downloadCrmTranslation && context.IsOrganizationValid(true, true);
                if (downloadCrmTranslation)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_DOWNLOAD_TRANSLATION);
                    log.InfoFormat("Downloading 'Crm Translation File'. It may take a few minutes. Organiztion Name:{0} ", context.OrganizationName);

                    bool langFound = context.GetOrganizationServiceHelper().RetrieveProvisionedLanguagePacks().Contains(1065);

                    organzationTranslationFile = string.Empty;
                    context.Dialogue.SetMessage(ResourceStrings.STEP_IMPORT_TRANSLATION);
                    // The export runs through Utils.Run with progress sent to the dialogue and to
                    // listeners, a check that always returns false, and the arguments true, 180
                    // and 1.
                    Utility.Run(() =>
                    {
                        organzationTranslationFile = context.GetOrganizationServiceHelper().GetTranslationExportAsString();
                        return true;
                    }, (x, y) =>
                    {
                        context.Dialogue.SecondaryProgress = x; context.RaiseProgress("Downloading Translation...", x);
                    }, () => { return false; },
                           true, 180, 1);

                    // The download counts as valid only if it is non-blank and contains
                    // 'Worksheet'. Anything else is reported as a failed step and throws.
                    bool downloaded = !string.IsNullOrWhiteSpace(organzationTranslationFile) && organzationTranslationFile.Contains("Worksheet");

                    context.Dialogue.AddStepResult(downloaded, string.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_FAILED, 1, 2, 3));

                    if (!downloaded)
                    {
                        throw new Exception(string.Format("Invalid 'CRM Translation File'. We expect a valid Excel Xml File."));
                    }
                    log.InfoFormat("'CRM Translation' Successfully Downloaded.");
                    targetTranslation = new ExcelXmlFile();
                    targetTranslation.Load(organzationTranslationFile);
                    // A 1065 column is added to both sheets so that the replacement steps below
                    // have a cell to write into.
                    targetTranslation.LocalizedLabels.AddLanguageColumn("1065");
                    targetTranslation.DisplayStrings.AddLanguageColumn("1065");
                    log.Informantion(methodName, "Translation file downlaod completed. Approximate size:'{0}' bytes.", organzationTranslationFile.Length);
                }
                else
                {
                    log.Debug(methodName, "Download of 'Crm Translation File' bypassed. We will use the default translations.");
                }

                context.RaiseProgress("Ready", 0);
                #endregion

                // The target is the downloaded export when there is one, else the source workbook,
                // else the default workbook.
                targetTranslation = targetTranslation != null ? targetTranslation : sourceTranslation != null ? sourceTranslation : defaultTranslation;


                #region Label Replacements

                if (replaceString && targetTranslation != null)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS);
                    int replacedCount = 0;
                    log.Debug(methodName, "Substituting Strings with default values.");


                    // The overlay needs a source workbook with labels. Without one the method
                    // throws, which the outer catch turns into a null result.
                    if (sourceTranslation == null || sourceTranslation.LocalizedLabels == null)
                    {
                        throw new Exception(string.Format("Default Translation Not Found. We require the 'Default Translation' for this operation."));
                    }

                    LocalizedLabelsXmlWorksheet translations1065 = targetTranslation.LocalizedLabels;
                    List<LocalizedLabelsXmlWorksheet.LocalizedLabelRow> translations1033 = sourceTranslation == null ? defaultTranslation.LocalizedLabels.Labels : sourceTranslation.LocalizedLabels.Labels;

                    // The default workbook is a fallback for untranslated source rows, unless
                    // source and default are the same object.
                    LocalizedLabelsXmlWorksheet safetyNet1033 = defaultTranslation == null ? null : defaultTranslation.LocalizedLabels;
                    if (object.ReferenceEquals(sourceTranslation, defaultTranslation)) safetyNet1033 = null;

                    int currentRowCount = 0;
                    foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow row in translations1033)
                    {
                        currentRowCount++;
                        context.Dialogue.SecondaryProgress = (currentRowCount * 100) / translations1033.Count;
                        context.RaiseProgress("Replacing...", (currentRowCount * 100) / translations1033.Count);

                        // A target row is matched by object id, entity name and column name.
                        // Source rows without a match are skipped without counting.
                        LocalizedLabelsXmlWorksheet.LocalizedLabelRow rTargetTranslationFile = translations1065.GetByKey(row.ObjectIdCell.Value, row.EntityNameCell.Value, row.ObjectColumnNameCell.Value);

                        if (rTargetTranslationFile != null)
                        {
                            ExcelXmlSheetCell c1065 = rTargetTranslationFile.GetLabelCell("1065");
                            if (c1065 == null)
                            {
                                log.Error(methodName, "Unexpected Condition. ValueCell is NULL!");
                            }
                            else
                            {
                                string translatedValue1065 = row.GetLabelCell("1065").Value;

                                // An untranslated source row takes the default workbook's 1065
                                // value for the same key when one exists; otherwise its own value
                                // is used.
                                if (!row.IsTranslated)
                                {
                                    LocalizedLabelsXmlWorksheet.LocalizedLabelRow row1065 = safetyNet1033 == null ? null : safetyNet1033.GetByKey(row.ObjectIdCell.Value, row.EntityNameCell.Value, row.ObjectColumnNameCell.Value);
                                    if (row1065 != null) translatedValue1065 = row1065.GetLabelCell("1065").Value;
                                }

                                // Every matched target cell is overwritten, whether or not it
                                // already held text; BuildExcelFile only fills blanks unless
                                // forced.
                                c1065.Value = translatedValue1065;
                                replacedCount++;
                            }
                        }
                    }

                    context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3));
                    log.Informantion(methodName, "#{0} of #{1} Strings replaced by default values.", replacedCount, translations1065.Rows.Count);

                    context.RaiseProgress("Ready", 0);
                }


                #endregion

                #region Resource Strings Replacements
                if (targetTranslation != null)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS);
                    foreach (KnownDllFiles file in KnownDllFiles.Map)
                    {

                        context.Dialogue.SetItem(file.FileName);
                        context.Raise(null, x => { });

                        string fileName = file.FileName;
                        ResourceAssemblyHelper ass = Invariant.GetAssembyByFileName(fileName);
                        ResourceAssemblyHelper transResource = null;

                        // For example 'Microsoft.Crm.ObjectModel.dll' becomes
                        // 'microsoft.crm.objectmodel.resources.dll', the file name looked up
                        // below.
                        string resourceFileName = fileName.ToLowerInvariant().Replace(".dll", ".resources.dll");

                        if (extractResourceStrings)
                        {
                            string p1 = !string.IsNullOrWhiteSpace(GetServerLangPackPath()) && Directory.Exists(GetServerLangPackPath()) ? Path.Combine(GetServerLangPackPath(), "1065\\bin\\") : null;
                            string p2 = GetSourceLangPath();

                            // The server's '1065\bin' copy is used when it exists; otherwise the
                            // name is combined with the source LangPacks folder, and the existence
                            // check below decides whether it is opened.
                            resourceFileName = !(string.IsNullOrWhiteSpace(p1) || !File.Exists(Path.Combine(p1, resourceFileName))) ? Path.Combine(p1, resourceFileName) : Path.Combine(GetSourceLangPath(), resourceFileName);

                            if (File.Exists(resourceFileName))
                            {
                                try
                                {
                                    transResource = new ResourceAssemblyHelper();
                                    transResource.Open(resourceFileName);
                                    log.Debug(methodName, "Persian Assembly Successfully Opened: '{0}'", resourceFileName);
                                }
                                catch (Exception)
                                {
                                    log.Error(methodName, "An unexpected error occured while trying to open a required assembly. File:{0} ", resourceFileName);
                                    transResource = null;
                                }

                            }
                        }
                        if (transResource == null && extractResourceStrings) { log.Warning(methodName, "Unable to open assembly. We will use resources in 'Default Translation'"); }

                        ResourceWorksheet targetTranslationSheet = ass == null ? null : targetTranslation.GetResourceWorksheet(file.ExcelTableName, true);
                        ResourceWorksheet sourceTranslationSheet = ass == null || sourceTranslation == null ? null : sourceTranslation.GetResourceWorksheet(file.ExcelTableName, true);
                        ResourceWorksheet defaultTranslationSheet = ass == null || defaultTranslation == null ? null : defaultTranslation.GetResourceWorksheet(file.ExcelTableName, true);
                        if (targetTranslationSheet != null)
                        {
                            int progressCounter = 0;
                            int total = ass.ResourceTables[0].ResourceStrings.Count;
                            foreach (ResourceAssemblyHelper.ResourceString str in ass.ResourceTables[0].ResourceStrings)
                            {
                                progressCounter++;
                                context.Dialogue.SecondaryProgress = (progressCounter * 100) / total;
                                context.RaiseProgress("Importing DLL Assembly Resources.", (progressCounter * 100) / total);

                                string value1033 = str.Value;

                                // Precedence for each key: the text from the opened 1065 assembly,
                                // then the source workbook's 1065 cell, then the default
                                // workbook's 1065 cell, then the invariant text.
                                if (transResource == null || transResource.ResourceTables[0] == null || string.IsNullOrWhiteSpace(transResource.ResourceTables[0].GetResourceString(str.Key)))
                                {
                                    ResourceWorksheet.ResourceRow sourceTranslationRow = object.ReferenceEquals(result, sourceTranslationSheet) || sourceTranslationSheet == null ? null : sourceTranslationSheet.GetByKey(str.Key);
                                    string valuexx = sourceTranslationRow == null ? null : sourceTranslationRow.GetLabelCell("1065") == null ? null : sourceTranslationRow.GetLabelCell("1065").Value;

                                    ResourceWorksheet.ResourceRow defaultTranslationRow = object.ReferenceEquals(result, defaultTranslationSheet) || defaultTranslationSheet == null ? null : defaultTranslationSheet.GetByKey(str.Key);
                                    string valueyy = defaultTranslationRow == null ? null : defaultTranslationRow.GetLabelCell("1065") == null ? null : defaultTranslationRow.GetLabelCell("1065").Value;

                                    value1033 = !string.IsNullOrWhiteSpace(valuexx) ? valuexx : !string.IsNullOrWhiteSpace(valueyy) ? valueyy : str.Value;
                                }
                                else
                                {
                                    value1033 = transResource.ResourceTables[0].GetResourceString(str.Key);
                                }

                                // A blank result falls back to the invariant text, so every key
                                // ends up with a non-blank value where the invariant one is
                                // non-blank.
                                if (string.IsNullOrWhiteSpace(value1033))
                                {
                                    value1033 = str.Value;
                                }
                                // Each row receives the key, the invariant text and the chosen
                                // translation.
                                ResourceWorksheet.ResourceRow r1 = targetTranslationSheet.AddOrUpdateEx(str.Key, str.Value, value1033);
                            }
                        }
                    }
                    context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_FAILED, 1, 2, 3));
                }
                else
                {
                    log.Informantion(methodName, "Resource String Replacements bypassed because we are using an existing translation without updates. ");
                }
                #endregion


                #region Staging
                // Rows with no entity name or no 1033 label are collected first and deleted
                // afterwards, so the label list is not modified while it is being enumerated.
                System.Collections.Generic.List<ExcelXmlSheetRow> invalidRows = new List<ExcelXmlSheetRow>();
                foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow row in targetTranslation.LocalizedLabels.Labels)
                {
                    bool validRow = row.EntityNameCell != null && !string.IsNullOrWhiteSpace(row.EntityNameCell.Value) && row.GetLabelCell(InvariantLanguage) != null && !string.IsNullOrWhiteSpace(row.GetLabelCell(InvariantLanguage).Value);
                    if (!validRow) invalidRows.Add(row);
                }
                if (invalidRows.Count > 0)
                {
                    log.Informantion(methodName, "#{0} Ivalid rows found in Translations. These entries will be deleted.", invalidRows.Count);
                    foreach (ExcelXmlSheetRow r in invalidRows)
                    {
                        targetTranslation.LocalizedLabels.DeleteRow(r);
                    }
                }
                #endregion

                // ResX entries are added to the target workbook after staging, using sourceTrans
                // as the translation source.
                ImportResourceResxFiles(context, sourceTrans, targetTranslation);

                context.Dialogue.SetMessage("Auto Translation");
                // AutoTranslateEx runs with sourceTranslation as reference and a callback that
                // does nothing; the arguments false, 240 and 5 are passed to Utils.Run as given.
                Utility.Run(() => { targetTranslation.AutoTranslateEx(sourceTranslation, c => { if(c.WorksheetCount % 100 == 0 ) { } }, null); return true; }, (a, b) => { }, () => { return false; }, false, 240, 5);

                // The archive is created here and the workbook added under CrmTranslations.xml;
                // from this point an exception returns the partly filled archive.
                result = new TranslationZipFile(null, null);
                result.AddFile(CrmTranslationFileName, targetTranslation.XmlDocument.OuterXml);

                log.Informantion(methodName, "Tring to retrieve web resources.");
                List<XrmWebResource> webResources1025 = context.GetOrganizationServiceHelper().RetrieveWebResources(1025);
                // o1025 holds the web resources retrieved for 1065 and is searched below for
                // existing 1065 counterparts.
                List<XrmWebResource> o1025 = context.GetOrganizationServiceHelper().RetrieveWebResources(1065);
                log.Informantion(methodName, "#{0} WebResources Successfully Retrived.", o1025.Count);

                foreach (XrmWebResource WR1025 in webResources1025.Where(x => !x.IsResX))
                {
                    string fileName1065 = WR1025.Name.Replace("1025", "1065");
                    try
                    {
                        string fileName = Path.GetFileName(fileName1065);
                        XrmWebResource XR1065 = o1025.Where(x => x.Name.ToLowerInvariant() == WR1025.Name.ToLowerInvariant().Replace("1025", "1065")).FirstOrDefault();
                        // An existing 1065 resource is packed as it is unless ReplaceOption is
                        // Always. Otherwise the content comes from the source archive entry, then
                        // the default archive entry, then the 1025 content.
                        if (XR1065 == null || replaceStrngsForce)
                        {
                            TranslationZipFile.TranslationEntry t1 = (sourceTrans != null && sourceTrans.GetByName(fileName) != null) ? sourceTrans.GetByName(fileName) : (defTrans != null && defTrans.GetByName(fileName) != null) ? defTrans.GetByName(fileName) : null;
                            if (!WR1025.IsResX)
                            {
                                result.AddFile(fileName, t1 == null ? WR1025.UFT8Content : t1.GetContentString());
                                // The 1025 content is also stored under the resource's full name,
                                // next to the 1065 content stored under its file name.
                                result.AddFile(WR1025.Name, WR1025.UFT8Content);
                            }
                        }
                        else
                        {
                            if (!XR1065.IsResX)
                                result.AddFile(fileName, XR1065.UFT8Content);
                        }
                        log.Debug(methodName, "'Web Resource':{0} Successfully Added to Archive.", fileName1065);
                    }
                    catch (Exception err)
                    {
                        log.Error(methodName, "An error occured while trying to process 'We Resource' : {0}, Err: {1}", fileName1065, err.Message);
                    }
                }
            }
            catch (Exception err)
            {
                // Errors are logged and not rethrown, so callers must handle a null return.
                log.Error(methodName, "An error occured while trying to 'BuldTranslationZip'. Error:{0}", err.Message);
            }

            return result;

        }
        /// <summary>
        /// Builds the export workbook from options.Source, which is required, and from the
        /// organization's downloaded translation when the named organization exists. With a
        /// download, its 1065 labels are filled from the source where blank (or always when
        /// ReplaceOption is Always), DLL resource strings are merged, and invalid label rows are
        /// dropped. Without one, options.Source itself is returned unchanged.
        /// </summary>
        public static ExcelXmlFile BuildExcelFile(InstallationOptions context)
        {
            string methodName = "BuildExcelFile";
            log.Start(methodName);

            ExcelXmlFile result = new ExcelXmlFile();
            ExcelXmlFile defaultTranslation = null;
            ExcelXmlFile downloadedCrmTranslation = null;

            ExportTranslationOptions options = context.ExportTranslationOptions;

            // Label overlay is enabled by BaseTranslation rather than ReplaceOption; ReplaceOption
            // Always only makes the overlay overwrite non-blank cells.
            bool replaceString = options.BaseTranslation != BaseTranslationOptions.None;
            bool replaceStrngsForce = options.ReplaceOption == ReplaceOptions.Always;
            bool extractResourceStrings = options.ExtractDlls;
            // Whether a download happens depends only on OrganizationExists for the context's
            // organization name.
            bool downloadTranslation = context.GetOrganizationServiceHelper().OrganizationExists(context.OrganizationName);

            // The source workbook is read from the options, and a missing one stops the method
            // before any download.
            defaultTranslation = options.Source;
            if (defaultTranslation == null)
            {
                throw new InvalidOperationException(string.Format("'Source Translation' Not Found. This operation requires a source translation."));
            }

            context.Dialogue.SetHeader(ResourceStrings.OPERATION_EXPORT_TRANSLATION);

            #region 'Download Translation'
            //We need a target translation which will be Crm Translation Export
            string organzationTranslationFile = string.Empty;
            if (downloadTranslation)
            {
                context.Dialogue.SetMessage(ResourceStrings.STEP_DOWNLOAD_TRANSLATION);
                log.Debug(methodName, "Downloading 'Crm Translation File'. It may take a few minutes. Organiztion Name:{0} ", context.OrganizationName);

                bool langFound = context.GetOrganizationServiceHelper().RetrieveProvisionedLanguagePacks().Contains(1065);

                Utility.Run(() =>
                {
                    organzationTranslationFile = context.GetOrganizationServiceHelper().GetTranslationExportAsString();
                    return true;
                }, (x, y) =>
                {
                        string dots = "";
                    for (int i = 0; i < x; i++)
                        dots += ".";

                    context.Dialogue.SetItem(string.Format("%{0} {1}", x, dots));

                }, () => { return false; },
                      true, 180, 1);

                // The same validity rule as BuildTranslationZip: non-blank text containing
                // 'Worksheet', otherwise a failed step and an exception.
                bool downloaded = !string.IsNullOrWhiteSpace(organzationTranslationFile) && organzationTranslationFile.Contains("Worksheet");

                context.Dialogue.AddStepResult(downloaded, string.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_FAILED, 1, 2, 3));

                if (!downloaded)
                {
                    throw new Exception(string.Format("Invalid 'CRM Translation File'. We expect a valid Excel Xml File."));
                }
                downloadedCrmTranslation = new ExcelXmlFile();
                downloadedCrmTranslation.Load(organzationTranslationFile);
                downloadedCrmTranslation.LocalizedLabels.AddLanguageColumn("1065");
                downloadedCrmTranslation.DisplayStrings.AddLanguageColumn("1065");
                log.Informantion(methodName, "Translation file downlaod completed. Approximate size:'{0}' bytes.", organzationTranslationFile.Length);
            }
            else
            {
                log.Debug(methodName, "Download of 'Crm Translation File' bypassed. We will use the default translations.");
            }
            #endregion


            #region Label Replacements
            if (replaceString && downloadedCrmTranslation != null)
            {
                context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS);
                int replacedCount = 0;
                log.Debug(methodName, "Substituting Strings with default values.");

                if (defaultTranslation == null || defaultTranslation.LocalizedLabels == null)
                {
                    throw new Exception(string.Format("Default Translation Not Found. We require the 'Default Translation' for this operation."));
                }
                LocalizedLabelsXmlWorksheet translations1065 = downloadedCrmTranslation.LocalizedLabels;

                foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow rDefaultTranslationFile in defaultTranslation.LocalizedLabels.Labels)
                {
                    LocalizedLabelsXmlWorksheet.LocalizedLabelRow rTargetTranslationFile = translations1065.GetByKey(rDefaultTranslationFile.ObjectIdCell.Value, rDefaultTranslationFile.EntityNameCell.Value, rDefaultTranslationFile.ObjectColumnNameCell.Value);

                    if (rTargetTranslationFile != null)
                    {
                        ExcelXmlSheetCell valueCell = rTargetTranslationFile.GetLabelCell("1065");
                        if (valueCell == null)
                        {
                            log.Error(methodName, "Unexpected Condition. ValueCell is NULL!");
                        }
                        else
                        {
                            // Only blank target cells are filled unless ReplaceOption is Always. A
                            // cell already holding text is kept, and such cells are not counted in
                            // replacedCount.
                            if (replaceStrngsForce || string.IsNullOrWhiteSpace(valueCell.Value))
                            {
                                valueCell.Value = rDefaultTranslationFile.GetLabelCell("1065").Value;
                                replacedCount++;
                            }
                        }
                    }
                }

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3));
                log.Informantion(methodName, "#{0} of #{1} Strings replaced by default values.", replacedCount, translations1065.Rows.Count);
            }
            #endregion

            // Without a download, result is the options' Source object itself, and the resource
            // and staging steps below are skipped.
            result = downloadedCrmTranslation == null ? defaultTranslation : downloadedCrmTranslation;
            #region Resource Strings Replacements
            if (downloadedCrmTranslation != null)
            {
                context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS);
                foreach (KnownDllFiles file in KnownDllFiles.Map)
                {

                    context.Dialogue.SetItem(file.FileName);
                    context.Raise(null, x => { });

                    string fileName = file.FileName;
                    ResourceAssemblyHelper ass = Invariant.GetAssembyByFileName(fileName);
                    ResourceAssemblyHelper transResource = null;

                    string resourceFileName = fileName.ToLowerInvariant().Replace(".dll", ".resources.dll");

                    // The compiled 1065 assembly is looked for only when ExtractDlls is set, in
                    // the same server-then-source order as BuildTranslationZip.
                    if (extractResourceStrings)
                    {
                        string p1 = !string.IsNullOrWhiteSpace(GetServerLangPackPath()) && Directory.Exists(GetServerLangPackPath()) ? Path.Combine(GetServerLangPackPath(), "1065\\bin\\") : null;
                        string p2 = GetSourceLangPath();

                        resourceFileName = !(string.IsNullOrWhiteSpace(p1) || !File.Exists(Path.Combine(p1, resourceFileName))) ? Path.Combine(p1, resourceFileName) : Path.Combine(GetSourceLangPath(), resourceFileName);

                        if (File.Exists(resourceFileName))
                        {
                            try
                            {
                                transResource = new ResourceAssemblyHelper();
                                transResource.Open(resourceFileName);
                                log.Debug(methodName, "Persian Assembly Successfully Opened: '{0}'", resourceFileName);
                            }
                            catch (Exception)
                            {
                                log.Error(methodName, "An unexpected error occured while trying to open a required assembly. File:{0} ", resourceFileName);
                                transResource = null;
                            }

                        }
                    }
                    if (transResource == null && extractResourceStrings) { log.Warning(methodName, "Unable to open assembly. We will use resources in 'Default Translation'"); }

                    ResourceWorksheet targetTranslationSheet = ass == null ? null : result.GetResourceWorksheet(file.ExcelTableName, true);
                    ResourceWorksheet defaultTranslationSheet = ass == null || defaultTranslation == null ? null : defaultTranslation.GetResourceWorksheet(file.ExcelTableName, true);
                    if (targetTranslationSheet != null)
                    {
                        foreach (ResourceAssemblyHelper.ResourceString str in ass.ResourceTables[0].ResourceStrings)
                        {
                            string value1033 = str.Value;

                            if (transResource == null || transResource.ResourceTables[0] == null || string.IsNullOrWhiteSpace(transResource.ResourceTables[0].GetResourceString(str.Key)))
                            {
                                ResourceWorksheet.ResourceRow defaultTranslationRow = object.ReferenceEquals(result, defaultTranslationSheet) || defaultTranslationSheet == null ? null : defaultTranslationSheet.GetByKey(str.Key);
                                string value = defaultTranslationRow == null ? null : defaultTranslationRow.GetLabelCell("1065") == null ? null : defaultTranslationRow.GetLabelCell("1065").Value;

                                // An empty default cell yields '' here, and the whitespace check
                                // below turns it back into the invariant text.
                                value1033 = value == null ? str.Value : value;
                            }
                            else
                            {
                                value1033 = transResource.ResourceTables[0].GetResourceString(str.Key);
                            }

                            if (string.IsNullOrWhiteSpace(value1033))
                            {
                                value1033 = str.Value;
                            }
                            ResourceWorksheet.ResourceRow r1 = targetTranslationSheet.AddOrUpdateEx(str.Key, str.Value, value1033);
                        }
                    }
                }
                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_FAILED, 1, 2, 3));
            }
            else
            {
                log.Informantion(methodName, "Resource String Replacements bypassed because we are using an existing translation without updates. ");
            }
            #endregion

            #region Staging
            // Invalid rows are removed only from the downloaded workbook, which is the returned
            // one whenever this branch runs.
            if (downloadedCrmTranslation != null)
            {
                System.Collections.Generic.List<ExcelXmlSheetRow> invalidRows = new List<ExcelXmlSheetRow>();
                foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow row in downloadedCrmTranslation.LocalizedLabels.Labels)
                {
                    bool validRow = row.EntityNameCell != null && !string.IsNullOrWhiteSpace(row.EntityNameCell.Value) && row.GetLabelCell(InvariantLanguage) != null && !string.IsNullOrWhiteSpace(row.GetLabelCell(InvariantLanguage).Value);
                    if (!validRow) invalidRows.Add(row);
                }
                if (invalidRows.Count > 0)
                {
                    log.Informantion(methodName, "#{0} Ivalid rows found in Translations. These entries will be deleted.", invalidRows.Count);
                    foreach (ExcelXmlSheetRow r in invalidRows)
                    {
                        downloadedCrmTranslation.LocalizedLabels.DeleteRow(r);
                    }
                }
            }
            #endregion

            ExcelXmlFile r2 = result;
            return r2;

        }

        /// <summary>
        /// The same pipeline as BuildExcelFile, except that it loads the base workbook itself from
        /// a path chosen by options.BaseTranslation. It also overwrites every matched 1065 label
        /// instead of only blank ones. BaseTranslation None keeps the download but turns off the
        /// label overlay.
        /// </summary>
        public static ExcelXmlFile BuildExcelFile_Depreacted(InstallationOptions context)
        {
            string methodName = "BuildExcelFile";
            log.Start(methodName);

            ExcelXmlFile result = new ExcelXmlFile();
            ExcelXmlFile defaultTranslation = null;
            ExcelXmlFile downloadedCrmTranslation = null;

            ExportTranslationOptions options = context.ExportTranslationOptions;
            bool downloadCrmTranslation = true;

            bool extractResourceStrings = options.ExtractDlls;
            bool downloadTranslation = context.GetOrganizationServiceHelper().OrganizationExists(context.OrganizationName);

            context.Dialogue.SetHeader(ResourceStrings.OPERATION_EXPORT_TRANSLATION);
            #region 'Load Default Translation'
            string defaultTranslationPath = string.Empty;
            // Custom uses the file named in the options, and Original uses
            // DefaultTranslations.xml. None and any other value take the server's
            // CrmTranslation.zip path when it exists, else DefaultTranslations.xml.
            switch (options.BaseTranslation)
            {
                case BaseTranslationOptions.Custom:
                    defaultTranslationPath = options.TranslationFileName;
                    break;
                case BaseTranslationOptions.Original:
                    defaultTranslationPath = GetDefaultrmTranslationFileName();
                    break;
                case BaseTranslationOptions.None:
                    downloadCrmTranslation = false;
                    defaultTranslationPath = !string.IsNullOrWhiteSpace(GetLatestTranslationFileName()) && File.Exists(GetLatestTranslationFileName()) ? GetLatestTranslationFileName() : GetDefaultrmTranslationFileName();
                    break;
                default:
                    defaultTranslationPath = !string.IsNullOrWhiteSpace(GetLatestTranslationFileName()) && File.Exists(GetLatestTranslationFileName()) ? GetLatestTranslationFileName() : GetDefaultrmTranslationFileName();
                    break;
            }
            log.Informantion(methodName, "Source Translation :'{0}'. ", defaultTranslationPath);

            // A missing organization only skips the download; the base workbook is still required
            // below.
            if (!downloadTranslation)
            {
                log.Informantion(methodName, "We will NOT import translation because 'Organization Name' is messing.");
            }
            // The base workbook must exist on disk; otherwise InvalidOperationException names the
            // path that was tried.
            if (!string.IsNullOrWhiteSpace(defaultTranslationPath) && File.Exists(defaultTranslationPath))
            {
                defaultTranslation = new ExcelXmlFile();
                defaultTranslation.Open(defaultTranslationPath);
                log.Debug(methodName, "Default 'Translation File' successfully loaded from:{0}", defaultTranslation.FileName);
            }
            else
            {
                throw new InvalidOperationException(string.Format("'Default Translation File' not found. Path:{0}", defaultTranslationPath));
            }
            #endregion


            #region 'Download Translation'
            //We need a target translation which will be Crm Translation Export
            string organzationTranslationFile = string.Empty;
            if (downloadTranslation)
            {
                context.Dialogue.SetMessage(ResourceStrings.STEP_DOWNLOAD_TRANSLATION);
                log.Debug(methodName, "Downloading 'Crm Translation File'. It may take a few minutes. Organiztion Name:{0} ", context.OrganizationName);

                bool langFound = context.GetOrganizationServiceHelper().RetrieveProvisionedLanguagePacks().Contains(1065);

                Utility.Run(() =>
                {
                    organzationTranslationFile = context.GetOrganizationServiceHelper().GetTranslationExportAsString();
                    return true;
                }, (x, y) =>
                {
                    string dots = "";
                    for (int i = 0; i < x; i++)
                        dots += ".";

                    context.Dialogue.SetItem(string.Format("%{0} {1}", x, dots));

                }, () => { return false; },
                      true, 180, 1);

                bool downloaded = !string.IsNullOrWhiteSpace(organzationTranslationFile) && organzationTranslationFile.Contains("Worksheet");

                context.Dialogue.AddStepResult(downloaded, string.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_FAILED, 1, 2, 3));

                if (!downloaded)
                {
                    throw new Exception(string.Format("Invalid 'CRM Translation File'. We expect a valid Excel Xml File."));
                }
                downloadedCrmTranslation = new ExcelXmlFile();
                downloadedCrmTranslation.Load(organzationTranslationFile);
                downloadedCrmTranslation.LocalizedLabels.AddLanguageColumn("1065");
                downloadedCrmTranslation.DisplayStrings.AddLanguageColumn("1065");
                log.Informantion(methodName, "Translation file downlaod completed. Approximate size:'{0}' bytes.", organzationTranslationFile.Length);
            }
            else
            {
                log.Debug(methodName, "Download of 'Crm Translation File' bypassed. We will use the default translations.");
            }
            #endregion


            #region Label Replacements
            if (downloadCrmTranslation && downloadedCrmTranslation != null)
            {
                context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS);
                int replacedCount = 0;
                log.Debug(methodName, "Substituting Strings with default values.");

                if (defaultTranslation == null || defaultTranslation.LocalizedLabels == null)
                {
                    throw new Exception(string.Format("Default Translation Not Found. We require the 'Default Translation' for this operation."));
                }
                LocalizedLabelsXmlWorksheet translations1065 = downloadedCrmTranslation.LocalizedLabels;

                foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow rDefaultTranslationFile in defaultTranslation.LocalizedLabels.Labels)
                {
                    LocalizedLabelsXmlWorksheet.LocalizedLabelRow rTargetTranslationFile = translations1065.GetByKey(rDefaultTranslationFile.ObjectIdCell.Value, rDefaultTranslationFile.EntityNameCell.Value, rDefaultTranslationFile.ObjectColumnNameCell.Value);

                    if (rTargetTranslationFile != null)
                    {
                        ExcelXmlSheetCell valueCell = rTargetTranslationFile.GetLabelCell("1065");
                        // Every matched row with a 1065 cell is overwritten, whatever that cell
                        // held before.
                        if (valueCell != null)
                        {
                            valueCell.Value = rDefaultTranslationFile.GetLabelCell("1065").Value;
                            replacedCount++;
                        }
                    }
                }

                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3));
                log.Informantion(methodName, "#{0} of #{1} Strings replaced by default values.", replacedCount, translations1065.Rows.Count);
            }
            #endregion

            // As in BuildExcelFile, result is the download when present and otherwise the base
            // workbook loaded above.
            result = downloadedCrmTranslation == null ? defaultTranslation : downloadedCrmTranslation;
            #region Resource Strings Replacements
            if (downloadedCrmTranslation != null)
            {
                context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS);
                foreach (KnownDllFiles file in KnownDllFiles.Map)
                {

                    context.Dialogue.SetItem(file.FileName);
                    context.Raise(null, x => { });

                    string fileName = file.FileName;
                    ResourceAssemblyHelper ass = Invariant.GetAssembyByFileName(fileName);
                    ResourceAssemblyHelper transResource = null;

                    string resourceFileName = fileName.ToLowerInvariant().Replace(".dll", ".resources.dll");

                    if (extractResourceStrings)
                    {
                        string p1 = !string.IsNullOrWhiteSpace(GetServerLangPackPath()) && Directory.Exists(GetServerLangPackPath()) ? Path.Combine(GetServerLangPackPath(), "1065\\bin\\") : null;
                        string p2 = GetSourceLangPath();

                        resourceFileName = !(string.IsNullOrWhiteSpace(p1) || !File.Exists(Path.Combine(p1, resourceFileName))) ? Path.Combine(p1, resourceFileName) : Path.Combine(GetSourceLangPath(), resourceFileName);

                        if (File.Exists(resourceFileName))
                        {
                            try
                            {
                                transResource = new ResourceAssemblyHelper();
                                transResource.Open(resourceFileName);
                                log.Debug(methodName, "Persian Assembly Successfully Opened: '{0}'", resourceFileName);
                            }
                            catch (Exception)
                            {
                                log.Error(methodName, "An unexpected error occured while trying to open a required assembly. File:{0} ", resourceFileName);
                                transResource = null;
                            }

                        }
                    }
                    if (transResource == null && extractResourceStrings) { log.Warning(methodName, "Unable to open assembly. We will use resources in 'Default Translation'"); }

                    ResourceWorksheet targetTranslationSheet = ass == null ? null : result.GetResourceWorksheet(file.ExcelTableName, true);
                    ResourceWorksheet defaultTranslationSheet = ass == null || defaultTranslation == null ? null : defaultTranslation.GetResourceWorksheet(file.ExcelTableName, true);
                    if (targetTranslationSheet != null)
                    {
                        foreach (ResourceAssemblyHelper.ResourceString str in ass.ResourceTables[0].ResourceStrings)
                        {
                            string value1033 = str.Value;

                            if (transResource == null || transResource.ResourceTables[0] == null || string.IsNullOrWhiteSpace(transResource.ResourceTables[0].GetResourceString(str.Key)))
                            {
                                ResourceWorksheet.ResourceRow defaultTranslationRow = object.ReferenceEquals(result, defaultTranslationSheet) || defaultTranslationSheet == null ? null : defaultTranslationSheet.GetByKey(str.Key);
                                string value = defaultTranslationRow == null ? null : defaultTranslationRow.GetLabelCell("1065") == null ? null : defaultTranslationRow.GetLabelCell("1065").Value;

                                value1033 = value == null ? str.Value : value;
                            }
                            else
                            {
                                value1033 = transResource.ResourceTables[0].GetResourceString(str.Key);
                            }

                            if (string.IsNullOrWhiteSpace(value1033))
                            {
                                value1033 = str.Value;
                            }
                            ResourceWorksheet.ResourceRow r1 = targetTranslationSheet.AddOrUpdateEx(str.Key, str.Value, value1033);
                        }
                    }
                }
                context.Dialogue.AddStepResult(true, string.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_SUCCESS, 1, 2, 3), string.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_FAILED, 1, 2, 3));
            }
            else
            {
                log.Informantion(methodName, "Resource String Replacements bypassed because we are using an existing translation without updates. ");
            }
            #endregion

            #region Staging
            if (downloadedCrmTranslation != null)
            {
                System.Collections.Generic.List<ExcelXmlSheetRow> invalidRows = new List<ExcelXmlSheetRow>();
                foreach (LocalizedLabelsXmlWorksheet.LocalizedLabelRow row in downloadedCrmTranslation.LocalizedLabels.Labels)
                {
                    bool validRow = row.EntityNameCell != null && !string.IsNullOrWhiteSpace(row.EntityNameCell.Value) && row.GetLabelCell(InvariantLanguage) != null && !string.IsNullOrWhiteSpace(row.GetLabelCell(InvariantLanguage).Value);
                    if (!validRow) invalidRows.Add(row);
                }
                if (invalidRows.Count > 0)
                {
                    log.Informantion(methodName, "#{0} Ivalid rows found in Translations. These entries will be deleted.", invalidRows.Count);
                    foreach (ExcelXmlSheetRow r in invalidRows)
                    {
                        downloadedCrmTranslation.LocalizedLabels.DeleteRow(r);
                    }
                }
            }
            #endregion

            ExcelXmlFile r2 = result;
            return r2;
        }


        /// <summary>
        /// Gets the 'Default Translation.'
        /// </summary>
        /// <returns></returns>
        public static TranslationZipFile GetLatestTranslationZip()
        {
            // Returns CrmTranslation.zip from the server LangPacks folder when it opens. Otherwise
            // it returns the embedded default for the installed CRM version. Any exception leaves
            // null.
            TranslationZipFile r = null;
            string fileName = GetLatestTranslationFileName();
            try
            {
                // TryOpen is called with false; a null result, for example when the file name is
                // null, falls through to the embedded default.
                r = TranslationZipFile.TryOpen(fileName, false);
                if (r == null) r = GetDefaultTranslationZip();
            }
            catch (Exception)
            {
            }

            return r;
        }
        /// <summary>
        /// Picks an embedded archive by the installed CRM version. Errors are logged, and rethrown
        /// only when ThrowIfNotFound is set; otherwise the method returns null.
        /// </summary>
        public static TranslationZipFile GetDefaultTranslationZip(bool ThrowIfNotFound = true)
        {
            string methodName = "GetDefaultTranslationZip";
            TranslationZipFile r = null;

            try
            {
                Version crmVersion = CrmModuleUtils.Instance.GetInstalledCrmServerVersion();
                Version serviceVersion = CrmModuleUtils.Instance.GetInstalledCrmServerServiceabilityVersion();

                // A server with major version 9 gets one of two version-specific archives; any
                // other major version gets the general DefaultTranslation resource.
                if(crmVersion.Major == 9)
                { 
                    // The serviceability minor number decides: 9.0.x (minor 0) gets
                    // DefaultTranslation_v9_0, and 9.1.x or later gets DefaultTranslation_v9_1.
                    if (serviceVersion.Minor < 1)
                        r = new TranslationZipFile(null, new MemoryStream(Properties.Resources.DefaultTranslation_v9_0));
                    else
                        r = new TranslationZipFile(null, new MemoryStream(Properties.Resources.DefaultTranslation_v9_1));
                }
                else
                r = new TranslationZipFile(null, new MemoryStream(Properties.Resources.DefaultTranslation));
            }
            catch (Exception err)
            {
                log.Error(methodName, "An error occured while trying to open 'Default Translation'. Error: {0}", err.Message);
                if (ThrowIfNotFound) throw;
            }

            return r;
        }
        /// <summary>
        /// Returns the default archive's workbook or null. A null archive from
        /// GetDefaultTranslationZip(false) also ends in null through the catch.
        /// </summary>
        public static ExcelXmlFile GetDefaultTranslationExcelXml()
        {
            ExcelXmlFile r = null;
            try
            {
                r = GetDefaultTranslationZip(false).GetExcelXmlFile();
            }
            catch (Exception)
            {
                r = null;
            }
            return r;
        }
        #endregion
        #endregion


        #region W3
        /// <summary>
        /// Asks each process reported by the native library service for its 'info' reply (6 is
        /// passed as given). It returns true at the first one whose file name contains 'w3wp.exe',
        /// in any case, and which reports being activated. Any exception ends the search with
        /// false, even if a later process would have matched.
        /// </summary>
        public static bool IsAlvirexModuleActiveInW3P()
        {
            try
            {
                INativeLibraryService service = GlobalInsance.Default.NativeLibraryServices;
                for (int i = 0; i < service.GetNumberOfActiveProcesses(); i++)
                {
                    // Processes are visited by index from 0 up to the active count, which is read
                    // again on each pass of the loop.
                    ParnianProcessRemoteInfo pr = new ParnianProcessRemoteInfo(service.RemoteExecuteCommand(service.GetActiveProcessID(i), "info", 6).Reply);
                    if (pr.FileName.ToLowerInvariant().Contains("w3wp.exe") && pr.IsActivated) return true;
                }
            }
            catch 
            {
            }
            return false;
        }

        /// <summary>
        /// The result depends entirely on the w3wp.exe check, so it is also false whenever that
        /// check throws internally.
        /// </summary>
        public static bool IsItSafeForRibbonCustomization()
        {
            // Returns IsAlvirexModuleActiveInW3P's answer unchanged.
            return IsAlvirexModuleActiveInW3P();
        }
        #endregion
    }
}
