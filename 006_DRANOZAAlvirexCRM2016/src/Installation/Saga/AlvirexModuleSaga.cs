/*
 * Three installation sagas set up Persian date support on a CRM server. The first installs the
 * assembly that matches the CRM version into the GAC and enables the Alvirex module. The second
 * provisions the Persian language in an organization, and the third installs SQL CLR components on
 * a SQL Server instance. Each derives from InstallationSagaBase and does its work in OnCommit;
 * where OnVerify is overridden, it reports through HealthCheckContext. Progress and final messages
 * go back through the InstallationOptions passed in, via RaiseProgress and its Dialogue. After a
 * failed provisioning, the language task asks the module saga whether the module is active, both
 * locally and in a live w3wp process.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Asynch;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Modules;
using System.Reflection;
using System.Data;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    /// <summary>
    /// Commit installs the assembly that matches the CRM server version into the GAC and then
    /// enables the Alvirex module. Verify passes only when the module reports itself active.
    /// </summary>
    class AlvirexModuleSaga : InstallationSagaBase, IAlvirexModuleSaga
    {
        ICrmModuleUtils _CrmModuleUtils;
        /// <summary>
        /// Process monitor taken from the installation context; GetW3PProcessInfo scans its process
        /// list.
        /// </summary>
        IAlvirexProcessMonitor monitor;
        INativeLibraryService nativeLibrary;
        /// <summary>
        /// Cached worker process. It stays null until a live w3wp process is found, so later calls
        /// keep rescanning until one appears.
        /// </summary>
        IAlvirexProcess W3PProcess;
        /// <summary>
        /// Resolves the utilities and the process monitor at once, so the saga can be used without
        /// a separate Initialize call.
        /// </summary>
        public AlvirexModuleSaga(IInstallationContext context) : base(context)
        {
            Initialize();
        }

        /// <summary>
        /// Re-reads the shared CrmModuleContext utilities and the monitor, and returns this so
        /// calls can be chained.
        /// </summary>
        public IAlvirexModuleSaga Initialize()
        {
            _CrmModuleUtils = CrmModuleContext.Instance.Utils;

            monitor = InstallationContext.GetService<IAlvirexProcessMonitor>();
            return this;
        }

        /// <summary>
        /// One logger shared by every instance of this saga.
        /// </summary>
        static protected  ILogger log =  typeof(AlvirexModuleSaga).GetLogger();
        /// <summary>
        /// Runs two steps, the GAC install and the module enable, and returns true only when both
        /// succeed. The enable step is still attempted after a failed GAC install. Any exception
        /// outside the inner enable block is logged and leaves result false. The closing dialogue
        /// message is set on every path.
        /// </summary>
        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            var methodName = "Enable Alvirex Module";
            bool result = false;
            try
            {
                // Falls back to the module from the application services and stores it back in
                // options, so later steps and OnVerify see the same module.
                options.Module = options.Module ?? context.ApplicationServices.AlvirexModule;

                log.Informantion(methodName, "Installing common assemblies in Global Assembly Cache.");

                var serverVersion = this._CrmModuleUtils.GetInstalledCrmServerVersion();
                // A major version of 9 selects the CRM2019 assembly; any other major version, or a
                // null version, selects the CRM2016 one. Example: 9.1 gives CRM2019, 8.2 gives
                // CRM2016.
                var is2019 = serverVersion != null && serverVersion.Major == 9;
                var assembly = is2019 ? typeof(DRANOZA.Alvirex.BeldeTo.CRM2019.CrmBeldeTo).Assembly : typeof(DRANOZA.Alvirex.BeldeTo.CRM2016.BeldeTo).Assembly;

                // The callback's first argument feeds both the dialogue's secondary progress bar
                // and the progress event. The trailing arguments go to CRMUtility.Run as given.
                result = CRMUtility.Instance.Run(()=> _CrmModuleUtils.InstallAssemblyInGac(assembly), (x,y)=> {
                    options.Dialogue.SecondaryProgress = x;
                    options.RaiseProgress($"Install Alvirex Module (In GAC) :{assembly.FullName}", x);
                }, null, false, 240, 5);

                if (result)
                    log.Informantion(methodName, "Common assemblies successfully installed in Global Assembly Cache.");
                else
                    log.Error(methodName, "Failed to install common assembies in 'Global Assembly Cache'.");

                var enableModuleResult = false;
                try
                {
                    log.Informantion(methodName, "Trying to enable Alvirex Module.");

                   // Inside the delegate, the module is enabled and its status flags are logged at
                   // debug level. The DoEnable result that counts is the one from the direct call
                   // after it, which overwrites the value set here.
                   SyncInvoke.Invoke(() =>
                    {
                        enableModuleResult = options.Module.DoEnable();
                        log.DebugFormat("AlvirexModule Status: Name: '{0}', IsValid: '{1}', IsLicensed: '{2}', IsActive: '{3}' ",
                          options.Module.Name,  options.Module.IsValid, options.Module.Islicensed, options.Module.IsActive);
                        return enableModuleResult;
                    });
                    enableModuleResult = options.Module.DoEnable();
                }
                catch (Exception e)
                { 
                    // A throw from either enable call is contained here, so a failed enable is
                    // reported as a warning and a failed step rather than ending the commit.
                    enableModuleResult = false;
                    log.Error(methodName, "An error occured while trying to enable Alvirex Module. Err: {0}", e.GetBaseException().Message);
                }

                if (enableModuleResult)
                    log.Informantion(methodName, "Alvirex Module successfully Enabled. Name: '{0}', IsValid: '{1}', IsLicensed: '{2}', IsActive: '{3}' ",
                        options.Module.Name,  options.Module.IsValid, options.Module.Islicensed, options.Module.IsActive);
                else
                    log.Warning(methodName, "Failed to enable Alvirex Module. Name: '{0}', IsValid: '{1}', IsLicensed: '{2}', IsActive: '{3}' ",
                        options.Module.Name, options.Module.IsValid, options.Module.Islicensed, options.Module.IsActive);

                 // Records the enable outcome as its own dialogue step, separate from the GAC
                 // result.
                 options.Dialogue.AddStepResult(enableModuleResult, 
                ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_SUCCESS.fmt(1, 2, 3),
                ResourceStrings.STEP_PERSIAN_DATE_ENABLE_MODULE_FAILED.fmt(1, 2, 3));

                // Both steps must succeed. Example: GAC install true and enable false gives false.
                result = result && enableModuleResult;
            }
            catch (Exception e)
            {
                log.Error(methodName, "An error occured while trying to 'Enable Alvirex Module'. Err:{0}", e.Message);
            }
            if (result)
                log.Informantion(methodName, "Alvirex Module Successfully Enabled.");
            // The final dialogue message reflects the combined result, so a GAC failure alone also
            // shows the failure message.
            options.Dialogue.SetMessage(result ? ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS.fmt(1,2,3) : ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED.fmt(1, 2, 3) );
            return result;
        }
        /// <summary>
        /// Falls back to the context's module when options carries none, refreshes its status, and
        /// passes only when IsActive is true. On failure, only the first failing check is logged,
        /// in the order licensed, enabled, valid. The health memo carries all three flags.
        /// </summary>
        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            var module = (options.Module ?? context.AlvirexModule) as AlvirexModule;
             module.ReadStatus(true);
            var result = module.IsActive;
            if (result)
            {
                HealthCheckContext.SetOk(true).SetMemo($"Alvirex Module is Active.");
            }
            else
            {
                if (!module.Islicensed)
                {
                    log.WarnFormat($"Failed to verify Alvirex license on this machine. Please verify the license is correcty installed.");
                }
                else if (!module.IsEnabled)
                {
                    log.WarnFormat($"Alvirex is not enabled. Please conisder enabling it. ");
                }
                else if (!module.IsValid)
                {
                    log.WarnFormat($"Alvirex Modue is not valid. Please consider reinstalling it.");
                }
                HealthCheckContext.SetOk(false)
                    .SetMemo($"Alvirex Modlue is not Active. Alvirex Module should be active for Persian date to work. Satus Detail: IsEnabled: '{module.IsEnabled}', IsLicensed:'{module.Islicensed}', IsValide:'{module.IsValid}'");
            }
            return result;
        }
        public override KnownOperations Operation { get { return KnownOperations.PersianDateEnableModule; } }

        /// <summary>
        /// A process counts as live only when it is non-null, not exited, and its name starts with
        /// w3wp in any letter case. Example: W3WP matches, w3svc does not.
        /// </summary>
        bool IsLiveW3P(IAlvirexProcess process)
        {
            return process != null && !process.HasExited() && process.GetProcessName() != null && process.GetProcessName().ToLowerInvariant().StartsWith("w3wp");

        }
        /// <summary>
        /// Returns the cached process unless refresh is set or nothing is cached. A rescan takes
        /// the first live process the monitor lists, or null if there is none.
        /// </summary>
        public IAlvirexProcess GetW3PProcessInfo(bool refresh = false)
        {
            if (W3PProcess == null || refresh)
                W3PProcess = monitor.GetProcesses().Where(x => IsLiveW3P(x)).FirstOrDefault();

            return W3PProcess;
        }
     
        /// <summary>
        /// Starts the lookup on a pool thread and checks for a result up to 100 times, sleeping 10
        /// ms between checks and pumping UI events. The caller therefore waits about one second at
        /// most. If the remote info is not ready by then, null is returned while the task keeps
        /// running. The refresh argument is not used; the lookup always rescans.
        /// </summary>
        ParnianProcessRemoteInfo GetW3PRemoteInfo(bool refresh = false)
        {
            ParnianProcessRemoteInfo result = null;
            var t = Task.Run(() =>
            {
                var p = GetW3PProcessInfo(refresh: true);
                if (p != null)
                {
                    result = p.GetRemoteInfo();
                }
            });
            int i = 0; 
            for (; i < 100; i++)
            {
                 SynchContext.DoEvents();
                System.Threading.Thread.Sleep(10);
                if (result != null)
                    break; 
            }
         
            return result;
        }

        public bool IsAlvirexActiveInW3P(bool refersh = false)
        {
            var result = false;
            var info = GetW3PRemoteInfo(refersh);
            // True only when the worker process reports an active module of CRM2019 or CRM2016,
            // compared after trimming and uppercasing. A missing process, a timeout or a null
            // module gives false.
            result = info != null && info.ActiveModule != null && (info.ActiveModule.Trim().ToUpper() == "CRM2019" || info.ActiveModule.Trim().ToUpperInvariant() == "CRM2016");
            return result; 
        }

        /// <summary>
        /// Reads fresh status of the context's module and returns IsActive. Unlike OnVerify, it
        /// ignores any module set on options.
        /// </summary>
        public bool IsActive()
        {
            var module = (this.InstallationContext.AlvirexModule) as AlvirexModule;
            module.ReadStatus(true);
            return module.IsActive;
        }
    }

    /// <summary>
    /// Provisions the Persian language in the current organization and skips the work when it is
    /// already provisioned.
    /// </summary>
    class ProvisionPersianLanguageInstallerTask : InstallationSagaBase, IInstallerSaga,  
        IProvisionPersianLanguageInstallerTask
    {
        ICrmModuleUtils _CrmModuleUtils;
        ICrmModuleContext _CrmModuleContext;
        IOrganizationServiceEx organizationServiceEx;
        IPackageCacheService packageCacheService;
        IAlvirexModuleSaga alvirexModuleSaga;

        public ProvisionPersianLanguageInstallerTask(IInstallationContext context , IOrganizationServiceEx organizationServices) : 
            base(context)
        {
            Initialize(null, organizationServiceEx);
        }

        /// <summary>
        /// Resolves the utilities, the package cache service and the module saga from the shared
        /// CrmModuleContext. A utils argument replaces the default utilities.
        /// </summary>
        public IProvisionPersianLanguageInstallerTask Initialize(
            ICrmModuleUtils utils = null,
            IOrganizationServiceEx organizationServiceEx = null)
        {
            _CrmModuleContext = CrmModuleContext.Instance;
            _CrmModuleUtils = utils = utils ?? _CrmModuleContext.Utils;

            packageCacheService = _CrmModuleContext.GetService<IPackageCacheService>();
            // The module saga is consulted only after a provisioning failure, to add a hint to the
            // log.
            alvirexModuleSaga = _CrmModuleContext.GetService<IAlvirexModuleSaga>();

            DisplayName = CrmModuleResources.SAGA_ProvisonPersianLanguage;
            return this;
        }

        static protected  ILogger log =  typeof(ProvisionPersianLanguageInstallerTask).GetLogger();
        /// <summary>
        /// Returns false without logging when the organization is not valid. An unknown provisioned
        /// state (null) counts as not provisioned, so provisioning runs; a true state returns true
        /// at once. Unlike the other tasks here, an exception is logged and then rethrown to the
        /// caller.
        /// </summary>
        public bool Excute(InstallationOptions context)
        {
            bool result = false;
            try
            {
                if (context.IsOrganizationValid())
                {
                    var isProvisioned = context.IsPersianLanguageProvisioned();
                    if (!isProvisioned.HasValue || !isProvisioned.Value)
                    {
                        var service = context.GetOrganizationServiceHelper();
                        var installedLanguagePacks = service.RetrieveInstalledLanguagePacks();
                        // The warning below treats 1065 as the Persian language pack. A missing
                        // pack only logs a warning, and provisioning is attempted anyway with the
                        // same code.
                        var result2 = installedLanguagePacks.Contains(1065);
                        if (!result2)
                        {
                            log.WarnFormat($"Persian is not installed. Language provisioning probably fails. The 'RetrieveLanguagePacks' return does not incude persian language. It is probable that previous installation tasks has failed.");
                        }

                        // The delegate's return value decides result. The arguments after the
                        // progress callback pass through to Run as given.
                        result = _CrmModuleUtils.Run(() =>
                        {
                            var isOk = false;
                            try
                            {
                                isOk = DRANOZA.Alvirex.CRM2016.GN_Alvirex_Crm2016.ProvisionLanguage(service.TryGetService(), 1065, log);
                            }
                            catch (Exception e)
                            {
                                // After a failed first attempt, the module state is checked only
                                // to log a hint. A retry happens only when the package cache is
                                // valid and its latest serviceability packages are not yet
                                // extracted; otherwise isOk stays false.
                                var packageCacheService = this._CrmModuleContext.GetService<IPackageCacheService>();
                                if (!alvirexModuleSaga.IsActive() || !alvirexModuleSaga.IsAlvirexActiveInW3P())
                                {
                                    ProvisionPersianLanguageInstallerTask.log.WarnFormat($"'Provisioning for Persian language' failed. We detected that Alvirex module is not active. Sometimes this is the cause of this issue. So please activate Alvirex module and retry this operation.");
                                }

                                if (packageCacheService.IsValid() && !packageCacheService.IsSeviceablityLatestExtracted())
                                {
                                    ProvisionPersianLanguageInstallerTask.log.NoticeFormat("'Provisioning for Persian Language' Failed. We detected that some of serviceablity packages are not exracted in the package cache folder. Sometimes this is the cause for language provisioning failures. We will try to extract these packages.");
                                    packageCacheService.TryExtractLatestServiceablityPackages();
                                    // Second and last attempt, made after extraction. An exception
                                    // here is not caught inside this delegate.
                                    isOk = CRM2016.GN_Alvirex_Crm2016.ProvisionLanguage(service.TryGetService(), 1065, log);
                                }
                            }

                            return isOk;
                        }, (x, y) =>
                        {
                            context.RaiseProgress("Provision Persian Language", x);
                        }, null, false, 360, 5);

                        if (result)
                            log.NoticeFormat("Persian Language Successfully Provisioned for Organization: '{0}'", context.OrganizationName);
                        else
                            log.ErrorFormat("Persian Language Provisioning Failed. Provisioning is a long task and sometimes encounters 'TimeOut' errors. Re-Executing this task may help in this case. Organization Name: '{0}'", context.OrganizationName);
                    }
                    else
                    {
                        // An organization already provisioned counts as success, so a rerun of the
                        // task passes.
                        result = true;
                        log.NoticeFormat("Persian Language is already provisioned in this organization. Organization Name: {0}", context.OrganizationName);
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("An error occured while trying to 'Provision Persian Language'. Error: '{0}'", e);
                throw;
            }
            return result;
        }

        public override KnownOperations Operation { get { return KnownOperations.ProvisionPersianLanguage; } }

        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            // Commit delegates straight to Excute with the options.
            return Excute(options);
        }
    }

    /// <summary>
    /// Installs, checks and removes SQL CLR components on a SQL Server instance chosen through the
    /// options, running each database step inside ImpersonatedInvoke.
    /// </summary>
    class SqlClrInstallerTask : InstallationSagaBase,  IInstallerSaga, ISqlComponentHelper
    {
        public SqlClrInstallerTask(IInstallationContext context):base(context)
        {
            DisplayName = CrmModuleResources.SAGA_PersianDate_SqlClr;
        }

        static protected  ILogger log =  typeof(SqlClrInstallerTask).GetLogger();

        /// <summary>
        /// A blank instance name, for example after a cancelled prompt, skips the install and
        /// returns false. Exceptions are logged and swallowed, so callers see only false. The
        /// dialogue message is set on every path.
        /// </summary>
        public bool Excute(InstallationOptions context)
        {
            var methodName = "EnablePersianDate_InstallSqlClr";
            bool result = false;
            try
            {
                context.RaiseProgress("Install 'Sql Functions'", 0);
                log.Debug(methodName, "Trying to install 'Sql Clr Components. SqlInstance:{0}", context.SqlInstanceName);
                // May prompt for the instance. The foraceAsk argument follows
                // AskForOrganizationDataByDefault, so the prompt can appear even when an instance
                // is already known.
                var instanceName = context.GetSqlInstance(refresh: true, ask: true, foraceAsk: context.AskForOrganizationDataByDefault);
                if (!string.IsNullOrWhiteSpace(instanceName))
                {
                    context.ImpersonatedInvoke(() =>
                    {
                        // The outcome leaves the delegate through the captured result variable,
                        // which stays false when no connection is created.
                        var xresult = false;
                        var sqlHelper = new SqlHelper();
                        var sqlc = sqlHelper.CreateSQLConnection(instanceName);

                        if (sqlc != null)
                        {
                            xresult = sqlHelper.Install(sqlc);
                        }
                        else
                        {
                            // Logs the instance again without a refresh, so the message shows the
                            // name the options currently hold.
                            log.Error(methodName, "Failed to create SQLConnection. SqlInstance: '{0}'", context.GetSqlInstance(refresh: false, ask: true, foraceAsk: false));
                        }

                        result = xresult;
                    });
                }
                else
                {
                    log.DebugFormat($"Invalid or Missing 'Sql Instance Name'. We failed to obtain a valid 'Sql Serve Instnace' to install 'Sql Components'. Probably user has canceled this operation. ");
                }

                if (!result)
                    log.WarnFormat("Failed to 'Install Sql Components'. Probably the User has canceled this operation. These components should be installed later thru the UI.We tried Server Name: '{0}', User Name:'{1}' ", instanceName, context.UserName);
                else
                    log.Informantion(methodName, "'Sql Components' Successfully Installed.'. Server Name: '{0}'", instanceName);

                context.RaiseProgress("Install SQL Functions.", 100);
            }
            catch (Exception e)
            {
                log.Error(methodName, "An error occured while trying to 'InstallSqlSclr'. Err:{0}", e.Message);
            }
            if (result)
            {
                log.Informantion(methodName, "'Sql Functions' Successfully Installed.");
            }
            else
            {
                log.WarnFormat("Failed to install 'Sql Functions'. Usually this happens when the curret user does not have the required privildges. 'Sql Functions' can be fized later using the interface. The SQL server tried was: '{0}'", context.GetSqlInstance(refresh: false, ask: false, foraceAsk: false));
            }
            context.Dialogue.SetMessage(result ? ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS.fmt(1, 2, 3) : ResourceStrings.OPERATION_ENABLE_PERSIAN_DATE_FAILED.fmt(1, 2, 3));

            return result;
        }

        /// <summary>
        /// Passes only when both the CLR assembly and the function exist on the chosen instance. A
        /// blank instance or a failed connection gives false.
        /// </summary>
        public bool VerifySqlComponents(InstallationOptions options)
        {
            bool result = false;
            var instanceName = options.GetSqlInstance(refresh: true, ask: true, foraceAsk: options.AskForOrganizationDataByDefault);
            if (!string.IsNullOrWhiteSpace(instanceName))
            {
                options.ImpersonatedInvoke(() =>
                {
                    bool status = false;
                    var sqlHelper = new SqlHelper();
                    var sqlc = sqlHelper.CreateSQLConnection(instanceName);
                    if (sqlc != null)
                    {
                        status = sqlHelper.AssemblyExists(sqlc) && sqlHelper.FunctionExists(sqlc);
                    }
                    else
                    {
                        log.ErrorFormat("Failed to create SQLConnection. SqlInstance: '{0}'", options.GetSqlInstance(refresh: false, ask: true, foraceAsk: false));
                    }

                    result = status;
                });

                if (result)
                {
                    log.NoticeFormat("'SqlClr' successfully verified. InstanceName:{0}", instanceName);
                }
                else
                {
                    log.WarnFormat("We failed to verify 'SqlClr'. This will cause issues with 'Persian Date' in charts and filters.");
                }
            }
            else
            {
                log.DebugFormat($"Invalid or Missing 'Sql Instance Name'. We failed to obtain a valid 'Sql Serve Instnace' to install 'Sql Components'. Probably user has canceled this operation. ");
            }
            return result;
        }

        /// <summary>
        /// Runs against the shared InstallationOptions.Current object. configure can change it
        /// before the check, and those changes stay on the shared object.
        /// </summary>
        public bool VerifySqlComponents(Action<InstallationOptions>  configure = null)
        {
            var options = InstallationOptions.Current;

            if (configure != null)
                configure(options);
            return VerifySqlComponents(options);
        }

        /// <summary>
        /// Same pattern as the configure overload of VerifySqlComponents: the shared current
        /// options are adjusted, then passed to Excute.
        /// </summary>
        public bool Install(Action<InstallationOptions> configure = null)
        {
            var options = InstallationOptions.Current;

            if (configure != null)
                configure(options);
            return Excute(options);
        }

        /// <summary>
        /// Success is judged after removal: both the assembly and the function must be gone. The
        /// return value of UninstallForSQLInstance itself is not used. A blank instance or a failed
        /// connection gives false.
        /// </summary>
        public bool Uninstall(InstallationOptions options)
        {
            bool result = false;
            var instanceName = options.GetSqlInstance(refresh: true, ask: true, foraceAsk: options.AskForOrganizationDataByDefault);
            if (!string.IsNullOrWhiteSpace(instanceName))
            {
                options.ImpersonatedInvoke(() =>
                {
                    bool status = false;
                    var sqlHelper = new SqlHelper();
                    var sqlc = sqlHelper.CreateSQLConnection(instanceName);
                    if (sqlc != null)
                    {
                        sqlHelper.UninstallForSQLInstance(sqlc);
                        status = !sqlHelper.AssemblyExists(sqlc) && !sqlHelper.FunctionExists(sqlc);
                    }
                    else
                    {
                        log.ErrorFormat("Failed to create SQLConnection. SqlInstance: '{0}'", options.GetSqlInstance(refresh: false, ask: true, foraceAsk: false));
                    }

                    result = status;
                });
            }
            else
            {
                log.DebugFormat($"Invalid or Missing 'Sql Instance Name'. We failed to obtain a valid 'Sql Serve Instnace' to install 'Sql Components'. Probably user has canceled this operation. ");
            }
            return result;
        }
        /// <summary>
        /// Adjusts the shared current options through configure, then removes the components with
        /// them.
        /// </summary>
        public bool Uninstall(Action<InstallationOptions> configure = null)
        {
            var options = InstallationOptions.Current;

            if (configure != null)
                configure(options);

            return Uninstall(options);
        }

        public override KnownOperations Operation
        {
            get
            {
                return KnownOperations.PersianDateSqlClr;
            }
        }

        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            return Excute(options);
        }

        /// <summary>
        /// Reports the SQL check to the health context. A failing check suggests recommitting,
        /// which reruns Excute.
        /// </summary>
        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            var result = VerifySqlComponents(options);
            if (result)
            {
                HealthCheckContext.SetOk(true).SetMemo("SqlCr is okay.");
            }
            else
            {
                HealthCheckContext.SetOk(false).SetMemo("There is an issue with 'SqlClr'. Recommitting this task may fix it.");
            }
            return result;
        }
    }
}
