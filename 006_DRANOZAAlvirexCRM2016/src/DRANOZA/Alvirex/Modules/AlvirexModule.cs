/*
 * Drives a module that localizes a CRM server through an HTML page hosted in a WebBrowser control,
 * by routing page clicks to installation, synchronisation and license operations. `ElementClicked`
 * and the handlers bound in `InitializeControls` collect values from page controls (through the
 * nested `MyControls` lookup) and pass them to `Execute`. `Execute` hands them to the shared
 * `InstallationHelper` and writes the results back into the page. Some operations run in two
 * steps: `ShowMessageBox` stores an operation name in a page element, and the later OK click reads
 * that name and runs it. Sync paging and apply reuse the helper's `CurrentContext` left by the
 * previous `Execute` call.
 */
using DRANOZA.Alvirex.CRM2016;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.CRM2016.Installation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using DRANOZA.Alvirex.CRM2016.Properties;
using System.Reflection;
using DRANOZA.Alvirex.BeldeTo.CRM2016;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.Data;
using DRANOZA.Alvirex.BeldeTo.CRM2019;
using System.Diagnostics;
using DRANOZA.Alvirex.CRM.TSQL;

namespace DRANOZA.Alvirex.Modules
{
    /// <summary>
    /// Module implementation whose properties describe the host module (targets, mock assembly,
    /// diagnostics) and whose methods react to the hosted page; most state lives in page elements
    /// rather than in fields.
    /// </summary>
    public class AlvirexModule : BaseAlvirexModule
    {
        /// <summary>
        /// Element id of the page button that opens the license management dialog in
        /// `ElementClicked`.
        /// </summary>
        public const string ID_LICENSEMANAGMENT = "LicenceManagement";
        /// <summary>
        /// Element id of the toggle button; `ElementClicked` uses it to enable or disable the
        /// module and `ElementBind` uses it to pick the button label.
        /// </summary>
        public const string ID_Enable = "Enable";
        /// <summary>
        /// Cached install directory; an empty string means not yet resolved, so the `Path` getter
        /// fills it on first read.
        /// </summary>
        string mPath = "";
        /// <summary>
        /// Written only by `LicenceManagement`, from the result reported by the license form after
        /// it closes.
        /// </summary>
        bool mIsLicensed = false;
        /// <summary>
        /// Single trace listener created lazily by `GetListener` or `TestConnection_Dep`; once set,
        /// later calls reuse it rather than building a new one.
        /// </summary>
        WriterTraceListener m_TraceWriter;
        /// <summary>
        /// Dialogue cached by `GetDialog` so that successive `Execute` calls share one
        /// `InstallerDialogue` unless a refresh is requested.
        /// </summary>
        InstallerDialogue _dialog;
        /// <summary>
        /// Page control accessor, created once in `InitializeControls`; members that touch
        /// `Controls` before that call would see null.
        /// </summary>
        MyControls Controls;
        /// <summary>
        /// Shared instance, created when the type is first used.
        /// </summary>
        public static AlvirexModule Instance = new AlvirexModule();
        /// <summary>
        /// Shared logger passed to every diagnostic check built by the diagnostics properties.
        /// </summary>
        static ILogger mLogger = typeof(AlvirexModule).GetLogger();



        /// <summary>
        /// Returns true only when the installed server reports major version 9; a null version, or
        /// any other major version, gives false and selects the 2016 variants.
        /// </summary>
        public bool IsCrm2019()
        {
            var ver = GlobalContext.GetService<ICrmModuleUtils>().GetInstalledCrmServerVersion();
            return ver != null && ver.Major == 9;
        }

        /// <summary>
        /// Picks the controller for a page by its file name only: any name containing
        /// "settings.ht", in any letter case, gets a settings controller. For example,
        /// ".../Settings.html" lowers to "settings.html" and matches.
        /// </summary>
        public override IBrowserController GetController(string url)
        {
            var fn = System.IO.Path.GetFileName(url);
            if (fn != null && fn.ToLowerInvariant().Contains("settings.ht"))
            {
                return new SettingsPageController();
            }

            // The file name, not the full url, is what is forwarded to the base implementation.
            return base.GetController(fn);
        }

       #region "Wrapper"
        /// <summary>
        /// Re-evaluates the server version on every read, so `Name` and `MockModule` follow
        /// whatever version is installed at that moment.
        /// </summary>
        public override string Name
        {
            get
            {
                return IsCrm2019() ? "CRM2019" : "CRM2016";
            }
        }
        public override string DisplayName
        {
            get { return "نسخه فارسی سی آر ام 2016"; }
        }
        /// <summary>
        /// Lazily resolves to the directory of the executing assembly; the setter can override it,
        /// and setting "" makes the next read resolve the assembly directory again.
        /// </summary>
        public override string Path
        {
            get {
                if (mPath == "")
                    mPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return mPath;
            }
            set { mPath = value; }
        }
        public override string Targets
        {
            // Semicolon-separated list of process names, with a trailing separator.
            get { return "w3wp.exe;CrmAsyncService.exe;mmc.exe;"; }
        }
        public override string Requirements
        {
            get { return ""; }
        }
        public override Int32 ModuleType
        {
            get { return 2; }
        }
        public override string NativeModule
        {
            get
            {
                return "None";
            }
        }
        /// <summary>
        /// Location of the assembly matching the detected server version: the 2019 assembly when
        /// `IsCrm2019` is true, otherwise the 2016 one.
        /// </summary>
        public override string MockModule
        {
            get
            {
                return IsCrm2019() ? typeof(CrmBeldeTo).Assembly.Location : typeof(BeldeTo.CRM2016.BeldeTo).Assembly.Location;
            }
        }
        public override string Module
        {
            get
            {
                return "None";
            }
        }
        #endregion

        #region IAlvirexModule
        /// <summary>
        /// Opens the shared module form in enable mode; `Disable` and `Diagnostics` below differ
        /// only in the form mode they pass.
        /// </summary>
        public override void Enable()
        {
                ModuleBaseForm frm = new ModuleBaseForm(this);
                frm.Run(ModuleBaseForm.FormMode.Enable, true);
        }
        public override void Disable()
        {
            ModuleBaseForm frm = new ModuleBaseForm(this);
            frm.Run(ModuleBaseForm.FormMode.Disable, true);
        }
        public override void Settings()
        {

        }
        /// <summary>
        /// Shows the license form modally and copies its licensed flag once the form closes, so
        /// `mIsLicensed` keeps its old value until the dialog returns.
        /// </summary>
        public override void LicenceManagement()
        {
            var dialog = new LicenseManagementForm(this);
            dialog.ShowDialog();
            mIsLicensed = dialog._islicensed;
        }

