/*
 * Drives an HTML settings page for the P6 EPPM module shown in a web browser control. The
 * constructor, also run for the static Instance, pulls the P6EPPM context, the native library
 * service and the status report service from GlobalContext. InitializeControls must run before
 * RefreshControls, because it creates the ViewControls wrapper that RefreshControls writes into.
 * Each button handler wraps one saga from the context inside a fresh "OPER" saga and runs it with
 * the default interactive dialogue. Most handlers then call RefreshControls, so the page shows the
 * new module, license and service state.
 */
using System;
using System.Windows.Forms;

using DRANOZA;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Saga;

using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.ServiceContext;

using DRANOZA.Alvirex.Library.Services;

using DRANOZA.Alvirex.Library.Controls;


using DRANOZA.Alvirex.P6EPPM.Internals;

using DRANOZA.Alvirex;

using DRANOZA.Alvirex.StatusReporting;
using Interop.AlvirexNativeLibrary;

namespace DRANOZA.Alvirex.P6EPPM.Internals {
    class SettingsPageController : DRANOZA.Alvirex.Library.Controls.BrowserControllerBase {
        /// <summary>
        /// Each property looks up its page element by id through GetOrAddControlById every time it
        /// is read. The id strings must match the element ids in the page markup.
        /// </summary>
        public class ViewControls { 
            public DRANOZA.Alvirex.Library.Controls.WebBrowserControl Browser { get; private set; }

            public ViewControls(DRANOZA.Alvirex.Library.Controls.WebBrowserControl browser) {
                this.Browser = browser;
            }

            public DRANOZA.Alvirex.Library.Controls.WebControl EnableAlvirexModule => this.Browser.GetOrAddControlById("ID_ENABLE_MODULE");
            public DRANOZA.Alvirex.Library.Controls.WebControl DisableAlvirexModule => this.Browser.GetOrAddControlById("ID_DISABLE_MODULE");
            public DRANOZA.Alvirex.Library.Controls.WebControl Enabled => this.Browser.GetOrAddControlById("ID_ENABLED");
            public DRANOZA.Alvirex.Library.Controls.WebControl Active => this.Browser.GetOrAddControlById("ID_ACTIVE");
            public DRANOZA.Alvirex.Library.Controls.WebControl Licensed => this.Browser.GetOrAddControlById("ID_LICENSED");
            public DRANOZA.Alvirex.Library.Controls.WebControl Valid => this.Browser.GetOrAddControlById("ID_VALID");

            public DRANOZA.Alvirex.Library.Controls.WebControl IsActive => this.Browser.GetOrAddControlById("ID_ISACTIVE");
            public DRANOZA.Alvirex.Library.Controls.WebControl IsInActive => this.Browser.GetOrAddControlById("ID_ISINACTIVE");
  
            public DRANOZA.Alvirex.Library.Controls.WebControl StatusTextArea => this.Browser.GetOrAddControlById("STATUS_REPORT");

            public DRANOZA.Alvirex.Library.Controls.WebControl LableWindowsServiceIsOkay => this.Browser.GetOrAddControlById("Windows_Service_Is_Okay");
            public DRANOZA.Alvirex.Library.Controls.WebControl LableWindowsServiceIsNotOkay => this.Browser.GetOrAddControlById("Windows_Service_Is_Not_Okay");

            public DRANOZA.Alvirex.Library.Controls.WebControl BtnInstalWindowsService => this.Browser.GetOrAddControlById("BtnInstallWindowsService");
            public DRANOZA.Alvirex.Library.Controls.WebControl BtnUninstallWindowsService => this.Browser.GetOrAddControlById("BtnUninstallWindowsService");
            public DRANOZA.Alvirex.Library.Controls.WebControl BtnRefreshWindowsServiceStatus => this.Browser.GetOrAddControlById("BtnRefreshWindowsServiceStatus");

            public DRANOZA.Alvirex.Library.Controls.WebControl LableLicenseOkay => this.Browser.GetOrAddControlById("LableLicenseOkay");
            public DRANOZA.Alvirex.Library.Controls.WebControl LableLicenseNotOkay => this.Browser.GetOrAddControlById("LableLicenseNotOkay");

