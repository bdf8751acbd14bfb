/*
 * Builds and runs the module's installation saga and exposes a few module-level services.
 * ExecuteDefaultInstallationSaga first shows an options form, then uses the user's choices to
 * decide which actions join the saga. Fixed steps are the native library, Windows module, Office
 * add-in, startup and diagnostics actions; the Windows service and fonts actions are optional. It
 * then hooks caption updates around execution and runs the saga with a shared dialogue. The
 * remaining members reach the office context through the global context on each call, so nothing
 * is cached between calls.
 */
#region

using System;
using System.Linq;
using System.Windows.Forms;
using DRANOZA.Alvirex.Controls;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Commands;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Modules;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;

#endregion

namespace DRANOZA.Alvirex.Office
{
    internal class ParnianOfficeApplication : IParnianOfficeApplication, IContextApplication<IParnianOfficeContext>, IMessageHandler<NotificationWindowClickedEvent>
    {
        protected static ILogger log = typeof(ParnianOfficeApplication).GetLogger();

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <returns></returns>
        private IParnianOfficeContext GetContext()
            =>  GlobalContextNet20.Current.Extensions.GetOfficeContext();
        
        public ParnianOfficeInstallationConfig DisplayOptionsDialogue()
        {
            // The form's choices drive which optional actions ExecuteDefaultInstallationSaga adds.
            var installationOptionsForm = new InstallationOptionsForm();
            // The callback passed to Show changes nothing, so the form opens as it builds itself,
            // and its returned config is passed straight back.
            return installationOptionsForm.Show(x => { });
        }

        /// <summary>
        /// Executes the default installation saga.
        /// </summary>
        public void ExecuteDefaultInstallationSaga()
        {
            var saga = new SagaAction();
            var helper = new OfficeInstallationHelper();
            // Resources come from the same global context as GetContext, reached here through the
            // generic GetContext call.
            var resources = GlobalContextNet20.Current.GetContext<IParnianOfficeContext>().Resources;
            // The options are read before any action is added because the later branches depend on
            // them; every read of options assumes the form returned a non-null config.
            var options = DisplayOptionsDialogue();
            // The saga gets a localized display name and the fixed internal name
            // "Install_Parnian". The native library action is appended next. The Windows module
            // action is then built immediately, with a null argument, rather than through a
            // callback.
            saga.Configure(x => {
                x.DisplayName = resources.SAGA_PARNIAN;
                x.Name = "Install_Parnian";
            })
                .AddAction(x => helper.ConfigureNativeLibrarySaga(x))
                .AddAction(helper.ConfigureWindowsModuleSaga(null));
            
            // The Windows service action is appended only when the user ticked that option, and it
            // follows the module actions.
            if(options.WidowsService)
                saga.AddAction(x=>helper.ConfigureWindowsServiceInstallationSaga(x));

            // The Office action takes its display name first, then lets the helper configure it.
            // The startup action is appended next and receives the negation of options.StartUp.
            // The diagnostics action resolved from the container and configured with true comes
            // after that.
            saga.AddAction(x =>
            {
                x.DisplayName = resources.SAGA_OFFICE;
                helper.ConfigureOfficeSagaAction(x, opt =>
                {
                    // Only when the Office option is set are all installed Office applications
                    // selected; otherwise no selection is made here.
                    if (opt.Office)
                            opt.SetSelectedOfficeApplication(OfficeHelper.Instance.GetAllInstalled().ToList());
                });
            })
                .AddAction(GetContext().StartUpHelper.GetSagaAction(!options.StartUp))
                .AddAction(GlobalContextNet20.Current.Resolve<IPrimaveraDiagnostics>().Configure(true));

            // The fonts action is appended last. Its display name is set after the helper runs, so
            // "Install Fonts" replaces any name the helper assigns.
            if (options.PersianFonts)
                saga.AddAction(x =>
                {
                    helper.GetInstallFontsSaga(x);
                    x.DisplayName = "Install Fonts";
                });
            // The dialogue is assigned inside the Execute callback below, so both hooks check for
            // null before writing captions.
            saga.BeforeExecute = x =>
            {
                if (x.Dialogue != null)
                {
                    x.Dialogue.PrimaryCaption = resources.INSTALL_PRIMARY_CAPTION;
                    x.Dialogue.PrimaryDescription = resources.INSTALL_PRIMARY_INPROGRESS;
                }
            };
            // Only the description changes after execution; the caption set by BeforeExecute
            // stays.
            saga.AfterExecute = x =>
            {
                if (x.Dialogue != null)
                {
                    x.Dialogue.PrimaryDescription = resources.INSTALL_PRIMARY_SUCCESS;
                }
            };
            saga.Execute(x =>
            {
                // Every run shares the single SagaDialogue instance.
                x.Dialogue = (ISagaDialogue) SagaDialogue.Instance;
                x.Operation = SagaOperations.OnInstalling;
                x.ConfigureDialogue = f => {
                    var title = OfficeHelper.Instance.GetOffice32bitApplicationName();
                    // Scans all running processes for the first main window title containing
                    // "Parnian". If one is found, the dialogue is parented to that window;
                    // otherwise no parent is set.
                    var process = System.Diagnostics.Process.GetProcesses()
                        .FirstOrDefault(i => i.MainWindowTitle != null && i.MainWindowTitle.Contains("Parnian"));

                    if(process!=null)
                        f.ParentWindow = new ParnianOfficeUtility.WindowWrapper(process.MainWindowHandle);
                    
                    // Cancel is always requested, but the handler returns true only if the saga
                    // was not running at that moment. For example, cancelling mid-run returns
                    // false.
                    f.OnCancel = () =>
                    {
                        var b = !x.IsRunning;
                        x.Cancel();
                        return b;
                    };
                };
                
            });
        }

        public void Handle(IMessageContext<NotificationWindowClickedEvent> context)
        {
            var msg = context.GetMessage();
        }

        /// <summary>
        /// Returns the helper's font action built with a null argument.
        /// </summary>
        public ISagaAction GetInstallFontsSaga()
        {
            var saga = new SagaAction();
            var helper = new OfficeInstallationHelper();
            return helper.GetInstallFontsSaga(null);
        }

        /// <summary>
        /// Hands back the shared module singleton.
        /// </summary>
        public IParnianModuleEx GetOfficeModule()
           => ParnianModule.Instance;

        /// <summary>
        /// Resolves the startup helper afresh through the context and asks it for the current
        /// startup state.
        /// </summary>
        public bool IsParnianOnStartup()
            => GetContext().StartUpHelper.IsParnianOnStartup();
    }
}