        /// <summary>
        /// Toggle: runs `Enable` when the module is inactive, otherwise `Disable`; the element
        /// argument is not read.
        /// </summary>
        void EnableModule(HtmlElement element)
        {
            if (!IsActive) Enable();
            else Disable();
        }
        
        /// <summary>
        /// Builds a fresh list on every read, holding the same six checks as
        /// `InstallDiagnosticItems`; only the license check receives the module itself.
        /// </summary>
        public override DiagnosticsItems DiagnosticItems
        {
            get
            {
                DiagnosticsItems result = new DiagnosticsItems();
                result.Add(new IsMicrosoftCRMInstalled(mLogger));
                result.Add(new IsCRMModuleInstalledInGac(mLogger));
                result.Add(new Is_faDate_JS_Installed(mLogger));
                result.Add(new IsParnianLibraryInstalledInGac(mLogger));
                result.Add(new CoreLibrary_AvailabilityCheck(mLogger));
                result.Add(new IsCRMLicenseValid(this, mLogger));
                return result;
            }
        }
        public override DiagnosticsItems InstallDiagnosticItems
        {
            get
            {
                DiagnosticsItems result = new DiagnosticsItems();
                result.Add(new IsMicrosoftCRMInstalled(mLogger));
                result.Add(new IsCRMModuleInstalledInGac(mLogger));
                result.Add(new Is_faDate_JS_Installed(mLogger));
                result.Add(new IsParnianLibraryInstalledInGac(mLogger));
                result.Add(new CoreLibrary_AvailabilityCheck(mLogger));
                result.Add(new IsCRMLicenseValid(this, mLogger));
                return result;
            }
        }
        /// <summary>
        /// Uninstall uses exactly the install checks, each time through a new list from
        /// `InstallDiagnosticItems`.
        /// </summary>
        public override DiagnosticsItems UninstallDiagnosticItems
        {
            get { return this.InstallDiagnosticItems; }
        }
        public override void Diagnostics()
        {
            ModuleBaseForm frm = new ModuleBaseForm(this);
            frm.Run(ModuleBaseForm.FormMode.Diagnostics, true);
        }
        public override string ShowHelp()
        {
            return "";
        }
        public override int Launch(string arg)
        {
            return base.Launch(arg);
        }
        #endregion