            public DRANOZA.Alvirex.Library.Controls.WebControl LicenseManagment => this.Browser.GetOrAddControlById("ID_LICENCE_MANAGEMENT");
            public DRANOZA.Alvirex.Library.Controls.WebControl CheckLicense => this.Browser.GetOrAddControlById("ID_CHECK_LICENSE");

            public DRANOZA.Alvirex.Library.Controls.WebControl ViewLogButton => this.Browser.GetOrAddControlById("ID_LOGVIEWER");
            public DRANOZA.Alvirex.Library.Controls.WebControl ViewConsoleButton => this.Browser.GetOrAddControlById("ID_DISPLAY_CONSOLE");
        }

        ViewControls _view = null;

        IP6EPPMContext context = null;

        INativeLibraryService _nativeLibrary = null;
  
        DRANOZA.Alvirex.StatusReporting.IStatusReportService statusService = null;

        /// <summary>
        /// Created the first time the class is used. Its constructor runs Initialize, so
        /// GlobalContext must already provide the P6EPPM context and the services by then.
        /// </summary>
        public static SettingsPageController Instance = new SettingsPageController();
        public SettingsPageController() : base() {
            this.Initialize();
        }

        /// <summary>
        /// Fetches the context first, because the native library service is taken from that
        /// context. The status service comes from GlobalContext directly. Returns this so it can be
        /// chained, and calling it again fetches everything anew.
        /// </summary>
        public SettingsPageController Initialize() {
            this.context = GlobalContext.GetContext<IP6EPPMContext>(false);
            this._nativeLibrary = context.GetService<INativeLibraryService>();
            this.statusService = GlobalContext.GetService<IStatusReportService>();
            return this;
        }
        
        /// <summary>
        /// Runs the given saga with a new SagaDialogue set in the configuration callback, not the
        /// default interactive dialogue used by the button handlers.
        /// </summary>
        void ExecuteSaga(ISagaAction saga) {
            saga.Execute(x => {
                x.Dialogue = new SagaDialogue();
            });
        }

        bool IsModuleActive() {
            var module = this.context.AlvirexModule;
            var r = this._nativeLibrary.Invoke<bool>(x => {
                INativeAlvirexModuleManager manager = x.GetModuleManager();
                var definition = manager.AddModule(module.Name);
                var isValid = definition.IsValid;
                return true;
            });
            return r;
        }

        /// <summary>
        /// Reloads the module status with forceReload so the flags are current, then writes them
        /// out. Each of the four flags is shown as the text "TRUE" or "FALSE". Each pair of labels
        /// is set to opposite visibility, so for a given reading only one label of the pair shows.
        /// </summary>
        void RefreshControls() {
            var module = this.context.AlvirexModule;
            module.ReadStatus(forceReload: true);
            
            this._view.Active.Value = module.IsActive ? "TRUE" : "FALSE";
            this._view.Enabled.Value = module.IsEnabled ? "TRUE" : "FALSE";
            this._view.Licensed.Value = module.Islicensed ? "TRUE" : "FALSE";
            this._view.Valid.Value = module.IsValid ? "TRUE" : "FALSE";

            // IsActive and IsInActive are opposites, so the page shows one of the two status
            // blocks.
            this._view.IsActive.Visible = module.IsActive;
            this._view.IsInActive.Visible = !module.IsActive;

            if (this._view.StatusTextArea.Element != null) {
            }

            this._view.LableWindowsServiceIsOkay.Visible = this.context.IsWinowsServiceRunnig();
            this._view.LableWindowsServiceIsNotOkay.Visible = !this.context.IsWinowsServiceRunnig();

            this._view.LableLicenseOkay.Visible = this.context.CheckLicense();
            this._view.LableLicenseNotOkay.Visible = !this.context.CheckLicense();
        }

        /// <summary>
        /// Builds a new, empty container saga on every call. The handlers then add the single
        /// operation they need, so no actions carry over between clicks.
        /// </summary>
        public SagaAction GetOperationSaga() {
            var sagaAction = new SagaAction {
                Name = "OPER",
                DisplayName = "UI Operations",
                Description = "Executes operations as selected in UI"
            };
            return sagaAction;
        }

