/*
 * Runs the installer's operations against the CRM server on this machine and reports progress
 * through the dialogue carried on each InstallationOptions. Execute fills the options with the
 * server URL and the caller's settings and checks for administrator rights. It then dispatches on
 * the operation to a method here, to a UtilsEx call, or to an installer task registered under that
 * operation. Most operation methods drive the dialogue through header, step count, messages and
 * per-step results, catch their own failures and return a bool, which Execute stores as Success.
 * The sync methods move translation labels between a SharePoint repository, Excel XML files and
 * zip archives, and share settings and file names through SynchOptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.ServiceContext;
using System.ServiceModel;
using DRANOZA.Alvirex.CRM2016.Translation.Data;
using System.Reflection;
using DRANOZA.Alvirex.Asynch;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.CRM2016.Translation.Xrm;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    /// <summary>
    /// Holds two service references, resolved by Initialize, and the options of the last Execute
    /// call. A shared object is kept in the static Instance field.
    /// </summary>
    public class InstallationHelper
    {

        public InstallationHelper()
        {
            // Resolving the services here means a new object can run operations at once, without a
            // separate Initialize call.
            Initialize();
        }

        /// <summary>
        /// Reads the installation context singleton and looks up ICrmModuleUtils from the global
        /// service registry. Calling it again replaces both references. It returns this so that it
        /// can be chained after construction.
        /// </summary>
        public InstallationHelper Initialize()
        {
            _InstallationContext = ServiceContextBase<IInstallationContext>.Instance;
            utils = DRANOZA.GlobalContext.GetService<ICrmModuleUtils>();
            return this;
        }


        /// <summary>
        /// Returns the server URL from the module utilities, using the same false argument that
        /// Execute and Test use.
        /// </summary>
        public string GetWeb()
        {
            return utils.GetServerUrl(false);
        }
        /// <summary>
        /// Used by the default branch of Execute to look up installer tasks registered for
        /// operations that the switch does not handle.
        /// </summary>
        IInstallationContext _InstallationContext;
        /// <summary>
        /// Module utilities shared by every operation here for the server URL, the CRM version
        /// checks and the IISRESET command. It is set only by Initialize.
        /// </summary>
        ICrmModuleUtils utils;

        /// <summary>
        /// Backing field for CurrentContext. It stays null until the first Execute call reaches its
        /// assignment.
        /// </summary>
        private InstallationOptions op = null;

        /// <summary>
        /// Exposes the options of the most recent Execute call after its configure callback has
        /// run. Only this class can set it.
        /// </summary>
        public InstallationOptions CurrentContext
        {
            get { return op; }
            private set { op = value; }
        }

        /// <summary>
        /// Single entry point for every operation. Any exception inside, including a failed admin
        /// check, is logged by message only and turns into Success = false. The method returns the
        /// same options object it worked on, so the caller reads Success and Result from it.
        /// </summary>
        public InstallationOptions Execute(Action<InstallationOptions> configure)
        {
            string method = "Execute";
            bool result = false;
            // Starts from InstallationOptions.Current rather than a new object, so the configure
            // callback edits that object.
            InstallationOptions context = InstallationOptions.Current;
            try
            {

                // The server URL is set before configure runs, so a caller's callback can still
                // override it.
                context.ServerUrl = utils.GetServerUrl(false);
                if (configure != null)
                    configure(context);
                // Published only after configuration, so CurrentContext never shows options that
                // the callback has not yet seen.
                CurrentContext = context;

                var dialogue = context.Dialogue;
                // PrimaryProgress is set to 1 before the dialogue is shown, so it opens with some
                // progress already visible.
                dialogue.PrimaryProgress = 1;

                dialogue.Display();

                #region validate access
                // This check runs before any operation, TestConnection included, so a non-admin
                // process fails here instead of inside a step.
                if (!GlobalInsance.Default.LibraryServices.GetUtility().IsUserAdministrator())
                {
                    // The issue thrown here is caught by Execute's own catch below, so callers see
                    // Success = false and a logged message, not an exception.
                    throw context.CreateIssue("Access denied. This operation requires administrative access. Please use 'Run as Administrator' option.", KnownIssues.Admin_Access_Required);
                }
                #endregion
                // Each case stores only the operation's bool result. For BuildLangPack and
                // InstallLangPack an extra log line records whether the operation succeeded or
                // failed.
                switch (context.Operation)
                {
                    case KnownOperations.TestConnection:
                        result = Test(context);
                        break;
                    case KnownOperations.BuildLangPack:
                        result = BuildLangPaxk(context);
                        if (result)
                            log.Informantion(method, "'Build' operation successfully completed.");
                        else
                            log.Warning(method, "'Build' operation failed.");
                        break;
                    case KnownOperations.CreateTranslationArchive:
                        result = CreateTranslationArchive(context);
                        log.Informantion("", "Operation 'Create Translation File' Successfully Completed.");
                        break;
                    case KnownOperations.InstallLangPack:
                        result = InstallLanguagePack(context);
                        if (result)
                            log.Informantion(method, "Operation 'Install Language Pack' Successfully Completed.");
                        else
                            log.Warning(method, "Operation 'Install Language Pack' Failed.");
                        break;
                    case KnownOperations.EnablePersianDate:
                        result = EnablePersianDate(context);
                        break;
                    case KnownOperations.DisablePersianDate:
                        result = DisablePersianDate(context);
                        break;
                    case KnownOperations.Synch:
                        result = Synch(context);
                        break;
                    case KnownOperations.SyncApply:
                        result = SyncApply(context);
                        break;
                    case KnownOperations.BuildArchiveFromRepository:
                        result = SyncBuildArchive(context);
                        break;
                    #region deploy operations
                    case KnownOperations.BuildXmlFiles:
                        result = BuildXmlFiles(context);
                        break;
                    case KnownOperations.BuildAssemblies:
                        // Same call that BuildAssemblies makes, with an empty string and null as
                        // its first two arguments.
                        result = UtilsEx.BuildAssemblyFiles("", null, context);
                        break;
                    case KnownOperations.DeployFiles:
                        // The deploy cases pass the language code "1065" as a fixed string. Build,
                        // InstallLanguagePack and Test use the same value.
                        result = UtilsEx.DeployFiles(context, "1065");
                        break;
                    case KnownOperations.DeployAssemblies:
                        result = UtilsEx.DeploylAssemblies(context, "1065");
                        break;
                    case KnownOperations.PostDeployWebResources:
                        result = UtilsEx.PostDeployWebResources(context, null);
                        break;
                    case KnownOperations.PostDeployFixOfficeTemplates:
                        result = UtilsEx.PostDeployFixOfficeTemplates(context, "1065");
                        break;
                    case KnownOperations.PostDeployStaticFiles:
                        result = UtilsEx.PostDeployStaticFiles(context, null, "1065", null);
                        break;
                    case KnownOperations.PersianDateFixDateJs:
                        result = EnablePersianDate_FixDateJs(context);
                        break;
                    case KnownOperations.IISRESET:
                        result = IISReset(context);
                        break;
                    default:
                        {
                            // Operations not listed above are looked up as registered installer
                            // tasks. An operation with no registered task raises
                            // InvalidOperationException, which the catch turns into a failed
                            // result.
                            var task = _InstallationContext.GetInstallerTask(context.Operation);
                            if (task == null)
                                throw new InvalidOperationException(string.Format("Operation Not Found: {0}. Probably it is not correctly registered.", context.Operation));
                            result = task.Execute(context);
                        }
                        break;

                        #endregion
                }
                // Raise is reached only when the chosen operation returned without throwing,
                // whatever its bool result.
                context.Raise(this, x => { });
            }
            catch (Exception ex)
            {
                log.Error("", ex.Message);
                result = false;
            }
            // Success is written on every path, including after an exception, before the options
            // are returned.
            context.Success = result;
            return context;
        }


        /// <summary>
        /// Declared before Instance, so this static logger is assigned before the static Instance
        /// initializer runs the constructor.
        /// </summary>
        protected static ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(InstallationHelper));
        /// <summary>
        /// Returns true at once if the assembly is already in the global assembly cache. Otherwise
        /// it installs the assembly and checks again, so the result reflects the cache after the
        /// attempt, not what Install reported.
        /// </summary>
        private bool installInGac(Assembly assembly)
        {
            var isingac = DRANOZA.Alvirex.Library.GAC.GACHelper.IsInGac(assembly.GetName(), true);
            var method = "installInGac";
            if (!isingac)
            {
                log.Debug(method, "Trying to install assembly: '{0}' in assembly cache.", assembly.GetName());
                DRANOZA.Alvirex.Library.GAC.GACHelper.Install(assembly, "Alvirex", "Alvirex");
                // A second lookup decides success, so an install that throws nothing but leaves
                // the assembly out still returns false.
                isingac = DRANOZA.Alvirex.Library.GAC.GACHelper.IsInGac(assembly.GetName(), true);
                if (isingac)
                {
                    log.Debug(method, "Assembly '{0}' successfully installed in assembly cache.", assembly.GetName());
                }
                else
                {
                    log.Warning(method, "Failed to install assembly '{0}' in assembly cache.", assembly.GetName());
                }
            }
            return isingac;
        }

        /// <summary>
        /// Stores what UtilsEx.BuildXmlFiles returns in Result.Object even on failure. Success
        /// means that object is a LangPack. A null or any other type gives false.
        /// </summary>
        public bool BuildXmlFiles(InstallationOptions context)
        {
            var has = false;
            context.Result.Object = UtilsEx.BuildXmlFiles(context);
            has = (context.Result.Object as LangPack) != null;
            return has;
        }

        /// <summary>
        /// Same as Execute's BuildAssemblies case: UtilsEx.BuildAssemblyFiles with an empty string,
        /// null and the options.
        /// </summary>
        public bool BuildAssemblies(InstallationOptions context)
        {
            bool has = false;
            has = UtilsEx.BuildAssemblyFiles("", null, context);
            return has;
        }

        /// <summary>
        /// Installs the SQL components through a new SqlHelper and returns its result directly.
        /// Exceptions are not caught here.
        /// </summary>
        public bool InstallSql(InstallationOptions context)
        {
            var has = false;
            var method = "SQLProvison";
            log.Debug(method, "Trying to 'Install SQL Clr Components'. Sql Instance:{0} ", context.SqlInstanceName);
            SqlHelper sql = new SqlHelper();
            has = sql.Install(context);
            return has;
        }

        #region Disable Persian Date
        /// <summary>
        /// Three gated steps: disable the module, rewrite the date script with FixDateJs(true), and
        /// run IISRESET. Each later step runs only if the earlier ones succeeded, and each step
        /// that runs adds one result to the dialogue.
        /// </summary>
        public bool DisablePersianDate(InstallationOptions context)
        {
            string method = "DisablePersianDate";
            bool result = false;
            try
            {
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_DISABLE_PERSIAN_DATE);
                // Matches the three steps below. When an early step fails, fewer step results are
                // added than announced.
                context.Dialogue.NumberOfSteps = 3;
                context.Dialogue.Display();
                bool enableModuleResult = false;

                #region install the module 
                // The inner try keeps a throwing DoDisable from skipping the step result. The
                // failure is recorded as a false step instead.
                try
                {
                    log.Informantion(method, "Trying to enable Alvirex Module.");
                    enableModuleResult = context.Module.DoDisable();
                }
                catch (Exception ex)
                {
                    log.Error(method, "An error occured while trying to enable Alvirex Module. Err: {0}", ex.Message);
                }
                if (enableModuleResult)
                    log.Informantion(method, "Alvirex Module successfully enabled.");
                else
                    log.Warning(method, "Failed to enable Alvirex Module.");

                context.Dialogue.AddStepResult(enableModuleResult,
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_SUCCESS, 1, 2, 3),
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_FAILED, 1, 2, 3));
                result = enableModuleResult;
                #endregion

                #region Fix Date.js
                if (result)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_PERSIAN_DATE_FIXJS);
                    // Passes true where EnablePersianDate passes false for the same script fix.
                    result = result && CRMUtility.Instance.FixDateJs(true);
                    context.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_PERSIAN_DATE_FIXJS_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_PERSIAN_DATE_FIXJS_FAILED, 1, 2, 3));
                }
                #endregion

                #region do IISreset
                // Reached only if both the module change and the script fix succeeded.
                if (result)
                {
                    log.Informantion(method, "Trying to execute 'IIS Reset'.");
                    context.Dialogue.SetMessage(ResourceStrings.STEP_IIS_RESET);
                    // CRMUtility.Run executes the command with a progress callback that sends its
                    // first value to SecondaryProgress. The bool that Run returns overwrites
                    // result, replacing what the lambda assigned inside.
                    result = CRMUtility.Instance.Run(() =>
                    {
                        // The third argument is 30 * 1000, which is 30000.
                        result = utils.DosCommand("IISRESET", "", 30 * 1000);
                        return result;
                    }, (x, y) =>
                    {
                        context.Dialogue.SecondaryProgress = x;
                    },
                    null, false, 240, 5);

                    context.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_IIS_RESET_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_IIS_RESET_FAILED, 1, 2, 3));
                }
                #endregion
            }
            catch (Exception ex)
            {
                log.Error(method, "An error occured while trying to 'Enable Persian Date'. Err:{0}", ex.Message);
            }
            // The final dialogue message is always set, choosing the success or failure text from
            // result.
            if (result) log.Informantion(method, "Persian Date Successfully Enabled.");
            context.Dialogue.SetMessage(result ?
                string.Format(ResourceStrings.OPERATION_DISABLE_PERSIAN_SUCCESS, 1, 2, 3) :
                string.Format(ResourceStrings.OPERATION_DISABLE_PERSIAN_FAILED, 1, 2, 3)
            );
            return result;
        }
        #endregion
        #region SyncBuild
        /// <summary>
        /// Builds a translation zip from the SharePoint repository. It loads all repository labels,
        /// merges them into the default translation Excel XML, and writes a zip to the user's
        /// Personal folder. The zip holds that merged XML plus every other entry of the default
        /// archive. It returns true only if the zip file exists afterwards.
        /// </summary>
        public bool SyncBuildArchive(InstallationOptions context)
        {

            string method = "SyncBuild";
            bool has = false;

            #region Params
            SyncOptions options = context.SynchOptions;
            #endregion
            try
            {
                var dialoge = context.Dialogue;
                dialoge.SetHeader("Build Repository");
                dialoge.NumberOfSteps = 3;
                dialoge.SecondaryProgress = 0;
                dialoge.PrimaryProgress = 0;
                dialoge.Display();
                // rx is assigned a new context here but is replaced by repoSource below before
                // use, so all reads go to the SharePoint-backed context.
                XrmTranslationDataContext rx, repoSource;
                repoSource = new XrmTranslationDataContext();
                rx = new XrmTranslationDataContext();
                // Connects with the SharePoint URL, user name and password from SynchOptions, with
                // null as the second argument.
                repoSource.Initalize(context.SynchOptions.SPUrl, null, options.SPUserName, options.SPPassword);

                // A failed connection throws. The catch logs it and the method returns false with
                // the failure message.
                if (!repoSource.IsConnected())
                {
                    throw new Exception(string.Format("Failed yo open SharePoint. Url: '{0}", options.SPUrl));
                }
                else
                    rx = repoSource;

                log.Informantion(method, "Repository Successfully Opened.");

                var source = rx;
                dialoge.SetMessage(string.Format("Loading From:{0}", "repository"));
                // The callback sends progress to SecondaryProgress and returns true on each
                // report.
                source.LocalizedLabels.ProgressCallBack = (x, r) => { dialoge.SecondaryProgress = x; return true; };
                var data = source.LocalizedLabels.GetData();
                log.Informantion(method, "{0} Entries Successfully loaded from Repository", data.Count);
                dialoge.AddStepResult(true, string.Format("{0} Entries Successfully loaded from Repository", data.Count), "");

                // The merge target is the default translation Excel XML from UtilsEx, not an empty
                // template.
                var xl = new ExcelDataContext(UtilsEx.GetDefaultTranslationExcelXml());
                dialoge.SetMessage("Building Archive...");
                // Repository labels are merged into the default labels before saving, so the
                // archive carries both.
                xl.LocalizedLabels.Merge(source.LocalizedLabels);
                xl.LocalizedLabels.ProgressCallBack = (x, r) => { dialoge.SecondaryProgress = x; return true; };
                xl.Save();
                string file = string.Empty;
                var defaultArchive = UtilsEx.GetDefaultTranslationZip(true);
                var collected = new TranslationZipFile();
                // The merged XML goes in under the name CrmTranslations.xml. The loop below skips
                // the default archive's entry of that name, so the archive holds only one copy of
                // it.
                collected.AddFile("CrmTranslations.xml", xl.Xl.XmlDocument.OuterXml);
                foreach (var e in defaultArchive.Entries)
                {
                    // Other entries are copied with their content and FileEncoding.
                    if (e.Name != "CrmTranslations.xml")
                        collected.AddFile(e.Name, e.GetContent(), e.FileEncoding);
                }

                // The file name comes from CRMUtility.GetNowVersion with the prefix
                // DefaultTranslation and extension zip, placed in the Personal special folder.
                file = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), CRMUtility.Instance.GetNowVersion("DefaultTranslation", "zip"));
                collected.SaveAs(file);
                // Success is judged by the file being on disk after SaveAs, not by a return value.
                has = System.IO.File.Exists(file);

                dialoge.AddStepResult(has, string.Format("Archive Successfully Created.", data.Count), "");

                if (has)
                {
                    dialoge.SetMessage(string.Format("Archive Successfully Built: {0}", file));
                }
            }
            catch (Exception ex)
            {
                log.Error(method, "An error occured while trying to build archive: {0}",
                    ex.Message
                    );
            }
            // Covers both an exception and a missing file, since has stays false in either case.
            if (!has)
            {
                context.Dialogue.SetMessage(string.Format("Archive Built Failed."));
            }
            return has;
        }
        #endregion
        #region SyncApply
        /// <summary>
        /// Saves the changes held by SynchOptions.ApplyContext. A repository context with
        /// SaveAsFileName set has its selected changes copied into a new Excel template, and the
        /// save goes there. Otherwise the context is saved in place. Excel targets are also written
        /// to a file whose name is stored in FileName2.
        /// </summary>
        public bool SyncApply(InstallationOptions context)
        {
            var result = false;
            var method = "SyncApply";
            try
            {
                context.Dialogue.SetHeader("Applying Translation Changes");
                var target = context.SynchOptions.ApplyContext;
                // A missing apply context throws ArgumentException. The catch turns it into a
                // false result and the failure message.
                if (target == null)
                    throw new ArgumentException(string.Format("Apply DataContext is NULL."));

                log.Informantion(method, "Applying {0} Changes to:", target);

                if (target.IsRepository)
                {
                    // A non-blank SaveAsFileName redirects a repository apply into a new Excel
                    // file. Only SelectedChanges are copied, not the whole repository.
                    if (!string.IsNullOrWhiteSpace(context.SynchOptions.SaveAsFileName))
                    {
                        var xl = new ExcelDataContext(DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks.ExcelXmlFile.Template.Clone());
                        var i = 0;
                        foreach (var change in target.LocalizedLabels.SelectedChanges)
                        {
                            xl.LocalizedLabels.Insert(change);
                            i++;
                            // The +1 in the divisor keeps the bar below 100 inside the loop. For 3
                            // selected changes it shows 25, 50, then 75.
                            context.Dialogue.SecondaryProgress = ((i) * 100 / (target.LocalizedLabels.SelectedChanges.Count + 1));
                        }
                        // After this, target is an ExcelDataContext, so the repository cleanup
                        // below is skipped and the Excel branch further down saves the file.
                        target = xl;
                    }
                }
                target.LocalizedLabels.ProgressCallBack = (x, r) => { context.Dialogue.SecondaryProgress = x; return true; };
                // Still true only for a repository apply with no SaveAsFileName. A Modified row
                // whose Fa text equals its original Fa is reset to Normal before Save.
                if (target.IsRepository)
                {
                    foreach (var row in target.LocalizedLabels.Changes)
                    {
                        // Rows with no Original are left alone, whatever their status.
                        if (row.Original != null && row.Original.Fa == row.Fa)
                        {
                            if (row.Status == RowStatus.Modified)
                            {
                                row.SetStatus(RowStatus.Normal);
                            }
                        }
                    }
                }
                // For Excel targets this Save is followed by a second save to an explicit path
                // below.
                target.Save();
                if (target is ExcelDataContext)
                {
                    var xl = (target as ExcelDataContext).Xl;
                    if (xl != null)
                    {
                        // The path is the Excel file's own name if set, otherwise SaveAsFileName,
                        // otherwise a GetNowVersion name with prefix CrmTranslation and extension
                        // xml in the Personal folder. FileName2 keeps the chosen path for the
                        // success message.
                        context.SynchOptions.FileName2 =
                            !string.IsNullOrWhiteSpace(xl.FileName) ? xl.FileName :
                            (!string.IsNullOrWhiteSpace(context.SynchOptions.SaveAsFileName) ? context.SynchOptions.SaveAsFileName :
                            Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                            CRMUtility.Instance.GetNowVersion("CrmTranslation", "xml")));
                        xl.Save(context.SynchOptions.FileName2);
                    }
                }

                // Cleared after a successful apply, so the next SyncApply does not redirect into a
                // file again unless a new name is set. An apply that throws leaves it unchanged.
                context.SynchOptions.SaveAsFileName = "";
                result = true;
            }
            catch (Exception ex)
            {
                log.Error(method, "An error occured while trying to apply changes. Err:{0}", ex.Message);
            }
            context.Dialogue.SetMessage(result ? @"Changes Successfully Applied to : <br/> " + context.SynchOptions.FileName2 : "Failed to apply changes.");
            return result;
        }
        #endregion
        #region Synch
        /// <summary>
        /// Compares two translation sources named in SynchOptions.FileName1 and FileName2. Each
        /// name can be the repository, a new empty template, the factory default, or an Excel XML
        /// path. Filtered source rows are merged into the target by unique id, or the matching
        /// repository rows are marked Modified. The target is then published in Objects and Result.
        /// </summary>
        public bool Synch(InstallationOptions context)
        {
            bool result = false;
            var method = "Synch";
            ITranslationDataContext source = null, target = null;
            // Reserved names, compared in lower case against FileName1 and FileName2. Any other
            // value is treated as a file path.
            var repository = "repository"; var newFile = "new"; var factory = "factory";
            try
            {
                #region set params
                var options = context.SynchOptions;
                context.Dialogue.SetHeader(string.Format(ResourceStrings.OPERATION_SYNCH));
                context.Dialogue.NumberOfSteps = 3;
                #region FileName1, FileName1
                // Blank names get defaults, and the two checks after this one fill each side on
                // its own. A blank FileName1 with FileName2 = "a.xml" becomes repository against
                // a.xml.
                if (string.IsNullOrWhiteSpace(options.FileName1) && string.IsNullOrWhiteSpace(options.FileName2))
                {
                    options.FileName1 = repository;
                    options.FileName2 = newFile;
                }
                if (string.IsNullOrWhiteSpace(options.FileName1))
                {
                    options.FileName1 = repository;
                }
                if (string.IsNullOrWhiteSpace(options.FileName2))
                {
                    options.FileName2 = newFile;
                }
                #endregion
                // Maps null to an empty string so the builder can call ToLowerInvariant safely. An
                // empty name then falls through to the file branch and raises
                // FileNotFoundException.
                Func<string, string> filename = fname => (fname == null ? "" : fname);
                // Builds one data context per name. repository connects to SharePoint and throws
                // if the connection fails. new clones the empty Excel template. factory loads the
                // default translation Excel XML. Anything else must be an existing file, which is
                // opened and validated before it is wrapped.
                Func<string, ITranslationDataContext> factoryBuilder = (fileName) =>
                {
                    ITranslationDataContext dataContext = null;
                    if (fileName.ToLowerInvariant() == repository)
                    {
                        var rx = new XrmTranslationDataContext();
                        rx.Initalize(
                            context.SynchOptions.SPUrl,
                            null, options.SPUserName, options.SPPassword);
                        if (!rx.IsConnected())
                        {
                            throw new Exception(string.Format("Failed yo open SharePoint. Url: '{0}", options.SPUrl));
                        }
                        else
                            dataContext = rx;
                    }
                    else if (fileName.ToLowerInvariant() == newFile)
                    {
                        dataContext = new ExcelDataContext(DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks.ExcelXmlFile.Template.Clone());
                    }
                    else if (fileName.ToLowerInvariant() == factory)
                    {
                        dataContext = new ExcelDataContext(UtilsEx.GetDefaultTranslationExcelXml());
                    }
                    else
                    {
                        // Missing files throw here, before ExcelXmlFile is created.
                        if (!File.Exists(fileName))
                            throw new FileNotFoundException(string.Format("File Not Found: {0}", fileName));

                        var xl = new ExcelXmlFile();
                        xl.Open(fileName);
                        xl.Validate();
                        dataContext = new ExcelDataContext(xl);
                    }
                    return dataContext;
                };
                #endregion

                // Source is built first, so a bad source name fails before the target is opened.
                source = factoryBuilder(filename(options.FileName1));
                if (source == null)
                {
                    throw new InvalidProgramException(string.Format("Failed to open source: {0}", options.FileName1));
                }
                target = factoryBuilder(filename(options.FileName2));
                if (target == null)
                {
                    throw new InvalidProgramException(string.Format("Failed to open target: {0}", options.FileName2));
                }
                context.Dialogue.SetMessage(string.Format(ResourceStrings.STEP_SYNCH_READ, options.FileName1));
                #region load source

                source.LocalizedLabels.ProgressCallBack = (x, r) => { context.Dialogue.SecondaryProgress = x; return true; };
                // The filter is set on the source's labels before GetData, and OnlyNotTranslated
                // and Keyword are applied again below.
                source.LocalizedLabels.Filter = options.Filter;
                log.Informantion(method, "Loading data from:{0}", options.FileName1);
                source.LocalizedLabels.GetData();
                log.Informantion(method, "{0} Entries Successfuly Loaded From :{1}", source.LocalizedLabels.Rows.Count, options.FileName1);
                context.Dialogue.AddStepResult(true,
                    string.Format(ResourceStrings.STEP_SYNCH_READ_SUCCESS, source.LocalizedLabels.Rows.Count, options.FileName1),
                    string.Format(ResourceStrings.STEP_SYNCH_READ_FAILED, options.FileName1)
                    );
                #endregion
                // With OnlyNotTranslated off, changes refers to the source's own Rows list rather
                // than a copy. A keyword filter replaces it with a new list.
                List<DRANOZA.Alvirex.CRM2016.Translation.Data.LocalizedLableRow> changes =
                    options.Filter.OnlyNotTranslated ?
                        source.LocalizedLabels.Rows.Where(x => !(x.IsTranslated)).ToList()
                        : source.LocalizedLabels.Rows;

                // The keyword is lower-cased and written back into the shared filter options, so
                // it stays lower-cased after this call.
                options.Filter.Keyword = options.Filter.Keyword == null ? "" : options.Filter.Keyword.ToLowerInvariant();
                // En is lower-cased before the comparison, but Fa is compared as stored against
                // the lower-cased keyword. A blank keyword keeps every row.
                changes =
                    string.IsNullOrWhiteSpace(options.Filter.Keyword) ? changes :
                    changes.Where(r =>
                        ((r.En != null && r.En.ToLowerInvariant().Contains(options.Filter.Keyword))
                        || (r.Fa != null && r.Fa.Contains(options.Filter.Keyword)))
                            ).ToList();
                // total is the filtered count. With total = 0 the loop below never runs, so the
                // division by total cannot happen.
                int total = changes.Count, progressValue = 0;
                #region compare

                // When both sides are the repository, the target is not loaded at all. It becomes
                // the source, and the filtered rows are flagged Modified so they appear as
                // changes.
                if (source.IsRepository && target.IsRepository)
                {
                    target = source;

                    foreach (var i in changes)
                    {
                        var r = i as LocalizedLableRow;
                        r.SetStatus(RowStatus.Modified);
                    }
                }
                else
                {

                    target.LocalizedLabels.ProgressCallBack = (x, r) => { context.Dialogue.SecondaryProgress = x; return true; };
                    log.Informantion(method, "Loading data from:{0}", options.FileName2);
                    context.Dialogue.SetMessage(string.Format(ResourceStrings.STEP_SYNCH_READ, options.FileName2));
                    target.LocalizedLabels.GetData();
                    log.Informantion(method, "{0} Entries Successfuly Loaded From :{1}", target.LocalizedLabels.Rows.Count, options.FileName2);
                    context.Dialogue.AddStepResult(true,
                        string.Format(ResourceStrings.STEP_SYNCH_READ_SUCCESS, target.LocalizedLabels.Rows.Count, options.FileName2),
                        string.Format(ResourceStrings.STEP_SYNCH_READ_FAILED, options.FileName2)
                    );
                    context.Dialogue.SetMessage(string.Format(ResourceStrings.STEP_SYNCH_COMPARE));
                    // For each filtered source row, a target row with the same unique id gets the
                    // source's non-blank En, Fa and Ar. Blank source values keep the target's
                    // text. Rows with no match are inserted.
                    foreach (var change in changes)
                    {
                        var r = change as LocalizedLableRow;
                        DRANOZA.Alvirex.CRM2016.Translation.Data.LocalizedLableRow match = target.LocalizedLabels.GetByIdString(r.GetUniqueId()) as LocalizedLableRow;
                        if (match != null)
                        {
                            if (!string.IsNullOrWhiteSpace(r.En))
                                match.En = r.En;
                            if (!string.IsNullOrWhiteSpace(r.Fa))
                                match.Fa = r.Fa;
                            if (!string.IsNullOrWhiteSpace(r.Ar))
                                match.Ar = r.Ar;
                        }
                        else
                        {
                            target.LocalizedLabels.Insert(change);
                        }
                        progressValue++;
                        // For total = 4 the bar shows 25, 50, 75, then 100.
                        context.Dialogue.SecondaryProgress = ((progressValue) * 100 / total);
                    }
                }
                #endregion
                #region report results
                // The merged target is published both under the SyncTarget key and as
                // Result.Object.
                context.Objects.Add("SyncTarget", target);
                context.Result.Object = target;
                context.Dialogue.AddStepResult(true,
                    string.Format(ResourceStrings.STEP_SYNCH_COMPARE_SUCCESS),
                    string.Format(ResourceStrings.STEP_SYNCH_COMPARE_FAILED)
                    );
                result = true;
                context.Dialogue.SetItem(string.Format("{0}", target, ToString()));
                #endregion
            }
            catch (Exception ex)
            {
                log.Error(method, "An error occured in synchronization. Error: {0}", ex.Message);
            }
            if (result)
            {
                // This branch is reached only when result is true, which means target was
                // assigned.
                log.Informantion(method, "{0} Successfully Comapred with {1}. {2} Changes Discovered", context.SynchOptions.FileName1,
                    context.SynchOptions.FileName2, target.LocalizedLabels.Changes.Count);
                context.Dialogue.SetMessage(string.Format(ResourceStrings.OPERATION_SYNCH_SUCCESS, target.LocalizedLabels.Changes.Count,
                    context.SynchOptions.FileName1, context.SynchOptions.FileName2));
            }
            else
            {
                log.Informantion(method, "Failed to Comare {0} with {1}", context.SynchOptions.FileName1, context.SynchOptions.FileName2);
                context.Dialogue.SetMessage(string.Format(ResourceStrings.OPERATION_SYNCH_FAILED, context.SynchOptions.FileName1,
                    context.SynchOptions.FileName2));
            }

            return result;
        }
        #endregion
        #region Enable Persian Date
        /// <summary>
        /// Installs the assembly that holds BeldeTo in the GAC, then enables the module. The
        /// result is true only if both succeed.
        /// </summary>
        public bool EnablePersianDate_EnableCrmModule(InstallationOptions context)
        {
            string method = "Enable Alvirex Module";
            bool result = false;
            try
            {
                // Uses the enable-Persian-date header and a five-step count, although this method
                // adds only two step results.
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE);
                context.Dialogue.NumberOfSteps = 5;
                context.Dialogue.Display();

                #region installing assembly 

                context.Dialogue.SetMessage(ResourceStrings.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES);
                log.Informantion(method, "Installing common assemblies in Global Assembly Cache.");
                // The assembly that defines BeldeTo is the one placed in the assembly cache.
                var assembly = typeof(DRANOZA.Alvirex.BeldeTo.CRM2016.BeldeTo).Assembly;
                // installInGac runs inside CRMUtility.Run. Each progress value goes both to
                // SecondaryProgress and to the options' RaiseProgress with the assembly's full
                // name.
                result =
                    CRMUtility.Instance.Run(
                    () => { return installInGac(assembly); },
                    (p, s) =>
                    {
                        context.Dialogue.SecondaryProgress = p;
                        context.RaiseProgress(string.Format("Install Alvirex Module (In GAC) :{0}", assembly.FullName), p);
                    },
                    null, false, 240, 5
                    );

                if (result)
                    log.Informantion(method, "Common assemblies successfully installed in Global Assembly Cache.");
                else
                    log.Error(method, "Failed to install common assembies in 'Global Assembly Cache'.");

                context.Dialogue.AddStepResult(result,
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_SUCCESS, 1, 2, 3),
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_FAILED, 1, 2, 3));
                #endregion
                #region install the module 
                bool enableModuleResult = false;
                try
                {
                    log.Informantion(method, "Trying to enable Alvirex Module.");
                    // DoEnable runs inside SyncInvoke.Invoke and then once more directly. The
                    // later direct call sets enableModuleResult, and an exception from either call
                    // reaches the catch below.
                    SyncInvoke.Invoke<bool>(
                        () =>
                        {
                            enableModuleResult = context.Module.DoEnable();
                            return enableModuleResult;
                        }
                        );
                    enableModuleResult = context.Module.DoEnable();

                }
                catch (Exception ex)
                {
                    log.Error(method, "An error occured while trying to enable Alvirex Module. Err: {0}", ex.Message);
                }
                if (enableModuleResult)
                    log.Informantion(method, "Alvirex Module successfully enabled.");
                else
                    log.Warning(method, "Failed to enable Alvirex Module.");

                context.Dialogue.AddStepResult(enableModuleResult,
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_SUCCESS, 1, 2, 3),
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_FAILED, 1, 2, 3));
                // The module step is attempted and recorded even when the cache install failed.
                // The overall result is true only if both were true.
                result = result && enableModuleResult;
                #endregion
            }
            catch (Exception ex)
            {
                log.Error(method, "An error occured while trying to 'Enable Alvirex Module'. Err:{0}", ex.Message);
            }
            if (result) log.Informantion(method, "Alvirex Module Successfully Enabled.");
            context.Dialogue.SetMessage(result ?
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS, 1, 2, 3) :
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED, 1, 2, 3)
            );
            return result;
        }

        /// <summary>
        /// Runs IISRESET through CRMUtility.Run as a single dialogue step. It reports progress to
        /// both the dialogue and RaiseProgress, and returns whether the run succeeded.
        /// </summary>
        public bool IISReset(InstallationOptions context)
        {
            string method = "PersianDate IISREET";
            bool result = false;
            try
            {
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE);
                context.Dialogue.NumberOfSteps = 5;
                context.Dialogue.Display();

                #region do IISreset
                log.Informantion(method, "Trying to execute 'IIS Reset'.");
                context.Dialogue.SetMessage(ResourceStrings.STEP_IIS_RESET);
                // The lambda's own assignment to result is replaced by Run's return value.
                result = CRMUtility.Instance.Run(() =>
                {
                    result = utils.DosCommand("IISRESET", "", 30 * 1000);
                    return result;
                }, (x, y) =>
                {
                    context.Dialogue.SecondaryProgress = x;
                    context.RaiseProgress(@"IISRESET...", x);
                },
                null, false, 240, 5);

                context.Dialogue.AddStepResult(result,
                    string.Format(ResourceStrings.STEP_IIS_RESET_SUCCESS, 1, 2, 3),
                    string.Format(ResourceStrings.STEP_IIS_RESET_FAILED, 1, 2, 3));
                #endregion
            }
            catch (Exception ex)
            {
                log.Error(method, "An error occured while trying to execute IISRESET. Err:{0}", ex.Message);
            }
            if (result) log.Informantion(method, "IISRESET Sccessfully Executed.");
            context.Dialogue.SetMessage(result ?
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS, 1, 2, 3) :
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED, 1, 2, 3)
            );
            return result;
        }

        /// <summary>
        /// Runs three script fixes from CrmModuleContext.Instance.Utils, each with false, and
        /// records them as one dialogue step. It succeeds only if all three succeed.
        /// </summary>
        public bool EnablePersianDate_FixDateJs(InstallationOptions context)
        {
            string method = "EnablePersianDate_FixDateJs";
            bool result = false;
            try
            {
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE);
                context.Dialogue.NumberOfSteps = 5;
                context.Dialogue.Display();

                #region Fix Date.js
                context.Dialogue.SetMessage(ResourceStrings.STEP_PERSIAN_DATE_FIXJS);
                result = CrmModuleContext.Instance.Utils.FixDateJs(false);
                // The && short-circuits, so once a fix returns false the later fixes are not
                // called.
                result = result && CrmModuleContext.Instance.Utils.FixWallJs(false);
                result = result && CrmModuleContext.Instance.Utils.FixActionJsForWijmo(false);
                context.Dialogue.AddStepResult(result,
                    string.Format(ResourceStrings.STEP_PERSIAN_DATE_FIXJS_SUCCESS, 1, 2, 3),
                    string.Format(ResourceStrings.STEP_PERSIAN_DATE_FIXJS_FAILED, 1, 2, 3));
                #endregion
            }
            catch (Exception eex)
            {
                log.Error(method, "An error occured while trying to 'Enable Persian Date'. Err:{0}", eex.Message);
            }
            if (result) log.Informantion(method, "Operation 'Fix Date.Js' Successfully Completed.");
            context.Dialogue.SetMessage(result ?
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS, 1, 2, 3) :
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED, 1, 2, 3)
            );
            return result;
        }

        /// <summary>
        /// Installs the SQL CLR components on a SQL instance returned by GetSqlInstance, inside
        /// ImpersonatedInvoke. Progress goes through RaiseProgress and not through dialogue steps.
        /// A blank instance or a failed install gives false with a warning.
        /// </summary>
        public bool EnablePersianDate_InstallSqlClr_Deprecated(InstallationOptions context)
        {
            string method = "EnablePersianDate_InstallSqlClr";
            bool result = false;
            try
            {
                #region install Sql Clr Componenets
                context.RaiseProgress("Install 'Sql Functions'", 0);
                log.Debug(method, "Trying to install 'Sql Clr Components. SqlInstance:{0}", context.SqlInstanceName);


                // A blank instance skips the install entirely, leaving sql_result false.
                var sqlInstance = context.GetSqlInstance(true, true, true);

                bool sql_result = false;
                if (!string.IsNullOrWhiteSpace(sqlInstance))
                {
                    // The install runs inside ImpersonatedInvoke, wrapped in CRMUtility.Run with
                    // 30 and 2 as its last two arguments. Its outcome comes back through the
                    // captured sql_result.
                    context.ImpersonatedInvoke(() =>
                    {

                        sql_result = CRMUtility.Instance.Run(
                        () =>
                        {
                            SqlHelper sql = new SqlHelper();
                            return sql.Install(context);
                        },
                        (x, y) =>
                        {
                            context.RaiseProgress("Install SQL Functions.", x);
                        },
                        null, false, 30, 2
                        );
                    });
                }
                else
                {
                    log.DebugFormat("Invalid or Missing 'Sql Instance Name'. We failed to obtain a valid 'Sql Serve Instnace' to install 'Sql Components'. Probably user has canceled this operation. ");
                }
                result = sql_result;
                if (!result)
                    log.WarnFormat(method,
                        "Failed to 'Install Sql Components'. Probably the User has canceled this operation. These components should be installed later thru the UI." +
                        "We tried Server Name: '{0}', User Name:'{1}. ",
                        sqlInstance, context.UserName
                        );
                else
                    log.Informantion(method, "'Sql Components' Successfully Installed.'. Server Name: '{0}'", sqlInstance);
                // Progress is pushed to 100 once the install attempt is over, whether it failed or
                // not, unless an exception occurred before this line.
                context.RaiseProgress("Install SQL Functions.", 100);
                #endregion
            }
            catch (Exception eex)
            {
                log.Error(method, "An error occured while trying to 'InstallSqlSclr'. Err:{0}", eex.Message);
            }

            if (result)
            {
                log.Informantion(method, "'Sql Functions' Successfully Installed.");
            }
            else
            {
                // GetSqlInstance is called again here with all false arguments only to name the
                // server in the warning.
                log.WarnFormat("Failed to install 'Sql Functions'. Usually this happens when the curret user does not have the required privildges. " +
                    "'Sql Functions' can be fized later using the interface. The SQL server tried was: '{0}'", context.GetSqlInstance(false, false, false));
            }
            context.Dialogue.SetMessage(result ?
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS, 1, 2, 3) :
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED, 1, 2, 3)
            );
            return result;
        }

        /// <summary>
        /// Five steps: install the assembly defining GlobalInsance in the cache, enable the module,
        /// fix the date script, install the SQL CLR components, and run IISRESET. The module step
        /// is always tried. The last three run only while every earlier step has succeeded.
        /// </summary>
        public bool EnablePersianDate(InstallationOptions context)
        {
            string method = "EnablePersianDate";
            bool result = false;
            try
            {
                context.Dialogue.SetHeader(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE);
                context.Dialogue.NumberOfSteps = 5;
                context.Dialogue.Display();

                #region installing assembly 

                context.Dialogue.SetMessage(ResourceStrings.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES);
                log.Informantion(method, "Installing common assemb;ies in Global Assembly Cache.");
                var assembly = typeof(GlobalInsance).Assembly;
                result =
                    CRMUtility.Instance.Run(
                    () => { return installInGac(assembly); },
                    (p, s) => { context.Dialogue.SecondaryProgress = p; },
                    null, false, 240, 5
                    );

                if (result)
                    log.Informantion(method, "Common assemblies successfully installed in Global Assembly Cache.");
                else
                    log.Error(method, "Failed to install common assembies in 'Global Assembly Cache'.");

                context.Dialogue.AddStepResult(result,
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_SUCCESS, 1, 2, 3),
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_FAILED, 1, 2, 3));
                #endregion
                #region install the module 
                // Not gated on the cache install, so the module is enabled and its step recorded
                // even when that install failed.
                bool enableModuleResult = false;
                try
                {
                    log.Informantion(method, "Trying to enable Alvirex Module.");
                    enableModuleResult = context.Module.DoEnable();
                }
                catch (Exception ex)
                {
                    log.Error(method, "An error occured while trying to enable Alvirex Module. Err: {0}", ex.Message);
                }
                if (enableModuleResult)
                    log.Informantion(method, "Alvirex Module successfully enabled.");
                else
                    log.Warning(method, "Failed to enable Alvirex Module.");

                context.Dialogue.AddStepResult(enableModuleResult,
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_SUCCESS, 1, 2, 3),
                string.Format(ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_FAILED, 1, 2, 3));
                // Keeps false after a failed cache install, otherwise takes the module result.
                // This gates the remaining steps.
                result = (!result) ? false : enableModuleResult;
                #endregion
                #region Fix Date.js
                if (result)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_PERSIAN_DATE_FIXJS);
                    result = result && CRMUtility.Instance.FixDateJs(false);
                    context.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_PERSIAN_DATE_FIXJS_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_PERSIAN_DATE_FIXJS_FAILED, 1, 2, 3));
                }
                #endregion
                #region InstallSqlClr
                if (result)
                {
                    log.Debug(method, "Trying to install 'Sql Clr Components. SqlInstance:{0}", context.SqlInstanceName);
                    context.Dialogue.SetMessage(ResourceStrings.STEP_INSTALL_SQL_CLR_COMPONENTS);

                    // The SQL install runs through CRMUtility.Run with 120 and 2 as its last two
                    // arguments, and with progress sent to SecondaryProgress.
                    result = CRMUtility.Instance.Run(() =>
                    {
                        var sql = new SqlHelper();
                        return sql.Install(context);
                    },
                    (x, y) =>
                    {
                        context.Dialogue.SecondaryProgress = x;
                    },
                    null, false, 120, 2
                    );

                    result = (!result) ? false : result;
                    context.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_INSTALL_SQL_CLR_COMPONENTS_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_INSTALL_SQL_CLR_COMPONENTS_FAILED, 1, 2, 3));
                    if (!result)
                        log.Error(method, "Failed to 'Install Sql Clr Components.");
                    else
                        log.Informantion(method, "'Sql Clr Componnets' Successfully Installed.'");
                }
                #endregion
                #region do IISreset
                // Reached only when all four earlier steps succeeded.
                if (result)
                {
                    log.Informantion(method, "Trying to execute 'IIS Reset'.");
                    context.Dialogue.SetMessage(ResourceStrings.STEP_IIS_RESET);
                    result = CRMUtility.Instance.Run(() =>
                    {
                        result = utils.DosCommand("IISRESET", "", 30 * 1000);
                        return result;
                    }, (x, y) =>
                    {
                        context.Dialogue.SecondaryProgress = x;
                    },
                    null, false, 240, 5);

                    context.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_IIS_RESET_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_IIS_RESET_FAILED, 1, 2, 3));
                }
                #endregion
            }
            catch (Exception eex)
            {
                log.Error(method, "An error occured while trying to 'Enable Persian Date'. Err:{0}", eex.Message);
            }
            if (result) log.Informantion(method, "Persian Date Successfully Enabled.");
            context.Dialogue.SetMessage(result ?
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS, 1, 2, 3) :
                string.Format(ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED, 1, 2, 3)
            );
            return result;
        }
        #endregion
        #region InstallLangPack

        /// <summary>
        /// Installs The User Language Pack
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool InstallLanguagePack(InstallationOptions context)
        {
            bool has = false;
            // ExtractDlls is turned off before the step count is set and again after the discovery
            // check, so the export never extracts DLLs here.
            context.ExportTranslationOptions.ExtractDlls = false;
            #region shared stup

            // Twelve steps are announced before any work starts.
            context.Dialogue.NumberOfSteps = 12;
            #endregion
            #region InstallLangPack (Persian by default)
            string method = "InstallLanguagePack";
            LangPackInstallationOptions options = context.LangPackInstallOptions;

            try
            {

                log.Informantion(method, "'InstallLanguagePack Starts.'");
                // A null discovery service aborts the install through the catch, and the
                // deploy-failed message is shown.
                if (context.GetOrganizationServiceHelper().TryGetDiscoverService(true, true) == null)
                {
                    throw new Exception(string.Format("Invalid Context. Failed to connect to 'Discovery Service'. "));
                }

                // The translation file comes from the language pack install options and is copied
                // into the export options, which BuildTranslationZip receives with the rest of the
                // options.
                context.ExportTranslationOptions.TranslationFileName = options.TranslationFileName;
                context.ExportTranslationOptions.ExtractDlls = false;

                {
                    TranslationZipFile archive = UtilsEx.BuildTranslationZip(context);
                    var xl = archive.GetExcelXmlFile();
                    var rows = xl.LocalizedLabels.Labels.Where(x => x.GetLabelCell("1065").Value.Contains("foros")).ToList();

                    // Builds the language pack for "1065" from the Excel XML inside the freshly
                    // built archive.
                    var langPack = UtilsEx.Build("1065", xl, context);
                    context.Dialogue.SetHeader(ResourceStrings.OPERATION_DEPLOY);
                    // The archive is put on the options before Deploy is called.
                    context.UserTranslationArchive = archive;
                    has = langPack.Deploy(context);

                    #region Set Installation Status
                    if (has)
                    {
                        // The installed version is recorded as soon as Deploy succeeds, before
                        // PostDeploy runs. A failing PostDeploy therefore still leaves the version
                        // set while the method returns false.
                        CRMUtility.Instance.SetLangPackInstalledVersion(langPack.Language, langPack.Version.ToString());
                        // The final result is PostDeploy's result, so both deploy phases must
                        // succeed.
                        has = langPack.PostDeploy(context);
                        if (context.GetOrganizationServiceHelper().OrganizationExists(context.OrganizationName))
                        {
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this logs the whole exception rather than only
                // its message.
                log.Error(method, "An error occured while trying to 'Install Language Pack. Err:{0}", ex);
                has = false;
            }
            log.Returns(has, method);
            if (has)
                context.Dialogue.SetMessage(string.Format(ResourceStrings.OPERATION_DEPLOY_SUCCESS, 1, 2, 3));
            else
                context.Dialogue.SetMessage(string.Format(ResourceStrings.OPERATION_DEPLOY_FAILED, 1, 2, 3));
            return has;
            #endregion

        }


        #endregion

        #region CreateTranslationArchive
        /// <summary>
        /// Builds the translation zip from the organization and saves it to OutPutFileName. Success
        /// means the file exists afterwards. It has no try block, so exceptions, including the
        /// connection issue below, reach Execute's catch.
        /// </summary>
        public bool CreateTranslationArchive(InstallationOptions context)
        {
            bool result = false;

            context.Dialogue.SetHeader(ResourceStrings.OPERATION_EXPORT_TRANSLATION);
            context.Dialogue.NumberOfSteps = 3;
            context.Dialogue.PrimaryProgress = 0;
            context.Dialogue.SecondaryProgress = 0;

            // A null organization service stops the export with an Organization_Connection_Failed
            // issue that names the server URL, organization and user.
            if (context.GetOrganizationServiceHelper().TryGetService(true, false) == null)
            {
                throw context.CreateIssue(string.Format("Invalid 'Crm Connection. This operation requires a valid connectio to 'CRM Organization Service'. Please verfify connection settings. Url:'{0}', Organization Name:'{1}', User:'{2}'", context.ServerUrl, context.OrganizationName, context.UserName), KnownIssues.Organization_Connection_Failed);
            }


            TranslationZipFile result1 = UtilsEx.BuildTranslationZip(context);
            result1.SaveAs(context.ExportTranslationOptions.OutPutFileName);
            // Success is checked on disk. A SaveAs that writes nothing gives false and the
            // export-failed message.
            result = System.IO.File.Exists(context.ExportTranslationOptions.OutPutFileName);
            if (result)
            {
                context.Dialogue.SetMessage(
                    string.Format(ResourceStrings.OPERATION_EXPORT_TRANSLATION_SUCCESS,
                    context.ExportTranslationOptions.OutPutFileName));
                context.Dialogue.SetItem("");
            }
            else
                context.Dialogue.SetMessage(ResourceStrings.OPERATION_EXPORT_TRANSLATION_FAILED);
            return result;
        }
        #endregion



        #region BuildLangPack
        /// <summary>
        /// Builds the "1065" pack with an empty string as its second argument and deploys it. A
        /// null pack gives false without calling Deploy. Exceptions are left to Execute.
        /// </summary>
        public bool BuildLangPaxk(InstallationOptions context)
        {
            bool result = false;
            var pack = UtilsEx.Build("1065", "", context);
            result = pack != null;
            result = result && pack.Deploy(context);
            return result;
        }
        #endregion
        #region Test
        /// <summary>
        /// Runs five checks, each recorded as one dialogue step: admin rights, CRM installed with
        /// major version 8, discovery connection and organization names, an installed "1065"
        /// language pack version, and a Persian date check. The returned value is the local result,
        /// which starts true and is never changed. Only the dialogue and the logs show which checks
        /// failed.
        /// </summary>
        public bool Test(InstallationOptions context)
        {
            var result = true;
            bool testResult = false;
            Exception testEx = null;
            string method = "Test";
            // Copies the field into a local of the same name, so the checks below read the
            // utilities resolved by Initialize.
            ICrmModuleUtils utils = this.utils;
            IInstallerDialogue dialogue = context.Dialogue;
            dialogue.SetHeader(ResourceStrings.OPERATION_TEST_CAPTION);
            #region validate admin access
            #region validate admin access
            try
            {
                log.Informantion(method, "Testing Adminstrative Access.");
                dialogue.SetMessage(ResourceStrings.STEP_TEST_ADMIN_ACCESS);
                // Raise is called around each step, so listeners are notified as the test moves
                // from step to step.
                context.Raise(this, x => { });
                testResult = GlobalInsance.Default.LibraryServices.GetUtility().IsUserAdministrator();
            }
            catch (Exception ex)
            {
                testResult = false;
                testEx = ex;
            }
            if (testResult)
            {
                log.Informantion(method, "'Admininstrative Acccess Test' Successfully Passsed.");
            }
            else
            {
                log.Warning(method, "'Admininstrative Acccess Test' Failed.");
            }
            dialogue.AddStepResult(
                testResult,
                ResourceStrings.STEP_TEST_ADMIN_ACCESS_SUCCESS,
                ResourceStrings.STEP_TEST_ADMIN_ACCESS_FAILED);
            context.Raise(this, x => { });
            #endregion

            // testResult and testEx are reset between steps so that one step's outcome or
            // exception never appears in the next step's result.
            testResult = false;
            testEx = null;
            #endregion
            #region crm server version
            log.Informantion(method, "Testing if CRM is installed on this machine.");
            dialogue.SetMessage(ResourceStrings.STEP_TEST_CRM_SERVER);
            try
            {
                // Passes only if CRM is installed and its server version is not null with Major
                // equal to 8. A version object with Major 9 fails.
                testResult = utils.IsCrmInstalled() && (utils.GetInstalledCrmServerVersion() != null && utils.GetInstalledCrmServerVersion().Major == 8);
                // The server URL is refreshed from the utilities. The connection test below uses
                // it.
                context.ServerUrl = utils.GetServerUrl(false);
            }
            catch (Exception ex)
            {
                testResult = false;
                testEx = ex;
                log.Error(method, "An error occured wile trying to verify 'Crm Installation'. Error:{0}", ex.Message);
            }

            if (testResult)
            {
                log.Informantion(method, "'Crm Server Test' successfully verified. Server Url: '{0}', Version='{1}'", context.ServerUrl, utils.GetInstalledCrmServerVersion());
            }
            else
            {
                log.Warning(method, "'CRM Server Test' failed. Either CRM is not installed on this machine or its version is less than 8 (CRM 2015).Server Url:'{0}', Version:'{1}", utils.GetCRMInstallationPath(), utils.GetInstalledCrmServerVersion());
            }
            dialogue.AddStepResult(
                testResult,
                string.Format(ResourceStrings.STEP_TEST_CRM_SERVER_SUCCESS, utils.GetInstalledCrmServerVersion(), "", ""),
                ResourceStrings.STEP_TEST_CRM_SERVER_FAILED,
                testEx);
            context.Raise(this, x => { });
            #endregion

            testResult = false;
            testEx = null;

            #region crm connection
            log.Informantion(method, "Testing 'Crm Connection'.");
            dialogue.SetMessage(ResourceStrings.STEP_TEST_CRMCONNECTION);
            context.Raise(this, x => { });
            var n = new List<string>();
            try
            {
                // A fresh organization services object is built from the options' URL,
                // organization, user and password, independent of GetOrganizationServiceHelper.
                var langPackCrmOrganizationServices = new LangPackOrganizationServices(context.ServerUrl, context.OrganizationName, context.UserName, context.Password);
                testResult = langPackCrmOrganizationServices.TryGetDiscoverService(true, false) != null;
                if (testResult)
                {
                    log.Informantion(method, "Connection with 'Crm Discovery Service' Successfully Stablished. Url:'{0}'", context.ServerUrl);
                }
                else
                {
                    log.Warning(method, "Connection with 'Crm Discovery Service' Successfully Failed. Url:'{0}'", context.ServerUrl);
                }
                if (testResult)
                {
                    n = langPackCrmOrganizationServices.GetOrganizationNames().ToList();
                    if (n.Count > 0)
                        log.Informantion(method, "#{0} Organization Names Successfully Retreived.", n.Count);
                    else
                        log.Warning(method, "Failed to Retreive Organization Names.");
                    // Result is replaced with a new object holding only the organization names. An
                    // empty list still counts as a passed connection step.
                    context.Result = new OpertaionResults()
                    {
                        OrganizationNames = n.ToArray()
                    };
                    // The names are also stored under ORG_NAMES, which the step message below
                    // reads back.
                    context.Objects.Add(null, "ORG_NAMES", n);
                }
            }
            catch (Exception ex)
            {
                testResult = false;
                testEx = ex;
            }
            // GetOrAdd supplies an empty list when ORG_NAMES was never stored, for example when
            // discovery failed, so the message then reports 0 organizations instead of throwing.
            dialogue.AddStepResult(
                testResult,
                string.Format(ResourceStrings.STEP_TEST_CRMCONNECTION_SUCCESS, context.ServerUrl, context.Objects.GetOrAdd<List<string>>("ORG_NAMES", x => { return new List<string>(); }).Count),
                string.Format(ResourceStrings.STEP_TEST_CRMCONNECTION_FAILED, 1, 2), testEx);
            context.Raise(this, x => { });
            #endregion

            #region Crm Persian
            testResult = false;
            testEx = null;
            dialogue.SetMessage(ResourceStrings.STEP_TEST_PERSIAN_LANGPACK);

            try
            {
                // Passes when the utilities report a non-blank installed version for "1065". The
                // version is read again for the success message.
                testResult = (!string.IsNullOrWhiteSpace(utils.GetLangPackInstalledVersion("1065")));
            }
            catch (Exception ex)
            {
                testResult = false;
                testEx = ex;
            }

            dialogue.AddStepResult(
                testResult,
                string.Format(ResourceStrings.STEP_TEST_PERSIAN_LANGPACK_SUCCESS, utils.GetLangPackInstalledVersion("1065"), 2),
                string.Format(ResourceStrings.STEP_TEST_PERSIAN_LANGPACK_FAILED, 1, 2), null);
            #endregion
            #region Crm PersianDate
            testResult = false;
            testEx = null;
            dialogue.SetMessage(ResourceStrings.STEP_TEST_PERSIAN_DATE);
            try
            {
                // This step sets false without any check, so the Persian date step is always
                // recorded as failed.
                testResult = false;
            }
            catch (Exception ex)
            {
                testResult = false;
                testEx = ex;
            }
            dialogue.AddStepResult(
                testResult,
                string.Format(ResourceStrings.STEP_TEST_PERSIAN_DATE_SUCCESS, 1, 2),
                string.Format(ResourceStrings.STEP_TEST_PERSIAN_DATE_FAILED, 1, 2), null);
            #endregion
            log.Informantion(method, "Operation 'Test' Successfully Completed.");
            bool r = result;
            return r;
        }
        #endregion
        #region Helper
        /// <summary>
        /// Matches the string exactly, case included, against each KnownOperations name. "IISRESET"
        /// gives KnownOperations.IISRESET, while "iisreset", a blank or an unknown name gives
        /// Unspecifies.
        /// </summary>
        public KnownOperations GetOperationFromString(string operation)
        {
            KnownOperations knownOperation = KnownOperations.Unspecifies;
            foreach (var known in Enum.GetValues(typeof(KnownOperations)))
            {
                if (!string.IsNullOrWhiteSpace(operation) && Enum.GetName(typeof(KnownOperations), known) == operation)
                    knownOperation = (KnownOperations)known;
            }
            return knownOperation;
        }
        #endregion
        /// <summary>
        /// Created during type initialization, so Initialize resolves the installation context and
        /// module utilities at that point. Both services must be reachable before this type is
        /// first used through Instance.
        /// </summary>
        public static InstallationHelper Instance = new InstallationHelper();
    }
}