        /// <summary>
        /// Shows or hides the element named by the clicked element's "target" attribute: an empty
        /// style becomes "display:none", and any other style is cleared. Any failure, such as a
        /// missing target, is swallowed.
        /// </summary>
        void bulbClick(HtmlElement elem)
        {
            try
            {
                string target = elem.GetAttribute("target");
                elem.Document.GetElementById(target).Style = string.IsNullOrWhiteSpace(elem.Document.GetElementById(target).Style) ? "display:none" : "";
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the resource text for the key when it exists and is not blank. Otherwise it
        /// returns `defaultValue`, or the key itself when no default is given. For example, a
        /// missing key "X" with no default returns "X", and lookup exceptions keep that fallback.
        /// </summary>
        private string TryGetResourceString(string key, string defaultValue = null)
        {
            string result = defaultValue == null ? key : defaultValue;
            try
            {
                result = string.IsNullOrWhiteSpace(CRM2016.Properties.Resources.ResourceManager.GetString(key)) ? result
                       : CRM2016.Properties.Resources.ResourceManager.GetString(key);
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Clears the page log and, if no listener exists yet, creates one that appends each
        /// message as plain text plus a line break. It then runs the language pack build with an
        /// empty step handler; the result is not used.
        /// </summary>
        void TestConnection_Dep()
        {
            var log = this.Browser.GetElementByID("ID_DIALOG_LOG");
            if (log != null) { log.SetAttribute("value", ""); }
            if (m_TraceWriter == null)
            {
                m_TraceWriter = new WriterTraceListener("Debug", (int)LogLevels.Debug);
                m_TraceWriter.Writer = (a, b, c, d) =>
                {
                    if (log != null)
                    {
                        log.SetAttribute("value", log.GetAttribute("value") + a + "\r\n");
                    }
                };
            }
            // The lambda fills the options object that `InstallationHelper.Execute` runs with.
            var result = InstallationHelper.Instance.Execute(x =>
           {
               x.Operation = KnownOperations.BuildLangPack;
               x.Dialogue = new InstallerDialogue(this.Browser);
               x.OnStepChange += (a, b) =>
               {
               };
           });
        }
        /// <summary>
        /// Does not install directly: it shows the confirmation box and records the operation,
        /// which runs only when the user presses OK (see "ID_MESSAGE_BOX_OK" in `ElementClicked`).
        /// The message is built from the selected organization and the translation file name.
        /// </summary>
        void InstallPersianLanguagePack()
        {
            this.ShowMessageBox(KnownOperations.InstallLangPack,
                string.Format(ResourceStrings.MSGBOX_INSTALL,
                this.GetSelectedOrganizationName(),
                this.Controls.FileNameControl.Value));
        }

        /// <summary>
        /// The operation enum name is stored as the inner text of a page element, which acts as the
        /// pending-operation slot for the OK button.
        /// </summary>
        void ShowMessageBox(KnownOperations operation, string message)
        {

            this.Browser.GetElementByID("ID_MESSAGE_BOX_TEXT").InnerHtml = message;
            this.Browser.GetElementByID("ID_MESSAGE_BOX_OPERATION").InnerText = operation.ToString();
            // Clearing the style makes the message box visible.
            this.Browser.GetElementByID("ID_MESSAGE_BOX").Style = "";
        }
        /// <summary>
        /// Returns the cached dialogue, creating a new one bound to the browser on first use or
        /// when `refresh` is true.
        /// </summary>
        private InstallerDialogue GetDialog(bool refresh = false)
        {
            if (this._dialog == null || refresh)
            {
                this._dialog = new InstallerDialogue(this.Browser);
            }
            return this._dialog;


        }

        /// <summary>
        /// Clears the page log and returns the shared listener, creating it on first use. The
        /// writer closure captures the log element found during that first call, so later calls
        /// clear the current log element but messages keep going to the captured one. The dialog
        /// argument is not read.
        /// </summary>
        private WriterTraceListener GetListener(InstallerDialogue dialog = null)
        {
            var log = this.Browser.GetElementByID("ID_DIALOG_LOG");
            if (log != null)
            { log.InnerHtml = ""; }
            if (m_TraceWriter == null)
            {
                m_TraceWriter = new WriterTraceListener("Debug", (int)LogLevels.Debug);
                m_TraceWriter.Writer = (a, b, c, d) =>
                {
                    if (log != null)
                    {
                        string color = "black";
                        // Maps the log level to a text colour: error and failure become red,
                        // success2 and info become green, skip becomes brown, and warning, success
                        // and anything else stay black.
                        switch (b)
                        {
                            case (Int32)LogLevels.Error:
                            case (Int32)LogLevels.Failure:
                                color = "red";
                                break;
                            case (Int32)LogLevels.Warning:
                            case (Int32)LogLevels.Success:
                                color = "black";
                                break;
                            case (Int32)LogLevels.Success2:
                            case (Int32)LogLevels.Info:
                                color = "green";
                                break;
                            case (Int32)LogLevels.Skip:
                                color = "brown";
                                break;
                            default:
                                color = "black";
                                break;

                        }

                                // Each message is appended as its own coloured div, so the log
                                // grows as HTML for as long as the element lives.
                                log.InnerHtml = log.InnerHtml +
                                    string.Format("<div style='color:{0};'>{1}</div>", color, a);

                    }
                };
            }
            return m_TraceWriter;
        }

        /// <summary>
        /// Scans every option of the organization list and keeps the last one whose "selected"
        /// attribute is "True" and whose text is not blank; with no such option it returns an empty
        /// string. The list element must exist, since it is dereferenced without a check.
        /// </summary>
        private string GetSelectedOrganizationName()
        {
            string result = string.Empty;
            var list = this.Browser.GetElementByID("ID_ORGANIZATION_LIST");
            foreach (HtmlElement child in list.Children.OfType<HtmlElement>())
            {
                if (child.GetAttribute("selected") == "True" && !String.IsNullOrWhiteSpace(child.InnerText))
                    result = child.InnerText;
            }


            return string.IsNullOrWhiteSpace(result) ? string.Empty : result;
        }

        /// <summary>
        /// Collects the localized label rows whose status is not `Normal` when a data context is
        /// given; the collected rows are not used further here.
        /// </summary>
        void buildCompareTable(ITranslationDataContext dataContext)
        {
            if (dataContext != null)
            {

                var rows = dataContext.LocalizedLabels.Rows
                           .Where(x => x.Status != RowStatus.Normal)
                           .ToList();

            }
        }

        /// <summary>
        /// Shortcut to the helper's current context, which holds the data from the most recent
        /// `Execute` run; it is null until one has run.
        /// </summary>
        InstallationOptions CurrentConext { get { return InstallationHelper.Instance.CurrentContext; } }
        /// <summary>
        /// Central runner: reads every relevant page control into a fresh options object, runs the
        /// operation through the helper, then updates the page according to which operation
        /// succeeded. The page is refreshed whether or not the run succeeded.
        /// </summary>
        void Execute(KnownOperations operation)
        {
            var helper = InstallationHelper.Instance;

            // Called before the run so the log is cleared and the listener exists while the
            // operation writes to it.
            var listener = this.GetListener();

            var options = helper.Execute(x =>

           {
               // Base translation choice. "True" in the use-original control selects `Original`.
               // Otherwise a non-empty file name that exists on disk selects `Custom`, and
               // anything else selects `Latest`. For example, use-original "False" with a missing
               // "C:\\t.xml" gives `Latest`.
               x.ExportTranslationOptions.BaseTranslation = this.Controls.UseOriginal.Value == "True" ? BaseTranslationOptions.Original :
                                                            (!String.IsNullOrEmpty(this.TranslationFileNameValue) &&
                                                            File.Exists(this.TranslationFileNameValue)) ? BaseTranslationOptions.Custom :
                                                            BaseTranslationOptions.Latest;

               // Only the exact string "True" forces replacement; any other checkbox value leaves
               // the choice to `Auto`.
               x.ExportTranslationOptions.ReplaceOption = this.Controls.ForceReplaceCheckBox.Value == "True" ? ReplaceOptions.Always : ReplaceOptions.Auto;
               x.ExportTranslationOptions.TranslationFileName = this.TranslationFileNameValue;
               x.LangPackInstallOptions.TranslationFileName = this.TranslationFileNameValue;
               // An empty string here means no organization was selected.
               x.OrganizationName = this.GetSelectedOrganizationName();
               x.Operation = operation;
               // Reuses the cached dialogue and clears its content, so output from the previous
               // run does not carry over.
               x.Dialogue = this.GetDialog();
               x.Dialogue.SetContent("");
               x.Module = this;

               x.SynchOptions.SPPassword = this.Controls.SyncPassword.Value;
               x.SynchOptions.SPUserName = this.Controls.SyncUserName.Value;
               x.SynchOptions.FileName1 = this.Controls.SyncFileName1.Value;
               x.SynchOptions.FileName2 = this.Controls.SyncFileName2.Value;
               x.SynchOptions.Filter.OnlyNotTranslated = this.Controls.SyncNotTranslated.Value == "True";
               x.SynchOptions.Filter.Keyword = this.Controls.SyncKeyword.Value;
               // Carries sync state from the previous run into the new options. This lets an apply
               // step started after a sync see the earlier selection, target context and save-as
               // file name. On the first run there is no context and these stay at their defaults.
               if (InstallationHelper.Instance.CurrentContext != null)
               {
                   x.SynchOptions.ApplySelection = InstallationHelper.Instance.CurrentContext.SynchOptions.ApplySelection;
                   x.SynchOptions.ApplyContext = InstallationHelper.Instance.CurrentContext.Objects.GetFirst<object>("SyncTarget") as ITranslationDataContext;
                   x.SynchOptions.SaveAsFileName = InstallationHelper.Instance.CurrentContext.SynchOptions.SaveAsFileName;
               }
           });

            // A failed run skips all the page updates below but still reaches the refresh.
            if (options.Success)
            {
                switch (options.Operation)
                {
                    // The generated archive path becomes the current translation file name, so a
                    // following install picks it up.
                    case KnownOperations.CreateTranslationArchive:
                        this.TranslationFileNameValue = options.ExportTranslationOptions.OutPutFileName;
                        break;
                    case KnownOperations.Synch:


                        // The sync result is the first object stored under "SyncTarget"; it is
                        // kept as the apply context for the paging and apply buttons.
                        var diff = options.Objects.GetFirst<ITranslationDataContext>("SyncTarget");
                        options.SynchOptions.ApplyContext = diff;
                        // With no result the table is emptied; otherwise it is rendered by
                        // `SkipPage(-1000)`, and the page switches from the input panel to the
                        // result panel.
                        Controls.CompareTable.Value = diff == null ? "" : options.SynchOptions.SkipPage(-1000);
                        Controls.SyncResultPanel.Visible = true;
                        Controls.SyncPanel.Visible = false;
                        Controls.SyncResultDescription.Value = options.SynchOptions.Description;
                        break;
                    // After apply the panels switch back, so the user returns to the sync inputs.
                    case KnownOperations.SyncApply:
                        Controls.SyncResultPanel.Visible = false;
                        Controls.SyncPanel.Visible = true;
                        break;
                }
            }
            this.Browser.Refresh();
        }
        /// <summary>
        /// String form of `Execute`, used by the page buttons; the helper turns the stored
        /// operation name back into the enum value.
        /// </summary>
        void Execute(string operation) { Execute(InstallationHelper.Instance.GetOperationFromString(operation)); }

        /// <summary>
        /// Runs the connection test and, when it returns organization names, rebuilds the
        /// organization list and forces the browser to repaint.
        /// </summary>
        void TestConnection()
        {

            var result = InstallationHelper.Instance.Execute(x =>
            {
                x.Operation = KnownOperations.TestConnection;
                x.Dialogue = new InstallerDialogue(this.Browser);
                x.OnStepChange += (a, b) =>
                {
                    switch (b.Step)
                    {
                        case KnownSteps_Deprecated.Start:
                            return;
                    }
                };
            });

            if (result.Result != null)
            {
            }

            if (result.Result != null && result.Result.OrganizationNames != null)
            {
                this.updateOrganizationList(result.Result.OrganizationNames.ToList());
                this.Browser.Invalidate();
                this.Browser.Update();
            }
        }

        /// <summary>
        /// Replaces all options of the organization list with one option per name, plus a final
        /// whitespace-only entry. The caller's list is modified by that `Add`. Each option's id,
        /// name and text are all the organization name, so duplicate names produce duplicate ids.
        /// </summary>
        void updateOrganizationList(List<string> lst)
        {
            var elem = this.Browser.GetElementByID("ID_ORGANIZATION_LIST");
            if (elem != null)
            {
                this.Browser.GetElementByID("ID_ORGANIZATION_LIST").InnerHtml = "";
                lst.Add("     ");
                foreach (var item in lst)
                {
                    var elementOption = this.Browser.Browser.Document.CreateElement("OPTION");
                    elementOption.InnerText = item;
                    elementOption.Id = item;
                    elementOption.SetAttribute("name", item);
                    this.Browser.GetElementByID("ID_ORGANIZATION_LIST").AppendChild(elementOption);
                }
            }
        }

        /// <summary>
        /// The translation file name lives only in the page control; reading or writing this
        /// property goes straight to that control.
        /// </summary>
        string TranslationFileNameValue
        {
            get { return this.Controls.FileNameControl.Value; }
            set { this.Controls.FileNameControl.Value = value; }
        }

        /// <summary>
        /// Last event arguments handled, kept so that the same event object delivered more than
        /// once is processed only once.
        /// </summary>
        HtmlElementEventArgs lastEventArgs;

        /// <summary>
        /// Dispatches page clicks. First, any "target" attribute toggles the visibility of the
        /// element it names. Then the clicked element's id picks an action. Ids without a case fall
        /// through and do nothing.
        /// </summary>
        public override void ElementClicked(object sender, HtmlElementEventArgs e)
        {
            // Compares by reference, so only a repeat of the very same event object is ignored; a
            // new click always has new arguments.
            if (object.ReferenceEquals(lastEventArgs, e))
                return;
            else
                lastEventArgs = e;

            var element = sender as HtmlElement;
            if (!string.IsNullOrWhiteSpace(element.GetAttribute("target")))
            {
                try
                {
                    string target = element.GetAttribute("target");

                    // Searches every element of the body for a matching id; when none matches, the
                    // null result throws and the catch below swallows it, so the click continues
                    // to the id switch.
                    var target_elem = element.Document.Body.All.Cast<HtmlElement>().Where(_e => _e.Id == target).FirstOrDefault();
                    // An empty style means visible, so it becomes "display:none;"; any non-empty
                    // style is cleared, which shows the element again.
                    target_elem.Style = string.IsNullOrWhiteSpace(target_elem.Style) ? "display:none;" : "";


                }
                catch
                {


                }

            }

            if (!string.IsNullOrWhiteSpace(element.GetAttribute("aria-target")))
            {
                try
                {
                    string target = "Please enter your name";



                }
                catch
                {


                }

            }


            // Elements that are not `HtmlElement` reach here as null, but the "target" check above
            // already dereferences `element`.
            if (element != null)
            {
                switch (element.Id)
                {
                    case "ID_LIGHTBULB":
                        break;
                    case ID_LICENSEMANAGMENT:
                        LicenceManagement();
                        break;
                    //enable module
                    case ID_Enable:
                        EnableModule(element);
                        break;
                    //Test Connection
                    case "ID_TEST_CONNECTION":
                        TestConnection();
                        break;
                    case "ID_ENABLE_MODULE":
                        Execute(KnownOperations.EnablePersianDate.ToString());
                        break;
                    case "ID_TRANSLATION_FILE_BROWSE":
                        {
                            OpenFileDialog dialog = new OpenFileDialog();
                            dialog.Filter = "Translation Files|*.xml";
                            dialog.Title = "Select a Cursor File";
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                this.Browser.GetElementByID("ID_TRANSLATION_FILE").SetAttribute("value", dialog.FileName);
                            }
                        }
                        break;
                    case "ID_INSTALL_PERSIAN_LANGUAGE_PACK":
                        InstallPersianLanguagePack();
                        break;
                    case "ID_MESSAGE_BOX_OK":
                        {
                            // Reads the pending operation stored by `ShowMessageBox`, then clears
                            // it so a second OK click does not run the same operation again; a
                            // blank slot runs nothing.
                            var operation = this.Browser.GetElementByID("ID_MESSAGE_BOX_OPERATION").InnerText;
                            this.Browser.GetElementByID("ID_MESSAGE_BOX_OPERATION").InnerText = "";
                            if (!string.IsNullOrWhiteSpace(operation))
                                Execute(operation);
                        }
                        break;
                    case "ID_RETRIEVE_ORGANIZATION_NAMES":
                        TestConnection();
                        break;
                    // Unlike "ID_TRANSLATION_FILE_BROWSE", which writes the chosen path to the
                    // element's value attribute, this writes it through
                    // `TranslationFileNameValue`.
                    case "ID_TRANSLATION_USE_CUSTOM":
                        {
                            var dialog = new OpenFileDialog();
                            dialog.Filter = "Translation Files|*.xml";
                            dialog.Title = "Select a Cursor File";
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                this.TranslationFileNameValue = dialog.FileName;
                            }
                        }
                        break;
                    case "ID_BUILD_TRANSLATION_ARCHIVE":
                        break;

                    default:
                        break;
                }

                if (element.TagName == "SELECT" && element.Id == "ID_ORGANIZATION_LIST")
                {
                    for (int i = 0; i < element.Children.Count; i++)
                    {
                        if (element.Children[i].GetAttribute("selected") == "True")
                        {
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Fills elements as the page binds them, after the base binding has run first.
        /// </summary>
        public override void ElementBind(object sender, HtmlElementEventArgs e)
        {
            base.ElementBind(sender, e);

            var element = sender as HtmlElement;
            if (element != null)
            {
                // The toggle button label depends on `IsActive`: one label while inactive, the
                // other while active, both wrapped in the same rounded markup.
                if (element.Id == ID_Enable)
                {
                    if (!IsActive)
                        element.SetAttribute("value", "<div class=\"LeftRounded\"></div>فعال<div class=\"RightFilled\"></div>");
                    else
                        element.SetAttribute("value", "<div class=\"LeftRounded\"></div>غیرفعال<div class=\"RightFilled\"></div>");
                }

                switch (element.Id)
                {
                    // The server url field is filled from the helper each time it is bound.
                    case "ID_SERVER_URL":
                        element.SetAttribute("value", InstallationHelper.Instance.GetWeb());
                        break;
                    case "ID_PROGRAM_WARNING":
                        break;

                }
            }
        }
        /// <summary>
        /// Cached result of `CheckRequirements`; null means not yet checked.
        /// </summary>
        bool? _requirementsResult = null;

        /// <summary>
        /// Computes once, and again only when `refresh` is true. It needs the server installed, an
        /// administrator user, an absolute, well-formed server url and a reachable discovery
        /// service. For example, a server url "not a url" yields false, no service object, and no
        /// list update. Any exception also caches false.
        /// </summary>
        private bool CheckRequirements(bool refresh = false)
        {
            if (!_requirementsResult.HasValue || refresh)
            {
                try
                {
                    var service_internal = CrmModuleUtils.Instance;
                    // The three conditions are short-circuited in order, so a missing installation
                    // stops before the administrator and url checks.
                    _requirementsResult = (service_internal.IsCrmInstalled()
                        && GlobalInsance.Default.LibraryServices.IsUserAdministrator()
                        && Uri.IsWellFormedUriString(service_internal.GetServerUrl(), UriKind.Absolute));

                    // The service is created only when the first checks passed; it receives the
                    // server url and three empty strings.
                    var service = _requirementsResult.Value ? new LangPackOrganizationServices(service_internal.GetServerUrl(), "", "", "") : null;
                    _requirementsResult = _requirementsResult.Value && service != null
                        && service.TryGetDiscoverService(false) != null;

                    // The organization list is updated through `Invoke` on the hosting form, so
                    // the page change happens on that form's thread; this runs only when a service
                    // was created.
                    if (service != null)
                        this.Browser.GetWindowsForm().Invoke(new Action(() =>
                        {
                            this.updateOrganizationList(service.GetOrganizationNames().ToList());
                        }));
                }
                catch
                {
                    _requirementsResult = false;
                }
            }
            return _requirementsResult.Value;
        }

        /// <summary>
        /// Opens a file picker in the user's documents folder and returns the chosen path, or an
        /// empty string when the dialog is not confirmed with OK.
        /// </summary>
        private String browseForFile(String filter = "Translation Files|*.xml")
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                Filter = filter,
                Title = "Select a Translation File",
            };

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.FileName;
            }
            return "";
        }


        /// <summary>
        /// Wires every page control to its handler. Handlers attached with `Click =` are assigned,
        /// replacing any earlier handler; those added with `+=` go onto the control returned by
        /// `Reset()`. It also starts the delayed requirements check once the hosting form's handle
        /// exists.
        /// </summary>
        public override void InitializeControls()
        {
            base.InitializeControls();
            // The accessor object is created only once, so repeated initialization keeps the same
            // instance.
            if (Controls == null)
                Controls = new MyControls(this);

            Controls.FileNameControl.Reset().OnClick += (x, y) =>
            {
            };


            // Browse for a translation archive or file, starting in the folder of the current file
            // name when that folder exists and preselecting that name; a confirmed choice replaces
            // the file name control's value.
            Controls.BrowseButton.Reset().OnClick += (x, y) =>
            {
                if (!String.IsNullOrEmpty(this.TranslationFileNameValue))
                {

                }

                OpenFileDialog dialog = new OpenFileDialog
                {
                    Filter = "Translation Archves|*.zip|Translation Files|*.xml",
                    Title = "Select a Cursor File",
                    FileName = this.TranslationFileNameValue
                };

                if (!String.IsNullOrEmpty(this.TranslationFileNameValue) &&
                    Directory.Exists(System.IO.Path.GetDirectoryName(this.TranslationFileNameValue)))
                {
                    dialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.TranslationFileNameValue);
                }

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.Controls.FileNameControl.Value = dialog.FileName;
                }
            };


            // Each of the two sync browse buttons fills only its own file field, starting in the
            // user's documents folder.
            Controls.SyncBrowse1.Click = x =>
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Filter = "Translation Files|*.xml",
                    Title = "Select a Translation File",
                    InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.Controls.SyncFileName1.Value = dialog.FileName;
                }
            };
            Controls.SyncBrowse2.Click = x =>
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                    Filter = "Translation Files|*.xml",
                    Title = "Select a Translation File",
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.Controls.SyncFileName2.Value = dialog.FileName;
                }
            };

