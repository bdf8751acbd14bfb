/*
 * Builds saga steps for the Office install: add-in registration for each installed Office
 * application, fonts from embedded resources, the Windows service, the native library, the library
 * and Office modules, licence checks, and health checks. The constructor resolves the context and
 * helpers into fields once. Each builder then either fills a caller-supplied SagaAction or creates
 * a new one, and sets its Action delegate or adds child steps through AddAction. The delegates run
 * later, when the saga engine passes them a context with an operation. Most of them turn a
 * helper's bool into ExecutedSuccessfuly or ExecutedUnsuccessfuly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Misc;
using DRANOZA.Alvirex.Modules;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Office.Helpers;
using DRANOZA;
using ILogger = DRANOZA.ILogger;

namespace DRANOZA.Alvirex.Office
{
    //
    // Summary:
    //     Installation helper for the Office module.
    class OfficeInstallationHelper : IContextService<IParnianOfficeContext>, ISagaHealthFactory
    {
        /// <summary>
        /// Set to a new OfficeHelper in _Init. It registers add-ins and lists the installed Office
        /// applications used by the health and add-in sagas.
        /// </summary>
        private IOfficeHelper officeHelper;
        /// <summary>
        /// Bound to the assembly that declares this class, so GetInstallFontsSaga only sees fonts
        /// embedded in that assembly.
        /// </summary>
        private IResourceHelper resourceHelper;
        private IFontHelper fontHelper;
        /// <summary>
        /// Office context resolved in _Init. Most builders resolve services and resource strings
        /// through it.
        /// </summary>
        private IParnianOfficeContext _context;
        /// <summary>
        /// Resolved from _context in _Init. ConfigureWindowsModuleSaga and GetOfficeModuleSaga use
        /// it to enable or disable the library module.
        /// </summary>
        private IParnianContextApplication _AlvirexModuleApplication = null;
        /// <summary>
        /// Constructor
        /// </summary>
        public OfficeInstallationHelper()
        {
            // Every field is assigned here, before any saga builder can run. _Init is public and
            // only reassigns, so calling it again swaps in freshly resolved helpers.
            this._Init();
        }

        /// <summary>
        /// Method is called from constructor
        /// </summary>
        public void _Init()
        {
            officeHelper = new OfficeHelper();
            // The context must be resolved first because each of the following lines reads from
            // it.
            _context = GNLibInstance<GNLib20, IGNLibInstance>.Context.GetContext<IParnianOfficeContext>();
            _AlvirexModuleApplication = _context.Resolve<IParnianContextApplication>();
            // GetType().Assembly is the assembly holding this class, so the resource helper only
            // sees resources embedded there.
            this.resourceHelper = this._context.GetContext<ILib20Context>().Utils.GetResourceHelper(this.GetType().Assembly);
            fontHelper = this._context.Utils.GetFontHelper();
        }

        /// <summary>
        /// The logger is declared before Instance. C# runs static field initializers in textual
        /// order, so log is already set when Instance's constructor runs.
        /// </summary>
        public static ILogger log = GNExtensions.GetLogger(typeof(OfficeInstallationHelper));

        /// <summary>
        /// Created during type initialization. An exception thrown by _Init here surfaces as a
        /// TypeInitializationException the first time the class is used.
        /// </summary>
        public static OfficeInstallationHelper Instance = new OfficeInstallationHelper();

        void officeSaga(SagaExecutionContext ctx)
        {

        }

        #region Office Applications

        /// <summary>
        /// Registers the add-in for an Office application.
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        public ISagaAction GetOfficeApplicationSaga(OfficeApplicationNames applicationName, SagaAction saga = null)
        {
            // Caption resources are looked up through the library's context lookup for this
            // instance, not through _context.Resources.
            var res = GN_Library_Net20.GetContext<IParnianOfficeContext>(this).Resources;

            // As in the other builders, a supplied saga is reused and its properties overwritten;
            // passing null yields a fresh SagaAction.
            var result = saga ?? new SagaAction();
            result.DisplayName = res.GetSagaCaptionForOfficeApplication(applicationName);
            // applicationName is captured by the closure, so the registration target is fixed when
            // the saga is built.
            result.Action = (x) =>
            {
                // Starts as success, so Reverse and IsValid report success without doing anything.
                SagaStatus quit = SagaStatus.ExecutedSuccessfuly;

                switch (x.Operation)
                {
                    case SagaOperations.Reverse:
                        break;
                    case SagaOperations.IsValid:
                        break;
                    // Execute and every unlisted operation register the add-in. The status stays
                    // success unless the call throws, in which case the exception leaves the
                    // action.
                    case SagaOperations.Execute:
                    default:
                        this.officeHelper.RegisterParnianAddin(applicationName, false);
                        break;
                }
                return quit;
            };
            return result;
        }
        #endregion Office Applications

        #region Fonts
        /// <summary>
        /// 
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        ISagaAction GetInstallFontSaga(IResourceManager resource, SagaAction saga)
        {
            var result = saga ?? new SagaAction();
            // For example, a resource named arial.ttf is shown as "Font: arial.ttf".
            result.DisplayName = string.Format("Font: {0}", resource.FileName);
            result.Action = (x) =>
            {
                // Starts as Faulted. Reverse and IsValid break without changing it, so those
                // operations report Faulted.
                SagaStatus quit = SagaStatus.Faulted;

                switch (x.Operation)
                {
                    case SagaOperations.Reverse:
                        break;
                    case SagaOperations.IsValid:
                        break;
                    default:
                        try
                        {
                            // Random.Next(1000, 9999) gives 1000 to 9998, so a run might use a
                            // folder such as Temp\4821. A folder left by an earlier run with the
                            // same number is reused.
                            var dir = Path.Combine(Path.GetTempPath(), new Random().Next(1000, 9999).ToString());
                            if (!Directory.Exists(dir))
                                Directory.CreateDirectory(dir);

                            string file = Path.Combine(dir, resource.FileName);

                            // Writes the resource to disk under its own file name, so the font
                            // helper can install it from a real file path.
                            resource.SaveAs(file, true);
                            // AddFont's bool decides between success and unsuccessful. Any
                            // exception, whether from the directory, the save or the font helper,
                            // is caught below and turned into Faulted.
                            quit = fontHelper.AddFont(file) ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is logged, and the action returns
                            // normally.
                            log.ErrorFormat("An error occured whle trying to insall this font. Error:{0}", ex.Message);
                            quit = SagaStatus.Faulted;
                        }
                        break;
                }
                return quit;
            };
            return result;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        public ISagaAction GetInstallFontsSaga(SagaAction saga = null)
        {
            var result = saga ?? new SagaAction();
            // The extension is compared to "ttf" ignoring case but without a dot, so "TTF" matches
            // and ".ttf" does not. RelativePath must be non-null and contain "assets" in any case,
            // so "Fonts.Assets" passes while a null path is skipped.
            List<IResourceManager> col = resourceHelper.GetManifests().Where(x => string.Compare(x.FileExtension, "ttf", true) == 0 && x.RelativePath != null && x.RelativePath.ToLowerInvariant().Contains("assets")).ToList();
            foreach (var item in col)
            {
                // One child step per matching font. The callback hands the child to
                // GetInstallFontSaga to configure, so an empty list gives a saga with no children.
                result.AddAction((x) =>
                {
                    GetInstallFontSaga(item, x);

                });
            }
            return result;
        }

        #endregion Fonts

        #region Service

        /// <summary>
        /// Windows Service Saga
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        public ISagaAction ConfigureWindowsServiceInstallationSaga(SagaAction saga = null)
        {
            // The install call goes through the global module context's application services, not
            // through _context.
            IParnianContextApplication app = GlobalContextNet20.Current.GetContext<IParnianModuleContext>().ApplicationServices;
            // Resolved once at build time and used by the Reverse branch; the Execute branch
            // resolves its own copy.
            IParnianInstallationServices alvirexInstallationService = this._context.Resolve<IParnianInstallationServices>();

            var result = saga ?? new SagaAction();
            result.Name = this._context.Resources.WINDOWS_SERVICE_SAGA_NAME;
            result.DisplayName = this._context.Resources.WINDOWS_SERVICE_SAGA_DISPLAY_NAME;
            result.Description = this._context.Resources.WINDOWS_SERVICE_SAGA_DESCRIPTION;
            result.Action = (ctx) =>
            {
                // Stays Undifined for any operation other than Execute or Reverse, such as IsValid
                // when no configuration object is supplied.
                SagaStatus result1 = SagaStatus.Undifined;

                // The as-cast yields null for any other object type. In that case the saga's own
                // operation is used unchanged.
                var options = ctx.ContextObject as ParnianGeneralConfiguration;
                var operation = ctx.Operation;

                //If a general configuration is supplied, the operation follows its
                //ParnianGeneralConfiguration.WindowsService setting.
                if (options != null)
                {
                    operation = options.WindowsService ? SagaOperations.Execute : SagaOperations.Reverse;
                }
                switch (operation)
                {
                    case SagaOperations.Execute:
                        var installService = this._context.Resolve<IParnianInstallationServices>();
                        // Any installed service is uninstalled before InstallAndStart, so the new
                        // service points at the Alvirex32.exe next to this assembly.
                        if (installService.IsWindowsServiceInstalled())
                        {
                            // The uninstall result is ignored; only the install call below decides
                            // the status.
                            installService.InstallWindowsService(x => x.Action = InstallationServiceOptions.Actions.Uninstall);
                        }

                        // The status comes from InstallParnianService's bool. The options callback
                        // sets the executable path and the InstallAndStart action.
                        result1 = app.InstallParnianService(_opt =>
                        {
                            // Alvirex32.exe is expected in the same folder as the assembly that
                            // holds this class.
                            var location = Path.GetDirectoryName(this.GetType().Assembly.Location);
                            _opt.AlvirexServiceFileName = Path.Combine(location, "Alvirex32.exe");
                            _opt.Action = InstallationServiceOptions.Actions.InstallAndStart;
                        }) ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        break;
                    // Reverse uninstalls the service, and its bool decides the status.
                    case SagaOperations.Reverse: result1 = alvirexInstallationService.InstallWindowsService(cfg =>
                    {
                        cfg.Action = InstallationServiceOptions.Actions.Uninstall;
                    }) ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly; break;
                    default: { break; }

                }
                return result1;
            };

            return result;
        }

        #endregion Service

        #region Office

        /// <summary>
        /// 
        /// </summary>
        /// <param name="app"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        SagaStatus RunOfficeApplicationHealth(IOfficeApplicationHelper app, SagaExecutionContext context)
        {
            SagaStatus res = SagaStatus.Undifined;

            try
            {
                var result = app.CheckHealth();

                // A status is only graded when the check ran to completion; otherwise the result
                // is unsuccessful.
                if (result.RanToCompletion == true)
                {
                    switch (result.Status)
                    {
                        case HealthStatus.Ok:
                            res = SagaStatus.ExecutedSuccessfuly;
                            break;
                        case HealthStatus.Corrupt:
                            res = SagaStatus.Faulted;
                            break;
                        default:
                            res = SagaStatus.ExecutedUnsuccessfuly;
                            break;
                    }
                }
                else
                {
                    res = SagaStatus.ExecutedUnsuccessfuly;
                }

            }
            catch (Exception)
            {
                res = SagaStatus.ExecutedUnsuccessfuly;
                // Rethrows the original exception, so the saga engine sees the failure instead of
                // a status.
                throw;
            }

            // The application helper is disposed once its check has returned a status.
            app.Dispose();
            return res;
        }

        /// <summary>
        /// Runs health Check.
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        private SagaAction ConfigureOfficeHealthSaga(SagaAction saga)
        {
            var result = saga ?? new SagaAction();
            // The list of installed applications is taken when the saga is configured, not when it
            // runs.
            var all = officeHelper.GetAllInstalled().ToList();

            foreach (var app in all)
            {
                result.AddAction(x =>
                {
                    // Each child's Action captures its own app from the loop and runs the health
                    // check only when the engine executes that child.
                    x.Action = ctx => this.RunOfficeApplicationHealth(app, ctx);
                });
                app.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Configures Native Library
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        public SagaAction ConfigureNativeLibrarySaga(SagaAction saga)
        {
            var result = saga ?? new SagaAction();
            result.DisplayName = "Native Library Registeration";
            result.Description = "Registers 'Native Library' Components.";
            // The native services object is captured by the action below.
            var service = this._context.GetParnianContext().NativeServices;
            // The expected folder is the one holding the assembly that defines the native services
            // type.
            string path = Path.GetDirectoryName(service.GetType().Assembly.Location);
            result.Action = ctx =>
            {
                SagaStatus res = SagaStatus.Undifined;
                // The operation is taken from result.GetOperation(ctx).
                switch (result.GetOperation(ctx))
                {
                    //Register
                    case SagaOperations.Execute:
                        // The last argument points initialization at the expected folder. The
                        // remaining arguments, including the cast log level, are passed as they
                        // stand.
                        service.Initialize(true, true, (NativeLogLevel)(-1), false, path);
                        
                        // The comparison ignores case, so "C:\App" matches "c:\app", but "C:\App\"
                        // does not match because of the trailing separator.
                        bool expected = string.Compare(service.GetNativeLibraryLoadedDirectory(), path, true) == 0;

                        res = expected ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;

                        if (expected == true)
                        {
                            log.InfoFormat("'Alvirex Native Library' Successfully Registered. Location: '{0}', Version: '{1}'", service.GetNativeLibraryLoadedDirectory(), service.GetVersion());
                        }
                        else
                        {
                            log.ErrorFormat("Failed to Register 'Alvirex Native Library' in the desired location: '{0}'. Currently it is loaded from: '{1}'", path, service.GetNativeLibraryLoadedDirectory());
                        }
                        break;
                    //Unregister
                    case SagaOperations.Reverse:
                        // Reverse unregisters and always reports success, whatever the library's
                        // state afterwards.
                        service.UnregisterNativeLibrary();
                        res = SagaStatus.ExecutedSuccessfuly;
                        break;
                    
                    default:
                        // Other operations, such as IsValid, only check where the library is
                        // loaded from and do not initialize it.
                        var th = string.Compare(service.GetNativeLibraryLoadedDirectory(), path, true) == 0;
                        res = SagaStatus.ExecutedSuccessfuly;
                        res = th ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        break;
                }
                return res;
            };

            return result;
        }

        /// <summary>
        /// Enables or disables the Windows module.
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        public SagaAction ConfigureWindowsModuleSaga(SagaAction saga)
        {
            // The parameter is reassigned before the lambda is created, so the closure's saga is
            // the instance that is returned.
            saga = saga ?? new SagaAction();
            saga.DisplayName = ContextResources<ParnianOfficeResources, IParnianOfficeContext>.Instance.SAGA_ENABLE_WINDOWS_MODULE;
            saga.Action = (ctx) =>
            {
                // IsValid breaks without assigning, so it reports Faulted.
                SagaStatus res = SagaStatus.Faulted;
                switch (ctx.GetOperation(saga))
                {
                    case SagaOperations.Reverse:
                        res = this._AlvirexModuleApplication.DisableLibraryModule() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        break;
                    case SagaOperations.IsValid: break;
                    default:
                        // Execute and every unlisted operation enable the library module, and the
                        // returned bool decides the status.
                        res = this._AlvirexModuleApplication.EnableLibraryModule() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        break;

                }
                return res;
            };
            return saga;
        }

        /// <summary>
        /// Always builds a new saga and takes no caller-supplied one.
        /// </summary>
        public SagaAction GetOfficeModuleSaga()
        {
            var saga = new SagaAction();
            saga.DisplayName = "Office Module";
            saga.Action = (ctx) =>
            {
                SagaStatus res = SagaStatus.Faulted;
                switch (ctx.GetOperation(saga))
                {
                    case SagaOperations.Reverse:
                        res = this._AlvirexModuleApplication.DisableLibraryModule() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        break;
                    case SagaOperations.IsValid: break;
                    default:
                        // AlvirexModule.Instance is enabled before the library module. The Reverse
                        // branch disables only the library module.
                        var module = ParnianModule.Instance;
                        module.Enable();
                        // The status reflects only EnableLibraryModule. The module.Enable call
                        // above does not affect it.
                        res = this._AlvirexModuleApplication.EnableLibraryModule() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        break;

                }
                return res;
            };

            return saga;
        }

        /// <summary>
        /// Configures Windows Service when users request uses network dongle.
        /// </summary>
        /// <param name="saga"></param>
        /// <returns></returns>
        public SagaAction ConfigureWindowsServiceApplySettingsSaga(SagaAction saga)
        {
            saga = saga ?? new SagaAction();
            // Resolved when the saga is built and shared by every run of the action.
            IParnianInstallationServices alvirexInstallationService = this._context.Resolve<IParnianInstallationServices>();
            saga.Name = this._context.Resources.WINDOWS_SERVICE_SAGA_NAME;
            saga.DisplayName = this._context.Resources.WINDOWS_SERVICE_SAGA_DISPLAY_NAME;
            saga.Description = this._context.Resources.WINDOWS_SERVICE_SAGA_DESCRIPTION;
            saga.Action = (ctx) =>
            {
                // This value is always replaced by one of the branches below.
                SagaStatus result = SagaStatus.ExecutedSuccessfuly;

                // ctx.ContextObject must be a ParnianGeneralConfiguration. Unlike
                // ConfigureWindowsServiceInstallationSaga, this action has no fallback to
                // ctx.Operation.
                var options = ctx.ContextObject as ParnianGeneralConfiguration;

                // One call handles both directions: InstallAndStart when WindowsService is true,
                // otherwise StopAndUnstall. Its return value is not used; success is judged by the
                // running state afterwards.
                alvirexInstallationService.InstallWindowsService(x =>
                 {
                     var location = Path.GetDirectoryName(this.GetType().Assembly.Location);
                     x.AlvirexServiceFileName = Path.Combine(location, "Alvirex32.exe");
                     x.Action = options.WindowsService ? InstallationServiceOptions.Actions.InstallAndStart : InstallationServiceOptions.Actions.StopAndUnstall;
                 });

                // Running and wanted gives success; running but not wanted gives unsuccessful;
                // stopped and not wanted gives success; stopped but wanted gives unsuccessful.
                if (alvirexInstallationService.IsWindowsServiceRunning())
                {
                    result = options.WindowsService ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                }
                else
                {
                    result = options.WindowsService == false ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                }
                return result;
            };

            return saga;
        }


        /// <summary>
        /// Builds the saga that applies the general settings.
        /// </summary>
        /// <param name="configure"></param>
        /// <returns></returns>
        public SagaAction GetApplyWindowsSettingsSaga(Action<ParnianGeneralConfiguration> configure)
        {
            var _res = this._context.Resources;


            var result = new SagaAction();

            result.Name = _res.APPLY_GENERAL_SETTINGS_SAGA_NAME;
            result.DisplayName = _res.APPLY_GENERAL_SETTINGS_SAGA_DISPLAY_NAME;
            result.Description = _res.APPLY_GENERAL_SETTINGS_SAGA_DESCRIPTION;
            // configure changes this object before the children are added. The module child below
            // reads it again each time it runs.
            var options = SimpleConfiguration<ParnianGeneralConfiguration>.Current;

            if (configure != null)
                configure(options);

            // This child reads its settings from ctx.ContextObject at run time, not from the
            // options object here.
            result.AddAction(x =>
            {
                ConfigureWindowsServiceApplySettingsSaga(x);
            });
            result.AddAction(x =>
            {
                x.Name = "WINDOWSMODULE";
                x.DisplayName = this._context.Resources.SAGA_WINDOWS_PERSIAN_DATE;
                x.Action = (ctx) =>
                {
                    // Undifined is returned when an exception is caught below.
                    SagaStatus res = SagaStatus.Undifined;
                    var app = this._context.GetParnianContext().ApplicationServices;
                    var module = this._context.GetParnianContext().LibraryModule;

                    try
                    {

                        // WindowsPersianDate decides between enabling and disabling. The outcome
                        // is read back from module.IsActive after ReadStatus, not from the enable
                        // or disable call.
                        if (options.WindowsPersianDate)
                        {
                            log.DebugFormat($"Trying to Enable Windows Module.");
                            app.EnableLibraryModule();
                            // ReadStatus is called before IsActive is read, the same order
                            // IsWindowsPersianDateEnabled uses.
                            module.ReadStatus();

                            res = module.IsActive ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;

                            if (res == SagaStatus.ExecutedSuccessfuly)
                            {
                                log.InfoFormat("Windows Moudle Successfully Enabled, Status: Active: '{0}', Valid: '{1}', Enabled: '{2}'. TargetInclude: '{3}', Exclude: '{4}'",
                                     module.IsActive, module.IsValid, module.IsEnabled, app.GetTargetIncludeList(), app.GetTargetExcludeList());
                            }
                            else
                            {
                                log.WarnFormat("Failed to Activate Windows Module, Status: Active: '{0}', Valid: '{1}', Enabled: '{2}'. TargetInclude: '{3}', Exclude: '{4}'",
                                    module.IsActive, module.IsValid, module.IsEnabled, app.GetTargetIncludeList(), app.GetTargetExcludeList());
                            }
                        }
                        else
                        {
                            log.DebugFormat($"Trying to Disable Windows Module.");
                            app.DisableLibraryModule();
                            module.ReadStatus();
                            // For the disable path, an inactive module counts as success.
                            res = module.IsActive == false ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;

                            if (res == SagaStatus.ExecutedSuccessfuly)
                            {
                                log.InfoFormat("Windows Moudle Successfully Deactivated, Status: Active: '{0}', Valid: '{1}', Enabled: '{2}'. TargetInclude: '{3}', Exclude: '{4}'",
                                    module.IsActive, module.IsValid, module.IsEnabled, app.GetTargetIncludeList(), app.GetTargetExcludeList());
                            }
                            else
                            {
                                log.WarnFormat("Failed to Deactivate Windows Module, Status: Active: '{0}', Valid: '{1}', Enabled: '{2}'. TargetInclude: '{3}', Exclude: '{4}'",
                                    module.IsActive, module.IsValid, module.IsEnabled, app.GetTargetIncludeList(), app.GetTargetExcludeList());
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Only the message is logged, and the step returns Undifined instead of
                        // throwing.
                        log.ErrorFormat("An error occured while trying to configure Windows Module. Error :'{0}'", exception.Message);
                    }
                    return res;
                };

            });
            // The start-up step receives the inverse of options.StartUp. The value is fixed now,
            // at build time, unlike the module step, which reads options when it runs.
            result.AddAction(this._context.StartUpHelper.GetSagaAction(!options.StartUp));
            return result;
        }

        /// <summary>
        /// If WindowsService is Running
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsServiceRunning()
        {
            return this._context.Resolve<IParnianInstallationServices>().IsWindowsServiceRunning();
        }

        /// <summary>
        /// Determines if the sysetm is supporting Windows/Persian date;
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsPersianDateEnabled()
        {
            bool result = false;
            var module = this._context.GetParnianContext().LibraryModule;
            // ReadStatus is called first, and the result reports IsActive, not IsEnabled or
            // IsValid.
            module.ReadStatus();
            result = module.IsActive;

            return result;
        }

        /// <summary>
        /// Health entry point: one child configured by ConfigureOfficeHealthSaga, which adds one
        /// step per Office application installed at that moment.
        /// </summary>
        ISagaAction ISagaHealthFactory.Create()
        {
            var result = new SagaAction();
            result.AddAction(x =>
            {
                ConfigureOfficeHealthSaga(x);
            });
            return result;
        }
        #endregion Office

        public SagaAction ConfigureOfficeApplicationSaga(SagaAction saga, IOfficeApplicationHelper app)
        {
            var _app = app;
            var res = this._context.Resources;
            var result = saga ?? new SagaAction();
            // No separator is added, so an application named Excel gives
            // "OFFICE_ADDIN_INSTALLExcel".
            result.Name = "OFFICE_ADDIN_INSTALL" + _app.Name;
            result.DisplayName = res.GetSagaCaptionForOfficeApplication(_app.Name);
            // Set to this literal text, not looked up from the resources.
            result.Description = "OFFICE_APPL_SAGADESCRIPTION";
            result.Action = ctx =>
            {
                var selfAction = result;
                SagaStatus res1 = SagaStatus.Undifined;
                ctx.GetOperation(selfAction);

                // Execute enables the add-in and Reverse disables it. Any other unlisted operation
                // leaves the status Undifined.
                switch (selfAction.GetOperation(ctx))
                {
                    case SagaOperations.Execute:
                        {
                            res1 = _app.EnableAddin() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        }
                        break;
                    case SagaOperations.Reverse:
                        {
                            res1 = _app.DisableAddin() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                        }
                        break;
                    case SagaOperations.IsValid:
                        {
                            // IsValid checks for the state the saga aims at. In ReverseMode an
                            // enabled add-in gives unsuccessful; otherwise an enabled add-in gives
                            // success.
                            res1 = selfAction.ReverseMode ? (_app.IsAddinEnabled() ? SagaStatus.ExecutedUnsuccessfuly : SagaStatus.ExecutedSuccessfuly) :
                             _app.IsAddinEnabled() ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                            break;
                        }
                }
                // The application helper is disposed at the end of each run of the action.
                _app.Dispose();
                return res1;
            };

            return result;
        }


        public SagaAction ConfigureAddinRegisetrationSaga(SagaAction saga)
        {
            var result = saga ?? new SagaAction();
            var res = ContextResources<ParnianOfficeResources, IParnianOfficeContext>.Instance;

            var utils = this._context.Utils;
            result.Name = "ALVIREX_ADDIN_REGISTERATION";
            result.DisplayName = res.SAGA_PARNIAN_ADDIN_REGISTERATION_DISPLAYNAME;
            result.Description = res.SAGA_PARNIAN_ADDIN_REGISTERATION_DESCRIPTION;
            result.Action = ctx =>
            {
                var selfAction = result;
                SagaStatus res1 = SagaStatus.Undifined;

                switch (selfAction.GetOperation(ctx))
                {
                    case SagaOperations.Execute:
                        {
                            // Registers the add-in, then asks whether it is registered; that
                            // check, not the register call, decides the status.
                            utils.RegisterParnianCommAddin(false);
                            res1 = utils.IsParnianComAddinRegistered(false) ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                            var myModules = System.Diagnostics.Process.GetCurrentProcess().Modules; 

                            break;
                        }
                    case SagaOperations.Reverse:
                        {
                            // Unregisters the add-in, then counts the step as successful only if
                            // the registration check now returns false.
                            utils.UnRegisterParnianCommAddin(false);
                            res1 = utils.IsParnianComAddinRegistered(false) == false ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                            break;
                        }
                    default:
                        {
                            // Every other operation only checks registration and changes nothing.
                            res1 = utils.IsParnianComAddinRegistered(false) ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
                            break;
                        }
                }

                return res1;
            };

            return result;
        }

        public SagaAction ConfigureOfficeSagaAction(SagaAction saga, Action<ParnianOfficeInstallationConfig> confiure)
        {
            var result = saga ?? new SagaAction();

            var config = SimpleConfiguration<ParnianOfficeInstallationConfig>.Current;
            var res = ContextResources<ParnianOfficeResources, IParnianOfficeContext>.Instance;
            var utils = this._context.Utils;
            // configure runs against the current configuration before any child step is added.
            if (confiure != null) confiure(config);

            // The registration step is added first, so it comes before the per-application steps
            // in the order of the AddAction calls.
            result.AddAction(x =>
            {
                this.ConfigureAddinRegisetrationSaga(x);
            });
            // Installed applications are enumerated while the saga is being built.
            var apps = this.officeHelper.GetAllInstalled();
            foreach (var item in apps)
            {
                var _item = item;

                bool convert = config.GetSelectedOfficeApplications().Where(x => x.Name == _item.Name).FirstOrDefault() != null;
                // Name and DisplayName get the same values on each pass. If no application is
                // installed, they keep whatever the supplied saga already had.
                result.Name = "OFFICE";
                result.DisplayName = ContextResources<ParnianOfficeResources, IParnianOfficeContext>.Instance.SAGA_OFFICE;
                // Each installed application gets its own child step, configured by
                // ConfigureOfficeApplicationSaga with that application's helper.
                result.AddAction(x =>
                {
                    this.ConfigureOfficeApplicationSaga(x, _item);
                });
            }
            return result;
        }

        public SagaAction ConfigureDongleSaga(SagaAction saga, string moduleName, bool network, string ip)
        {
            var result = saga ?? new SagaAction();
            var service = this._context.GetParnianContext().NativeServices;
            var res = this._context.Resources;

            // moduleName fills the {0} placeholder in the display and description resource
            // strings.
            result.DisplayName = string.Format(res.SAGA_CHECK_LICENSE_FOR_MODULE_DISPLAYNAME, moduleName);
            result.Description = string.Format(res.SAGA_CHECK_LICENSE_FOR_MODULE_DESCRIPTION, moduleName);
            result.Action = ctx =>
            {

                // The callback's bool is what Invoke returns here, and it decides the status
                // below.
                var valid = service.Invoke(_service =>
                {
                    //Check for standalone license 
                    return _service.CheckLicense(moduleName, AlvirexRuntimeConstants.pk_key, traireLicense: false, localLicense: !network, networkLicense: network, networkIp: ip, checkWindowsService: true);
                });

                if (valid)
                {
                    log.InfoFormat("Dongle Successfully Verified. Module: '{0}', IsNetwork: '{1}', IP: '{2}'", moduleName, network, ip);
                }
                else
                {
                    log.WarnFormat("Dongle Verification Failed. Module: '{0}', IsNetwork: '{1}', IP: '{2}'", moduleName, network, ip);
                }
                // There is no separate Faulted outcome; a failed check gives unsuccessful and is
                // also logged as a warning above.
                return valid ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
            };

            return result;
        }
    }

}
