/*
 * Drives a browser-hosted settings page. ViewControls maps element ids in the page to WebControl
 * wrappers, and SettingsPageController wires those controls to installation actions. Initialize
 * resolves the installation services, the module application and the native library service from
 * the object's context. InitializeControls must then be called with the browser before any handler
 * or RefreshControls touches _view. Most buttons copy page values into the shared
 * InstallationOptions.Instance, ask the installation services for a saga by name and run it.
 * Enabling or disabling the module recomputes the status fields shown on the page.
 */
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using DRANOZA.Alvirex.SharePoint.Installation;
using DRANOZA.Alvirex.SharePoint.Installation.Saga;
using DRANOZA.Alvirex.SharePoint.Localization;
using DRANOZA.Alvirex.SharePoint.Resources;
using DRANOZA.Alvirex.SharePoint.UI;
using System;
using System.IO;
using DRANOZA;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.SharePoint.UI
{
    using System.IO;
    using System.Windows.Forms;
    using DRANOZA.Alvirex.SharePoint.BeldeTo;
    using DRANOZA.Alvirex.SharePoint.Installation;
    using DRANOZA.Alvirex.SharePoint.Installation.Saga;
    using DRANOZA.Alvirex.SharePoint.Localization;
    using DRANOZA.Alvirex.SharePoint.Resources;

    class SettingsPageController : BrowserControllerBase, IObject
    {
        /// <summary>
        /// Every property calls GetOrAddControlById each time it is read, so a control is looked up
        /// by its id on every access rather than held. Each id string must match the element id in
        /// the page.
        /// </summary>
        public class ViewControls
        {
            public WebBrowserControl Browser { get; private set; }

            public ViewControls(WebBrowserControl browser)
            { Browser = browser; }

            public WebControl EnableParnianModule { get { return Browser.GetOrAddControlById("ID_ENABLE_MODULE"); } }
            public WebControl DisableParnianModule { get { return Browser.GetOrAddControlById("ID_DISABLE_MODULE"); } }

            public WebControl Enabled { get { return Browser.GetOrAddControlById("ID_ENABLED"); } }
            public WebControl Active { get { return Browser.GetOrAddControlById("ID_ACTIVE"); } }
            public WebControl Licensed { get { return Browser.GetOrAddControlById("ID_LICENSED"); } }
            public WebControl Valid { get { return Browser.GetOrAddControlById("ID_VALID"); } }
            public WebControl IsActive { get { return Browser.GetOrAddControlById("ID_ISACTIVE"); } }
            public WebControl IsInActive { get { return Browser.GetOrAddControlById("ID_ISINACTIVE"); } }

            public WebControl TranslationFileName { get { return Browser.GetOrAddControlById("ID_TRANSLATION_FILE"); } }
            public WebControl TranslationOutFileName { get { return Browser.GetOrAddControlById("ID_TRANSLATION_OUTFILE"); } }
            public WebControl BrowseInputFile { get { return Browser.GetOrAddControlById("ID_BROWSE_INPUT"); } }
            public WebControl BrowseOutFile { get { return Browser.GetOrAddControlById("ID_BRWOSE_OUTPUT"); } }

            public WebControl Deploy { get { return Browser.GetOrAddControlById("ID_DEPLOY_PERSIAN_LANG"); } }
            public WebControl Build { get { return Browser.GetOrAddControlById("ID_BUILD"); } }
            public WebControl BuildJS { get { return Browser.GetOrAddControlById("ID_BUILD_JS"); } }
            public WebControl BuildResx { get { return Browser.GetOrAddControlById("ID_BUILD_RESX"); } }
            public WebControl BuildContent { get { return Browser.GetOrAddControlById("ID_BUILD_CONTENT"); } }
            public WebControl BuildDll { get { return Browser.GetOrAddControlById("ID_BUILD_DLL"); } }
            public WebControl OverrideInPlace { get { return Browser.GetOrAddControlById("ID_OVERRIDE_INPLACE"); } }

            public WebControl LicenseManagment { get { return Browser.GetOrAddControlById("ID_LICENCE_MANAGEMENT"); } }
            public WebControl CheckLicense { get { return Browser.GetOrAddControlById("ID_CHECK_LICENSE"); } }
            public WebControl ViewLogButton { get { return Browser.GetOrAddControlById("ID_LOGVIEWER"); } }
            public WebControl ViewConsoleButton { get { return Browser.GetOrAddControlById("ID_DISPLAY_CONSOLE"); } }

            public WebControl ExportTranslatiomButtton { get { return Browser.GetOrAddControlById("ID_EXPORT_TRANSLATION"); } }
            public WebControl BtnCustomOperation { get { return Browser.GetOrAddControlById("BTN_CUSTOM_OPERATION"); } }

            #region Operations

            /// <summary>
            /// These checkboxes are read as booleans through ValueAsBool only when the advanced Run
            /// button is clicked.
            /// </summary>
            public WebControl Chk_Advanced_Rebuild_JS { get { return Browser.GetOrAddControlById("ID_ADVANCED_REBUILD_JS"); } }
            public WebControl Chk_Advanced_Rebuild_RESX { get { return Browser.GetOrAddControlById("ID_ADVANCED_REBUILD_RESX"); } }
            public WebControl Chk_Advanced_DateUtils { get { return Browser.GetOrAddControlById("ID_ADVANCED_DATEUTILS"); } }
            public WebControl Chk_Advanced_Project_Server_Queue { get { return Browser.GetOrAddControlById("ID_ADVANCED_PROJECT_SERVER_QUEUE"); } }
            public WebControl Chk_Advanced_SPB_ADVANCEDFILTER { get { return Browser.GetOrAddControlById("ID_ADVANCED_SPB_ADVANCEDFILTER"); } }
            public WebControl Btn_Advanced_Run { get { return Browser.GetOrAddControlById("ID_ADVANCED_RUN"); } }

            #endregion
        }

        /// <summary>
        /// This is null until InitializeControls runs, and every handler and RefreshControls depend
        /// on it.
        /// </summary>
        private ViewControls _view;

        private IInstallationServices _installationHelper;
        private ISharePointModuleApplication _appliction;
        private Library.Services.INativeLibraryService _nativeLibrary;
        private InstallationOptions _installationOptions;


        /// <summary>
        /// The static instance is created when the type is first used, and its constructor resolves
        /// services at that moment, so the context must already be able to supply them.
        /// </summary>
        public static SettingsPageController Instance = new SettingsPageController();


        public SettingsPageController()
        {
            Initialize();
        }

        /// <summary>
        /// This returns this so calls can be chained. _installationOptions refers to the shared
        /// InstallationOptions.Instance, so changes made by the handlers are seen by every other
        /// user of that instance.
        /// </summary>
        public SettingsPageController Initialize()
        {
            _installationHelper = ((IObject)this).GetContext()
                                                 .Resolve<IInstallationServices>();

            _appliction = ((IObject)this).GetContext()
                                         .Resolve<ISharePointModuleApplication>();
            _nativeLibrary = ((IObject)this).GetContext()
                                            .Resolve<Library.Services.INativeLibraryService>();

            _installationOptions = InstallationOptions.Instance;

            return this;
        }

        /// <summary>
        /// A new SagaDialogue is attached to each run before the saga executes.
        /// </summary>
        private void ExecuteSaga(ISagaAction saga)
        {
            saga.Execute(
                x =>
                    {
                        x.Dialogue = new SagaDialogue();
                    });
        }

        /// <summary>
        /// Inside the native library's Invoke, this adds the module by name to the module manager
        /// and reads its IsValid; the method returns whatever Invoke yields.
        /// </summary>
        private bool IsModuleActive()
        {
            var module = SharePoint2016ParnianModule.Instance;
            var isModuleActive = _nativeLibrary.Invoke(
                                                       x =>
                                                       {
                                                           var manager = x.GetModuleManager();
                                                           var moduleDef = manager.AddModule(module.Name);
                                                           var result = moduleDef.IsValid;
                                                           return true;
                                                       });
            return isModuleActive;
        }

        /// <summary>
        /// RecalculateStatus is called first so the flags reflect the module's current state. Each
        /// flag is then written as "TRUE" or "FALSE", and exactly one of IsActive or IsInActive is
        /// left visible.
        /// </summary>
        private void RecalculateEnabled()
        {
            SharePoint2016ParnianModule parnianModule = SharePoint2016ParnianModule.Instance;
            parnianModule.RecalculateStatus();

            _view.Active.Value = parnianModule.IsActive ? "TRUE" : "FALSE";
            _view.Enabled.Value = parnianModule.IsEnabled ? "TRUE" : "FALSE";
            _view.Licensed.Value = parnianModule.Islicensed ? "TRUE" : "FALSE";
            _view.Valid.Value = parnianModule.IsValid ? "TRUE" : "FALSE";

            _view.IsActive.Visible = parnianModule.IsActive;
            _view.IsInActive.Visible = !parnianModule.IsActive;
        }

        /// <summary>
        /// Each build sub-option is enabled only when the Build value is exactly "True". The
        /// comparison is case-sensitive, so "TRUE" or "true" disables them. If the page has no
        /// Build element, nothing changes. An exception part-way through is ignored, and controls
        /// after that point keep their previous state.
        /// </summary>
        public void RefreshControls()
        {
            if (_view.Build.Element != null)
            {
                try
                {
                    _view.BuildDll.Element.Enabled = _view.Build.Value == "True";
                    _view.BuildResx.Element.Enabled = _view.Build.Value == "True";
                    _view.BuildJS.Element.Enabled = _view.Build.Value == "True";
                    _view.BuildContent.Element.Enabled = _view.Build.Value == "True";
                    _view.TranslationOutFileName.Element.Enabled = _view.Build.Value == "True";
                    _view.TranslationFileName.Element.Enabled = _view.Build.Value == "True";
                    _view.BrowseInputFile.Element.Enabled = _view.Build.Value == "True";
                    _view.BrowseOutFile.Element.Enabled = _view.Build.Value == "True";
                    _view.OverrideInPlace.Element.Enabled = _view.Build.Value == "True";
                }
                catch
                { }
            }
        }

        public override void InitializeControls(WebBrowserControl browser)
        {
            // The base setup runs first. _view must exist before RecalculateEnabled, which writes
            // to it.
            base.InitializeControls(browser);

            _view = new ViewControls(browser);

            RecalculateEnabled();

            // The translation file fields start from the shared in-place build options. DLL, JS
            // and RESX building start checked.
            _view.TranslationFileName.Value = _installationOptions.InPlaceBuildOpions.UserTranslationFileName;
            _view.TranslationOutFileName.Value = _installationOptions.InPlaceBuildOpions.OutputTranslationFileName;
            _view.BuildDll.Value = "TRUE";
            _view.BuildJS.Value = "TRUE";
            _view.BuildResx.Value = "TRUE";

            // Disabling runs the "RemovePersianCalendar" saga and then refreshes the status
            // fields. Enabling below mirrors this with the "PersianCalendar" saga.
            _view.DisableParnianModule.Click = (control) =>
            {
                var saga = _installationHelper.GetSaga(InstallationOptions.Instance, "RemovePersianCalendar");

                _appliction.ExecuteInstallationSaga(saga);
                RecalculateEnabled();
            };

            _view.EnableParnianModule.Click = c =>
            {
                var saga = _installationHelper.GetSaga(InstallationOptions.Instance, "PersianCalendar");
                _appliction.ExecuteInstallationSaga(saga);
                RecalculateEnabled();
            };

            // Deploy copies the page's build choices into the shared options, then forces
            // deployment of assemblies, JS and RESX on regardless of the page, and finally runs
            // "LangPackSaga".
            _view.Deploy.Click = control =>
            {
                var options = _installationOptions;
                options.InPlaceBuild = _view.Build.Value == "True";

                options.InPlaceBuildOpions.UserTranslationFileName = _view.TranslationFileName.Value;
                options.InPlaceBuildOpions.OutputTranslationFileName = _view.TranslationOutFileName.Value;

                options.InPlaceBuildOpions.BuildJsFiles = _view.BuildJS.Value == "True";
                options.InPlaceBuildOpions.BuildAssemblies = _view.BuildDll.Value == "True";
                options.InPlaceBuildOpions.BuildResxFiles = _view.BuildResx.Value == "True";
                options.InPlaceBuildOpions.OverrideInPlaceTranslation = _view.OverrideInPlace.Value == "True";
                options.InPlaceBuildOpions.BuildContntFiles = _view.BuildContent.Value == "True";

                options.DeployAssemblies = true;
                options.DeployJs = true;
                options.DeployResx = true;


                var saga = _installationHelper.GetSaga(options, "LangPackSaga");
                _appliction.ExecuteInstallationSaga(saga);
            };
            _view.LicenseManagment.Click = ctrl =>
                {
                    SharePoint2016ParnianModule.Instance.LicenceManagement();
                };
            // The license check shows an informational box on success and a stop box on failure,
            // using text from the module's resources.
            _view.CheckLicense.Click = ctrl =>
                {
                    var isLicensed = _appliction.CheckLicense();
                    if (isLicensed)
                        MessageBox.Show(null, ContextResources<SharePointModuleResources, ISharePointModuleContext>.Instance.LicenseSucessMessage, "License",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    else
                        MessageBox.Show(null, ContextResources<SharePointModuleResources, ISharePointModuleContext>.Instance.LicenseFailedEMessage, "License",
                                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                };
            // A cancelled dialog leaves the field unchanged. Only a confirmed choice replaces the
            // path; the output browser below works the same way.
            _view.BrowseInputFile.Click = ctrl =>
            {
                var fileDialgue = new OpenFileDialog();

                if (fileDialgue.ShowDialog() == DialogResult.OK)
                {
                    _view.TranslationFileName.Value = fileDialgue.FileName;
                }
            };
            _view.BrowseOutFile.Click = ctrl =>
                {
                    var dialog = new SaveFileDialog();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        _view.TranslationOutFileName.Value = dialog.FileName;
                    }
                };
            // Clicking Build re-evaluates which sub-options are available.
            _view.Build.Click = ctrl =>
                {
                    RefreshControls();
                };

            _view.ViewLogButton.Click = ctrl =>
                {
                    var frmLog = new DRANOZA.Alvirex.Controls.ConsoleForm();
                    frmLog.ShowDialog();
                };

            // These three attach to OnClick events with HtmlElementEventArgs, instead of assigning
            // the Click delegate as the handlers above do.
            _view.ExportTranslatiomButtton.OnClick += ExportTranslatiomButtton_OnClick;

            _view.BtnCustomOperation.OnClick += BtnCustomOperation_OnClick;

            _view.Btn_Advanced_Run.OnClick += BtnAdvanced_OnClick;
        }

        /// <summary>
        /// Resolves the advanced operations saga from the context, sets its flags from the advanced
        /// checkboxes, and runs it with the default interactive dialogue.
        /// </summary>
        private void BtnAdvanced_OnClick(object sender, HtmlElementEventArgs e)
        {
            var rebuildJs = _view.Chk_Advanced_Rebuild_JS.ValueAsBool;
            var service = ((IObject)this).GetContext().GetService<IAdvancedOperationsSaga>();

            service.Configure(
                            x =>
                            {
                                x.RebuildJsFiles = _view.Chk_Advanced_Rebuild_JS.ValueAsBool;
                                x.DateUtils = _view.Chk_Advanced_DateUtils.ValueAsBool;
                                x.AddProjectServerQueueningOverrides = _view.Chk_Advanced_Project_Server_Queue.ValueAsBool;
                                x.RebuildResxFiles = _view.Chk_Advanced_Rebuild_RESX.ValueAsBool;
                                x.SPB_AdvancedFilter = _view.Chk_Advanced_SPB_ADVANCEDFILTER.ValueAsBool;
                            }).Saga.ExecuteAsBoolean(cfg =>
                            {
                                cfg.UseDefaultInteractiveDialogue();
                            });
        }

        /// <summary>
        /// Runs the "VerificationSaga" with the shared options, using the default interactive
        /// dialogue.
        /// </summary>
        private void BtnCustomOperation_OnClick(object sender, HtmlElementEventArgs e)
        {
            var saga = _installationHelper.GetSaga(InstallationOptions.Instance, "VerificationSaga");

            saga.Execute(ctx =>
                {
                    ctx.UseDefaultInteractiveDialogue();
                });

        }

        /// <summary>
        /// Sets up the shared options so the install saga only exports translations: every build
        /// and deploy flag is turned off, and the language pack and Persian date installs are
        /// skipped. These values stay on the shared options afterwards. Deploy later resets the
        /// build and deploy flags it sets, but not InstallLangPack, InstallPersianDate or
        /// ApplyUserTranslation.
        /// </summary>
        private void ExportTranslatiomButtton_OnClick(object sender, HtmlElementEventArgs e)
        {
            try
            {
                var options = _installationOptions;
                options.InPlaceBuildOpions.ApplyUserTranslation = false;
                options.InstallPersianDate = false;

                // An empty output field falls back to SPTranslation.xml in the user's Personal
                // folder. For example, a blank field gives that folder plus "\SPTranslation.xml".
                options.InPlaceBuildOpions.OutputTranslationFileName = String.IsNullOrEmpty(_view.TranslationOutFileName.Value)
                                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SPTranslation.xml")
                                    : _view.TranslationOutFileName.Value;

                options.InPlaceBuild = true;

                // ApplyUserTranslation, cleared above, is turned back on only when an input
                // translation path is given. A blank or whitespace-only field leaves it off.
                options.InPlaceBuildOpions.ApplyUserTranslation =
                    !string.IsNullOrWhiteSpace(_view.TranslationFileName.Value);

                options.InPlaceBuildOpions.UserTranslationFileName =
                    _view.TranslationFileName.Value;

                options.InPlaceBuildOpions.BuildJsFiles = false;
                options.InPlaceBuildOpions.BuildAssemblies = false;
                options.InPlaceBuildOpions.BuildResxFiles = false;
                options.InPlaceBuildOpions.OverrideInPlaceTranslation = false;
                options.InPlaceBuildOpions.BuildContntFiles = false;
                options.DeployAssemblies = false;
                options.DeployJs = false;
                options.DeployResx = false;
                options.InstallLangPack = false;

                var saga = _installationHelper.GetSaga(options, "InstallSaga");
                _appliction.ExecuteInstallationSaga(saga);

                // The success message appears only if the saga returns without throwing. Any
                // exception is caught and discarded, so no message is shown.
                MessageBox.Show(String.Format("Translations successfully exported to:\r\n {0}", options.InPlaceBuildOpions.OutputTranslationFileName));
            }
            catch (Exception)
            {
            }


        }
    }
}