            // Build and disable go through the string form of `Execute`, the same path the OK
            // button uses.
            Controls.BuildButton.Reset().OnClick += (x, y) => { Execute(KnownOperations.CreateTranslationArchive.ToString()); return; };
            Controls.DisableButton.Click = x => { Execute(KnownOperations.DisablePersianDate.ToString()); return; };
            Controls.LicenseManagmentButton.Click = x => { LicenceManagement(); };
            Controls.CheckLicenseButton.Click = x =>
            {

                // Result text depends on two values. Licensed with no license file gives the
                // DANGLE success text, formatted with 1, 2, 3. Licensed with a file gives the
                // license success text naming the file. Not licensed gives the failure text. The
                // message box is then shown.
                var licenser = this.GetModuleDef().LicenseFile;
                var licenced = GlobalInsance.Default.NativeLibraryServices.CheckLicense(this.Name);
                this.Controls.MessageBoxText.Value = licenced ? String.IsNullOrWhiteSpace(licenser) ?
                    String.Format(ResourceStrings.MSGBOX_DANGLE_SUCCESS, 1, 2, 3) :
                    String.Format(ResourceStrings.MSGBOX_LICENSE_SUCCESS, licenser) :
                    ResourceStrings.MSGBOX_LICENSE_FAILED;
                this.Controls.MessageBox.Visible = true;
            };