        /// <summary>
        /// The base setup runs first. Then the view wrapper is built and filled once from the
        /// current module status, before any handler can fire.
        /// </summary>
        public override void InitializeControls(WebBrowserControl browser) {
            base.InitializeControls(browser);

            this._view = new ViewControls(browser);

            // initialize view
            RefreshControls();

            // Writes each status report into the STATUS_REPORT element when the page has it. The
            // subscription is added on every call to InitializeControls, so repeated calls add
            // more handlers.
            this.statusService.OnStatusReport += (x) => {
                if (this._view.StatusTextArea.Element != null) this._view.StatusTextArea.Element.InnerText = x.GetString();
            };

            // Runs the module uninstall saga and then refreshes, so the Active and Enabled fields
            // reflect the result.
            this._view.DisableAlvirexModule.Click = (x) => {
                var sagaAction = this.GetOperationSaga();

                sagaAction.AddAction(this.context.GetUnInstallModuleSaga());

                sagaAction.Execute(ctx => {
                    ctx.UseDefaultInteractiveDialogue();
                });
                
                RefreshControls();
            };

            // Runs the module install saga inside the container saga, then refreshes the page
            // state.
            this._view.EnableAlvirexModule.Click = (c) => {
                var sagaAction = this.GetOperationSaga();
                sagaAction.AddAction(this.context.GetInstallModuleSaga());

                sagaAction.Execute(ctx => {
                    ctx.UseDefaultInteractiveDialogue();
                });

                RefreshControls();

                RefreshControls();                
            };
            
            // Opens the license management form modally for P6EPPMAlvirexModule.Instance. No
            // refresh follows, so the license labels update only on a later refresh.
            this._view.LicenseManagment.Click = (ctrl) => {
                var licenseManagementFOrm = new LicenseManagementForm(P6EPPMAlvirexModule.Instance);
                licenseManagementFOrm.ShowDialog();
            };

            // Runs the license check saga, then refreshes so the license labels show the outcome.
            this._view.CheckLicense.Click = (ctrl) => {
                var sagaAction = this.GetOperationSaga();
                sagaAction.AddAction(this.context.GetCheckLicenseSaga());

                sagaAction.Execute(ctx => {
                    ctx.UseDefaultInteractiveDialogue();
                });

                RefreshControls();
            };

            // Only re-reads status; it runs no saga.
            this._view.BtnRefreshWindowsServiceStatus.Click = (ctrl) => this.RefreshControls();
            
            // Installs the Windows service through the context saga, then refreshes the service
            // labels.
            this._view.BtnInstalWindowsService.Click = (ctrl) => {
                var sagaAction = this.GetOperationSaga();
                sagaAction.AddAction(this.context.GetInstallServiceSaga());

                sagaAction.Execute(ctx => {
                    ctx.UseDefaultInteractiveDialogue();
                });

                RefreshControls();
            };

            // Uninstalls the Windows service through the context saga, then refreshes the service
            // labels.
            this._view.BtnUninstallWindowsService.Click = (ctrl) => {
                var sagaAction = this.GetOperationSaga();
                sagaAction.AddAction(this.context.GetUnInstallServiceSaga());

                sagaAction.Execute(ctx => {
                    ctx.UseDefaultInteractiveDialogue();
                });

                RefreshControls();
            };
            
            // Shows the console form modally; the page waits until it closes.
            this._view.ViewConsoleButton.Click = (ctrl) => { 
                var displayConsoleForm = new DRANOZA.Alvirex.Controls.ConsoleForm();
                displayConsoleForm.ShowDialog();
            };

            // Shows the log viewer form modally.
            this._view.ViewLogButton.Click = (ctrl) => { 
                var logViewerForm = new DRANOZA.Alvirex.Controls.LogViewerForm();
                logViewerForm.ShowDialog();
            };
        }

        private void BtnLogViewer_OnClick(object sender, HtmlElementEventArgs e) {
          
        }

        /// <summary>
        /// Opens a console form modally when the element is clicked.
        /// </summary>
        private void OpenConsole_OnClick(object sender, HtmlElementEventArgs e) {
            DRANOZA.Alvirex.Controls.ConsoleForm consoleForm = new DRANOZA.Alvirex.Controls.ConsoleForm();
            consoleForm.ShowDialog();
        }

        private void ExportTranslatiomButtton_OnClick(object sender, HtmlElementEventArgs e) {
            try {
            } catch (Exception) {

            }
        }
    }
}
