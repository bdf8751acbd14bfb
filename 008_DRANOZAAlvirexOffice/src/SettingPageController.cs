/*
 * Runs a settings page hosted in a web browser control. InitializeControls reads the current
 * machine state into HTML elements as "True"/"False" strings: dongle network settings, the
 * NoDomain flag, Windows Persian date, the Windows service, which Office applications have enabled
 * add-ins, and whether the program runs at startup. It also subscribes the click handlers. Each
 * handler reads the element values back and either writes a root config flag through
 * NativeServices, opens a modal form, or builds and executes saga actions from
 * OfficeInstallationHelper. InitializeControls must run before any handler, because Controls and
 * _browserControl are only assigned there.
 */
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using System;
using System.Linq;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Office
{
    class SettingPageController : BrowserControllerBase
    {
        /// <summary>
        /// Created eagerly when the class is first touched; the constructor is public as well, so
        /// other instances can still be made.
        /// </summary>
        public static SettingPageController Instance = new SettingPageController();

        #region creator
        protected static DRANOZA.Alvirex.Library.ILogger log = ParnianModuleExtensions.GetParnianLogger(typeof(SettingPageController));
        /// <summary>
        /// Stays null until InitializeControls runs, so the click handlers depend on that call
        /// having happened.
        /// </summary>
        public ViewControls Controls { get; private set; }
        private WebBrowserControl _browserControl;
        private OfficeHelper _OfficeHelper;
        private IParnianOfficeContext _context;
        private ILicenseManagementController _licenseManagmentController;
        private OfficeInstallationHelper _installationHelper;

        /// <summary>
        /// Shared state comes from the office context and the installation helper singletons; only
        /// the OfficeHelper is created fresh for each controller instance.
        /// </summary>
        public SettingPageController()
            : base()
        {
            _context = ParnianOfficeContext.Instance;
            _installationHelper = OfficeInstallationHelper.Instance;
            _OfficeHelper = new OfficeHelper();
            _licenseManagmentController = _context.GetService<ILicenseManagementController>();
        }
        public override void DocumentCompleted()
        {
            base.DocumentCompleted();
        }
        public override void InitializeControls(WebBrowserControl browser)
        {
            base.InitializeControls(browser);
            _browserControl = browser;
            // The installed list is read once, and the lambda below closes over it, so the
            // checkboxes reflect the state at initialization rather than at click time.
            var installed_applications = _OfficeHelper.GetAllInstalled();
            Func<OfficeApplicationNames, string> GetApplicationInstallConfig = (name) =>
            {
                // Gives "True" only when at least one installed entry of that application has its
                // add-in enabled; an application with no installed entry gives "False".
                return (installed_applications.Any(x => x.Name == name && x.IsAddinEnabled()) ? "True" : "False");
            };
            Controls = new ViewControls(browser);

            // The lambda returns true only to satisfy Invoke<bool>; the result is discarded and
            // the lambda exists to reach the native service.
            _context.GetParnianContext().NativeServices.Invoke<bool>(srv =>
            {
                Controls.CheckDongleNetwork.Value = srv.NetworkDongle ? "TRUE" : "FALSE";
                Controls.CheckDongleServerIP.Value = srv.DongleServerIP;
                // The element holds the negation of the stored NoDomain flag. For example, a
                // stored true shows as "FALSE". NoDomain_OnClick negates the element again when it
                // writes the flag back.
                Controls.NoDomain.Value = srv.RootConfigReadBoolean("NoDomain", false) ? "FALSE" : "TRUE";
                return true;
            });
            Controls.WindowsPersianDate.Value = _installationHelper.IsWindowsPersianDateEnabled() ?
                        "True" : "False";
            Controls.WindowsService.Value = _installationHelper.IsWindowsServiceRunning() ?
                        "True" : "False";
            Controls.ApplyWindowsSettings.OnClick += ApplyWindowsSettings_OnClick;
            Controls.RegisterAddin.OnClick += RegisterAddin_OnClick;
            Controls.CheckDongle.OnClick += CheckDongle_OnClick;
            Controls.NoDomain.OnClick += NoDomain_OnClick;
            Controls.Project.Value = GetApplicationInstallConfig(OfficeApplicationNames.Project);
            Controls.Excel.Value = GetApplicationInstallConfig(OfficeApplicationNames.Excel);
            Controls.Word.Value = GetApplicationInstallConfig(OfficeApplicationNames.Word);
            Controls.Outlook.Value = GetApplicationInstallConfig(OfficeApplicationNames.Outlook);
            Controls.PowerPoint.Value = GetApplicationInstallConfig(OfficeApplicationNames.PowerPoint);
            Controls.Access.Value = GetApplicationInstallConfig(OfficeApplicationNames.Access);
            Controls.InfoPath.Value = GetApplicationInstallConfig(OfficeApplicationNames.InfoPath);
            Controls.OneNote.Value = GetApplicationInstallConfig(OfficeApplicationNames.OneNote);
            Controls.OpenConsole.OnClick += OpenConsole_OnClick;
            Controls.BtnLogViewer.OnClick += BtnLogViewer_OnClick;
            // Startup uses the boolean accessor, unlike the string values set above.
            Controls.ChkWindowsStartUp.ValueAsBool= _context.ApplicationServices.IsParnianOnStartup();
        }

        /// <summary>
        /// Writes !ValueAsBool, which undoes the inversion applied in InitializeControls. For
        /// example, an element reading false stores NoDomain as true. The value is read when the
        /// click event fires.
        /// </summary>
        private void NoDomain_OnClick(object sender, HtmlElementEventArgs e)
        {
            _context.GetParnianContext().NativeServices.Invoke<bool>(srv =>
            {
                srv.RootConfigWriteBoolean("NoDomain", !(Controls.NoDomain.ValueAsBool));
                return true;
            });
        }

        private void BtnLogViewer_OnClick(object sender, HtmlElementEventArgs e)
        {

            // ShowDialog blocks the caller until the log viewer is closed.
            var form = new Alvirex.Controls.LogViewerForm();
            form.ShowDialog();
        }

        private void OpenConsole_OnClick(object sender, HtmlElementEventArgs e)
        {
            // Opened modally, so the settings page waits until the console form closes.
            var form = new Alvirex.Controls.ConsoleForm();
            form.ShowDialog();

        }

        private void CheckDongle_OnClick(object sender, HtmlElementEventArgs e)
        {
            var resources = _context.Resources;
            // One parent saga holds four child actions, one for each product key below. All four
            // receive the same network flag and server IP taken from the page.
            var saga = new SagaAction()
            {
                DisplayName = resources.SAGA_CHECK_LICENSE_CAPTION,
                Description = resources.SAGA_CHECK_LICENSE_DESCRIPTION
            };
            // The network flag is true only when the element value is exactly the string "True",
            // because the comparison is an ordinal, case-sensitive string ==.
            saga.AddAction(_installationHelper.ConfigureDongleSaga(null, "Project2016",
                Controls.CheckDongleNetwork.Value == "True",
                Controls.CheckDongleServerIP.Value
                ));
            saga.AddAction(_installationHelper.ConfigureDongleSaga(null, "Project2013",
                Controls.CheckDongleNetwork.Value == "True",
                Controls.CheckDongleServerIP.Value));
            saga.AddAction(_installationHelper.ConfigureDongleSaga(null, "Project2010",
                Controls.CheckDongleNetwork.Value == "True",
                Controls.CheckDongleServerIP.Value));
            saga.AddAction(_installationHelper.ConfigureDongleSaga(null, "PRIMAVERA17",
                Controls.CheckDongleNetwork.Value == "True",
                Controls.CheckDongleServerIP.Value));
            // The configuration callback only attaches a dialogue; no caption or operation is set
            // here.
            saga.Execute(ctx =>
        {
            ctx.Dialogue = new SagaDialogue();
        });


        }

        /// <summary>
        /// Builds a single saga. It registers the add-in first, then adds one configure action for
        /// every installed entry of each application. Applications that are not installed
        /// contribute no actions, so unchecking them does nothing.
        /// </summary>
        private void RegisterAddin_OnClick(object sender, HtmlElementEventArgs e)
        {
            var saga = new SagaAction();
            var installed_apps = _OfficeHelper.GetAllInstalled();
            var resources = _context.Resources;
            saga.Name = "APPLY_OFFICE_SETTINGS";
            saga.DisplayName = resources.SAGA_APPLY_OFFICE_SETTINGS_DISPLAYNAME;
            saga.Description = resources.SAGA_APPLY_OFFICE_SETTINGS_DESCRIPTION;

            Action<OfficeApplicationNames, bool> select_application = (name, selected) =>
            {
                // ToList takes a snapshot, and each loop iteration captures its own item. Every
                // action therefore configures the entry that was current when that action was
                // added.
                var items = installed_apps.Where(x => x.Name == name).ToList();
                foreach (var item in items)
                {
                    saga.AddAction(x =>
                    {
                        _installationHelper.ConfigureOfficeApplicationSaga(x, item);
                        // An unchecked application runs its action in reverse mode. For example,
                        // if Word is checked and has two installed entries, two actions are added,
                        // both with ReverseMode false.
                        x.ReverseMode = !selected;

                    });
                }

            };

            // Added before the per-application actions, so registration comes first in the saga's
            // action order.
            saga.AddAction(x => { _installationHelper.ConfigureAddinRegisetrationSaga(x); });
            // Checkbox state is read at click time, in this fixed order: Excel, Project, Outlook,
            // Word, PowerPoint, OneNote, InfoPath, Access.
            select_application(OfficeApplicationNames.Excel, (Controls.Excel.Value == "True"));

            select_application(OfficeApplicationNames.Project, (Controls.Project.Value == "True"));
            select_application(OfficeApplicationNames.Outlook, (Controls.Outlook.Value == "True"));
            select_application(OfficeApplicationNames.Word, (Controls.Word.Value == "True"));
            select_application(OfficeApplicationNames.PowerPoint, (Controls.PowerPoint.Value == "True"));
            select_application(OfficeApplicationNames.OneNote, (Controls.OneNote.Value == "True"));
            select_application(OfficeApplicationNames.InfoPath, (Controls.InfoPath.Value == "True"));
            select_application(OfficeApplicationNames.Access, (Controls.Access.Value == "True"));

            saga.Execute(ctx =>
            {
                ctx.Dialogue = new SagaDialogue();
                ctx.Dialogue.PrimaryCaption = resources.APPLY_OFFICE_SETTINGS_CAPTION;
                ctx.Dialogue.PrimaryDescription = resources.APPLY_OFFICE_SETTINGS_DESCRIPTION;
                // The operation is explicitly set to None for this run.
                ctx.Operation = SagaOperations.None;

            });

        }

        /// <summary>
        /// Every exception raised while building or starting the saga is caught and ignored, so a
        /// failure here leaves the page unchanged with no message.
        /// </summary>
        private void ApplyWindowsSettings_OnClick(object sender, HtmlElementEventArgs e)
        {
            try
            {
                var resources = _context.Resources;
                // The current general configuration is passed to the saga below as its context
                // object.
                var options = SimpleConfiguration<ParnianGeneralConfiguration>.Current;
                // The callback copies the three page values into the settings object that the
                // helper uses to build the saga.
                var saga = OfficeInstallationHelper.Instance.GetApplyWindowsSettingsSaga(x =>
                      {
                          x.WindowsService = Controls.WindowsService.Value == "True";
                          x.WindowsPersianDate = Controls.WindowsPersianDate.Value == "True";
                          x.StartUp = Controls.ChkWindowsStartUp.ValueAsBool;
                      });
                saga.Name = "ApplyGeneralSettings";
                // Left empty, so nothing runs before execution.
                saga.BeforeExecute = ctx =>
                {


                };
                saga.AfterExecute = ctx =>
                {
                    // The success text is applied only in AfterExecute, after the saga has run.
                    ctx.PrimaryDescription = resources.SAGA_APPLY_SETTINGS_SUCCESS;
                };
                saga.Execute(x =>
                {


                    x.ContextObject = options;
                    x.Dialogue = new SagaDialogue();
                    x.ConfigureDialogue = y =>
                    {
                        y.Dialogue.PrimaryCaption = resources.SAGA_APPLY_SETTINGS_DIALOGE_CAPTION;
                        y.Dialogue.PrimaryDescription = resources.SAGA_APPLY_SETTINGS_DIALOGE_DEESCRIPTION;
                        // Closing always calls Cancel. The return value is true only if the saga
                        // was no longer running when the close was requested.
                        y.OnClose = () =>
                        {

                            var visible = x.IsRunning == false;
                            x.Cancel();
                            return visible;
                        };
                        // If the hosting form or its handle cannot be obtained, the error is
                        // swallowed and the dialogue is left without a parent window handle.
                        try
                        {
                            y.ParentWindowHandle = _browserControl.GetWindowsForm().Handle;
                        }
                        catch
                        {
                        }
                    };
                });

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Internal classes

        /// <summary>
        /// Maps each page element to a property. Every getter calls GetOrAddControlById with a
        /// fixed id on each access, and nothing is cached in this class. Some ids differ from the
        /// property names, such as WindowsPersianDate → "ID_WINDOWS_HIJRI_DATE" and
        /// CheckDongleNetwork → "CheckNetworkDongle", so the HTML must use these exact ids.
        /// </summary>
        public class ViewControls
        {
            public WebBrowserControl Browser { get; private set; }
            public ViewControls(WebBrowserControl browser)
            {
                Browser = browser;
            }

            public WebControl WindowsPersianDate
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_WINDOWS_HIJRI_DATE");
                }
            }
            public WebControl WindowsService
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_WINDOWS_SERVICE");
                }
            }
            public WebControl ApplyWindowsSettings
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_APPLY_WINDOWS_SETTINGS");
                }
            }

            public WebControl RegisterAddin
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_REGISTER_ADDIN");
                }
            }
            public WebControl Project
            {
                get
                {
                    // The application ids are the bare application names and must match the ids of
                    // the checkboxes on the page.
                    return Browser.GetOrAddControlById("Project");
                }
            }

            public WebControl Outlook
            {
                get
                {
                    return Browser.GetOrAddControlById("Outlook");
                }
            }
            public WebControl Word
            {
                get
                {
                    return Browser.GetOrAddControlById("Word");
                }
            }
            public WebControl Excel
            {
                get
                {
                    return Browser.GetOrAddControlById("Excel");
                }
            }
            public WebControl Access
            {
                get
                {
                    return Browser.GetOrAddControlById("Access");
                }
            }
            public WebControl InfoPath
            {
                get
                {
                    return Browser.GetOrAddControlById("InfoPath");
                }
            }
            public WebControl OneNote
            {
                get
                {
                    return Browser.GetOrAddControlById("OneNote");
                }
            }

            public WebControl PowerPoint
            {
                get
                {
                    return Browser.GetOrAddControlById("PowerPoint");
                }
            }
            public WebControl CheckDongle
            {
                get
                {
                    return Browser.GetOrAddControlById("CheckDongle");
                }
            }
            public WebControl NoDomain
            {
                get
                {
                    return Browser.GetOrAddControlById("NoDomain");
                }
            }
            public WebControl CheckDongleNetwork
            {
                get
                {
                    // The id is "CheckNetworkDongle", while the property is named
                    // CheckDongleNetwork.
                    return Browser.GetOrAddControlById("CheckNetworkDongle");
                }
            }
            public WebControl CheckDongleServerIP
            {
                get
                {
                    return Browser.GetOrAddControlById("DongleServerIP");
                }
            }
            public WebControl OpenConsole
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_DISPLAY_CONSOLE");
                }
            }
            public WebControl BtnLogViewer
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_LOGVIEWER");
                }
            }
            public WebControl ChkWindowsStartUp
            {
                get
                {
                    // ValueAsBool on this element feeds both the initial startup state and the
                    // StartUp setting in ApplyWindowsSettings_OnClick.
                    return Browser.GetOrAddControlById("ID_STARTUP");
                }
            }
        }
        #endregion
    }
}