            // Switches the dialog body to left-to-right direction before running the sync.
            Controls.SyncButton.Click = x =>
            {
                Controls.DialigBoxBody.SetStyleValue("direction", "ltr");
                Execute(KnownOperations.Synch);
            };
            Controls.CompareTable.Click = x =>
            {
                var t = 1;
            };
            // Next page: reads the checked state of every INPUT marked with aria-target
            // "selector", in document order, and passes that list with step 1 to `SkipPage` so the
            // current page's selection is kept before the next page is rendered. It does nothing
            // when there is no context or data context.
            Controls.SyncNextButton.Click = x =>
            {
                var dataContext = CurrentConext == null ? null : CurrentConext.Objects.GetFirst<ITranslationDataContext>();

                if (CurrentConext != null && dataContext != null)
                {
                    CurrentConext.SynchOptions.ApplyContext = dataContext;
                    List<bool> cur = Browser.All.OfType<HtmlElement>().Where(e => e.TagName == "INPUT" && e.GetAttribute("aria-target") == "selector")
                        .ToList().Select(elem => elem.GetAttribute("checked") == "True").ToList();
                    Controls.CompareTable.Value = CurrentConext.SynchOptions.SkipPage(1, cur);
                    this.Browser.Refresh();
                }
            };
            Controls.SyncPrevButton.Click = x =>
            {
                var dataContext = CurrentConext == null ? null : CurrentConext.Objects.GetFirst<ITranslationDataContext>();

                if (CurrentConext != null && dataContext != null)
                {
                    CurrentConext.SynchOptions.ApplyContext = dataContext;
                    List<bool> cur = Browser.All.OfType<HtmlElement>().Where(e => e.TagName == "INPUT" && e.GetAttribute("aria-target") == "selector")
                        .ToList().Select(elem => elem.GetAttribute("checked") == "True").ToList();
                    Controls.CompareTable.Value = CurrentConext.SynchOptions.SkipPage(-1, cur);
                    this.Browser.Refresh();
                }
            };
            // Apply first records the checkboxes of the visible page through `SkipPage(0, cur)`
            // and ignores the rendered result. It then runs `SyncApply`, whose options copy this
            // context's selection in `Execute`.
            Controls.SyncApplyButton.Click = x =>
            {

                var dataContext = CurrentConext == null ? null : CurrentConext.Objects.GetFirst<ITranslationDataContext>();

                if (CurrentConext != null && dataContext != null)
                {
                    CurrentConext.SynchOptions.ApplyContext = dataContext;
                    List<bool> cur = Browser.All.OfType<HtmlElement>().Where(e => e.TagName == "INPUT" && e.GetAttribute("aria-target") == "selector")
                        .ToList().Select(elem => elem.GetAttribute("checked") == "True").ToList();
                    CurrentConext.SynchOptions.SkipPage(0, cur);
                    Execute(KnownOperations.SyncApply);
                }
            };

            // Sets the first sync file from the first checked INPUT inside the clicked element. If
            // none is checked, or the checked one has aria-target "browse", a file picker is shown
            // instead. Otherwise the input's aria-target value itself becomes the path, so an
            // input with aria-target "a.xml" sets "a.xml". A cancelled picker sets an empty
            // string.
            Controls.SyncSelectSource.Click = x =>
            {
                var parent = x.Element;
                if (parent != null)
                {
                    var target = parent.All.OfType<HtmlElement>().Where(e => e.TagName == "INPUT" && e.GetAttribute("checked") == "True").FirstOrDefault();

                    this.Controls.SyncFileName1.Value = target == null || target.GetAttribute("aria-target") == "browse" ? this.browseForFile() : target.GetAttribute("aria-target");
                }
            };

            Controls.SyncSelectTarget.Click = x =>
            {
                var parent = x.Element;
                if (parent != null)
                {
                    var target = parent.All.OfType<HtmlElement>().Where(e => e.TagName == "INPUT" && e.GetAttribute("checked") == "True").FirstOrDefault();

                    this.Controls.SyncFileName2.Value = target == null || target.GetAttribute("aria-target") == "browse" ? this.browseForFile() : target.GetAttribute("aria-target");
                }
            };

            // Returns from the result panel to the sync input panel without changing the stored
            // sync data.
            Controls.SyncCancelButton.Click = x =>
            {
                this.Controls.SyncResultPanel.Visible = false;
                this.Controls.SyncPanel.Visible = true;
            };


            // Inverts the deselected flag on every label row of the current data context, then
            // re-renders the current page with `SkipPage(0)`.
            Controls.SyncFlipSelection.Click = x =>
            {
                var dataContext = CurrentConext == null ? null : CurrentConext.Objects.GetFirst<ITranslationDataContext>();

                if (dataContext != null)
                {
                    foreach (LocalizedLableRow row in dataContext.LocalizedLabels.Rows)
                    {
                        row.DeSelected = !row.DeSelected;
                    }
                    Controls.CompareTable.Value = CurrentConext.SynchOptions.SkipPage(0);
                    this.Browser.Refresh();
                }
            };
            // Asks for a save-as path and, when the dialog returns a non-blank file name, stores
            // it in the current sync options and runs `SyncApply`, whose options pick up
            // `SaveAsFileName` from this context.
            Controls.SyncSaveAsButton.Click = x =>
            {
                var dataContext = CurrentConext == null ? null : CurrentConext.Objects.GetFirst<ITranslationDataContext>();

                if (dataContext != null)
                {
                    var dialog = new SaveFileDialog();
                    dialog.Filter = "Translation|*.xml";
                    dialog.Title = "Save an Translation File";
                    dialog.ShowDialog();
                    if (!String.IsNullOrWhiteSpace(dialog.FileName))
                    {
                        CurrentConext.SynchOptions.SaveAsFileName = dialog.FileName;
                        Execute(KnownOperations.SyncApply);
                    }
                }
            };

            // Opens the label editor modally over the hosting form with the selected changes, then
            // re-renders the current page of the compare table.
            Controls.SyncEdit.Click = x =>
            {
                var dataContext = CurrentConext == null ? null : CurrentConext.Objects.GetFirst<ITranslationDataContext>();

                if (dataContext != null)
                {
                    var dialog = new EditLabelsForm();
                    dialog.Bind(dataContext.LocalizedLabels.SelectedChanges);
                    dialog.ShowDialog((System.Windows.Forms.IWin32Window)this.Browser.GetWindowsForm());
                    Controls.CompareTable.Value = CurrentConext.SynchOptions.SkipPage(0);
                }
            };
            
            // Builds an archive from the repository through the same `Execute` path.
            Controls.SyncBuildArchive.Click = x =>
            {
                this.Execute(KnownOperations.BuildArchiveFromRepository);
            };

            // The system check panel is shown until the delayed requirements check finishes and
            // hides it.
            Controls.SysCheckDiv.Visible = true;

            // The check is scheduled only after the hosting form's handle is created. A WinForms
            // timer waits 2000 ms, and each tick returns early while the handle is missing. The
            // first tick with a handle stops the timer, so the check runs once per handle
            // creation.
            this.Browser.GetWindowsForm().HandleCreated += (a, b) =>
            {
                var timer = new System.Windows.Forms.Timer();
                timer.Interval = 2000;
                timer.Tick += (_x, _y) =>
                {
                    if (!this.Browser.GetWindowsForm().IsHandleCreated)
                        return;
                    timer.Stop();
                    // Runs `CheckRequirements` through the utility runner. On completion it hides
                    // the check panel and shows the warning only when requirements failed.
                    // Exceptions are swallowed, so a failure inside leaves the panels unchanged.
                    // The progress callback writes the percentage into the page.
                    CRMUtility.Instance.Run(
                        new System.Func<bool>(() =>
                        {
                            try
                            {
                                var res = this.CheckRequirements();
                                Controls.SysCheckDiv.Visible = false;
                                Controls.SysCheckWarn.Visible = !res;
                            }
                            catch
                            {
                            }
                            return true;
                        }),
                        new System.Action<int, object>((progress, state) =>
                        {
                            Controls.SysCheckProgress.Value = progress.ToString() + "%";
                        }),
                        null, false, 240, 1);
                };
                timer.Start();
            };



        }

        /// <summary>
        /// Named accessors for page controls. Each property looks the control up by its element id
        /// on every read, through `GetOrAddControlById`; this class keeps no control references
        /// itself.
        /// </summary>
        private class MyControls
        {

            /// <summary>
            /// Owning module, whose browser supplies every lookup below.
            /// </summary>
            public AlvirexModule Module { get; private set; }


            public const string ID_FILE_NAME = "ID_TRANSLATION_FILE";
            public const string ID_BROWSE = "ID_BRWOSE";
            public const string ID_FORCE_REPLACE = "ID_FORCE_REPLACE";
            public const string ID_SYS_CHECK = "ID_SYS_CHECK";
            public const string ID_USE_ORIGINAL = "ID_USE_ORIGINAL";
            public const string ID_PROGRAM_WARNING = "ID_PROGRAM_WARNING";
            public const string ID_BUILD_TRANSLATION_ARCHIVE = "ID_BUILD_TRANSLATION_ARCHIVE";
            public const string ID_SYS_CHECK_PROGRESS = "ID_SYS_CHECK_PROGRESS";
            public const string ID_DIALOG_OPEN_FILE = "ID_DIALOG_OPEN_FILE";
            public const string ID_TRANSATION_ARCHIVE_OUTPUT_PANEL = "ID_TRANSATION_ARCHIVE_OUTPUT_PANEL";
            public const string ID_TRANSLATION_ARCHIVE_OUTPUT = "ID_TRANSLATION_ARCHIVE_OUTPUT";
            public const string ID_OPEN_ARCHIVE = "ID_OPEN_ARCHIVE";
            public const string ID_DISABLE_MODULE = "ID_DISABLE_MODULE";
            public const string ID_ENABLE_MODULE = "ID_ENABLE_MODULE";
            public const string ID_LICENCE_MANAGEMENT = "ID_LICENCE_MANAGEMENT";
            public const string ID_CHECK_LICENSE = "ID_CHECK_LICENSE";
            public const string ID_MESSAGE_BOX = "ID_MESSAGE_BOX";
            public const string ID_MESSAGE_BOX_TEXT = "ID_MESSAGE_BOX_TEXT";
            public const string ID_SYNC_BUTTON = "ID_SYNC_BUTTON";
            public const string ID_SYNC_USER_NAME = "ID_SYNC_USER_NAME";
            public const string ID_SYNC_USER_PASS = "ID_SYNC_USER_PASS";
            public const string ID_SYNC_FILE2 = "ID_SYNC_FILE2";
            public const string ID_SYNC_FILE1 = "ID_SYNC_FILE1";
            public const string ID_SYNC_BROWSE2 = "ID_SYNC_BROWSE2";
            public const string ID_SYNC_BROWSE1 = "ID_SYNC_BROWSE1";
            public const string ID_SYNC_NOTTRANSLATED = "ID_SYNC_NOTTRANSLATED";
            public const string ID_SYNC_SP_SITEURL = "ID_SYNC_SP_SITEURL";
            public const string ID_SYNC_COMPARE_TABLE = "ID_SYNC_COMPARE_TABLE";
            public const string ID_SYNC_APPLY = "ID_SYNC_APPLY";
            public const string ID_SYNC_NEXT = "ID_SYNC_NEXT";
            public const string ID_SYNC_PREV = "ID_SYNC_PREV";
            public const string ID_SYNC_RESULT_PANEL = "ID_SYNC_RESULT_PANEL";
            public const string ID_SYNC_COMPARE_PANEL = "ID_SYNC_COMPARE_PANEL";
            public const string ID_SYNC_SELECT_SOURCE = "ID_SYNC_SELECT_SOURCE";
            public const string ID_SYNC_SELECT_TARGET = "ID_SYNC_SELECT_TARGET";

            /// <summary>
            /// Always the owning module's current browser, so lookups follow that browser if it is
            /// replaced.
            /// </summary>
            public WebBrowserControl Browser { get { return Module.Browser; } }

            public MyControls(AlvirexModule module)
            {
                this.Module = module;
            }

            /// <summary>
            /// Every property below resolves through the id constant or literal shown in it; some
            /// literals differ in spelling from similarly named ids, so the id text is what must
            /// match the page.
            /// </summary>
            public WebControl FileNameControl { get { return this.Browser.GetOrAddControlById(ID_FILE_NAME); } }
            public WebControl BrowseButton { get { return this.Browser.GetOrAddControlById(ID_BROWSE); } }
            public WebControl ForceReplaceCheckBox { get { return this.Browser.GetOrAddControlById(ID_FORCE_REPLACE); } }
            public WebControl SysCheckDiv { get { return this.Browser.GetOrAddControlById(ID_SYS_CHECK); } }
            public WebControl SysCheckWarn { get { return this.Browser.GetOrAddControlById(ID_PROGRAM_WARNING); } }
            public WebControl BuildButton { get { return this.Browser.GetOrAddControlById(ID_BUILD_TRANSLATION_ARCHIVE); } }
            public WebControl SysCheckProgress { get { return this.Browser.GetOrAddControlById(ID_SYS_CHECK_PROGRESS); } }
            public WebControl EnableButton { get { return this.Browser.GetOrAddControlById(ID_ENABLE_MODULE); } }
            public WebControl DisableButton { get { return this.Browser.GetOrAddControlById(ID_DISABLE_MODULE); } }
            public WebControl LicenseManagmentButton { get { return this.Browser.GetOrAddControlById(ID_LICENCE_MANAGEMENT); } }
            public WebControl CheckLicenseButton { get { return this.Browser.GetOrAddControlById(ID_CHECK_LICENSE); } }
            public WebControl MessageBox { get { return this.Browser.GetOrAddControlById(ID_MESSAGE_BOX); } }
            public WebControl MessageBoxText { get { return this.Browser.GetOrAddControlById(ID_MESSAGE_BOX_TEXT); } }
            public WebControl DialigBoxBody { get { return this.Browser.GetOrAddControlById("ID_DIALOG_BODY"); } }
            public WebControl UseOriginal { get { return this.Browser.GetOrAddControlById(ID_USE_ORIGINAL); } }
            public WebControl SyncButton { get { return this.Browser.GetOrAddControlById(ID_SYNC_BUTTON); } }
            public WebControl SyncUserName { get { return this.Browser.GetOrAddControlById(ID_SYNC_USER_NAME); } }
            public WebControl SyncPassword { get { return this.Browser.GetOrAddControlById(ID_SYNC_USER_PASS); } }
            public WebControl SyncFileName1 { get { return this.Browser.GetOrAddControlById(ID_SYNC_FILE1); } }
            public WebControl SyncFileName2 { get { return this.Browser.GetOrAddControlById(ID_SYNC_FILE2); } }
            public WebControl SyncBrowse1 { get { return this.Browser.GetOrAddControlById(ID_SYNC_BROWSE1); } }
            public WebControl SyncBrowse2 { get { return this.Browser.GetOrAddControlById(ID_SYNC_BROWSE2); } }
            public WebControl SyncNotTranslated { get { return this.Browser.GetOrAddControlById(ID_SYNC_NOTTRANSLATED); } }
            public WebControl SyncSPSiteUrl { get { return this.Browser.GetOrAddControlById(ID_SYNC_SP_SITEURL); } }
            public WebControl CompareTable { get { return this.Browser.GetOrAddControlById(ID_SYNC_COMPARE_TABLE); } }
            public WebControl SyncApplyButton { get { return this.Browser.GetOrAddControlById(ID_SYNC_APPLY); } }
            public WebControl SyncNextButton { get { return this.Browser.GetOrAddControlById(ID_SYNC_NEXT); } }
            public WebControl SyncPrevButton { get { return this.Browser.GetOrAddControlById(ID_SYNC_PREV); } }
            public WebControl SyncPanel { get { return this.Browser.GetOrAddControlById(ID_SYNC_COMPARE_PANEL); } }
            public WebControl SyncResultPanel { get { return this.Browser.GetOrAddControlById(ID_SYNC_RESULT_PANEL); } }
            public WebControl SyncSelectSource { get { return this.Browser.GetOrAddControlById(ID_SYNC_SELECT_SOURCE); } }
            public WebControl SyncSelectTarget { get { return this.Browser.GetOrAddControlById(ID_SYNC_SELECT_TARGET); } }
            public WebControl SyncResultDescription { get { return this.Browser.GetOrAddControlById("ID_SYNC_RESULT_DESCRIPTION"); } }
            public WebControl SyncCancelButton { get { return this.Browser.GetOrAddControlById("ID_SYNC_CANCEL"); } }
            public WebControl SyncFlipSelection { get { return this.Browser.GetOrAddControlById("ID_SYNC_FLIP_SELCTION"); } }
            public WebControl SyncSaveAsButton { get { return this.Browser.GetOrAddControlById("ID_SYNC_REMOVE_SAVE_AS"); } }
            public WebControl SyncKeyword { get { return this.Browser.GetOrAddControlById("ID_SYNC_KEYWORD"); } }
            public WebControl SyncChange { get { return this.Browser.GetOrAddControlById("ID_SYNC_CHANGE"); } }
            public WebControl SyncEdit { get { return this.Browser.GetOrAddControlById("ID_SYNC_Edit"); } }
            public WebControl SyncBuildArchive { get { return this.Browser.GetOrAddControlById("ID_SYNC_BUILD_ARCIVE"); } }


        }


    }
}
