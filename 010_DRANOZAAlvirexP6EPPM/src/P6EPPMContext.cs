using System;
using System.IO;
using System.Threading;

using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.StatusReporting;
using OpenSource;

namespace DRANOZA.Alvirex.P6EPPM {
    /// <summary>
    /// Module entry point of P6EPPM: starts and stops its services, installs the web-resource
    /// overrides and the Windows service, checks the licence and reports the module status.
    /// </summary>
    internal class P6EPPMContext : ServiceContextBase<P6EPPMContext, IP6EPPMContext>, IP6EPPMContext, IStatusReporter {
        protected static ILogger logger = GNExtensions.GetLogger(typeof(P6EPPMContext));

        P6EPPMUtils utils = new P6EPPMUtils();
        Mutex mutex;
        bool started;

        public new P6EPPMConfiguration Configuration { get { return SimpleConfiguration<P6EPPMConfiguration>.Current; } }

        public new P6EPPMUtils Utils { get { return this.utils; } }

        public P6EPPMAlvirexModule AlvirexModule { get { return P6EPPMAlvirexModule.Instance; } }

        /// <summary>
        /// Joins the module to the core: its status to the status reports, its commands to their handlers.
        /// </summary>
        public override bool InitializeContext(IDependencyRegistrar registrar) {
            registrar.Register<IStatusReporter, P6EPPMContext>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => this);
            registrar.Register<IMessageHandler<InstallModuleCommand>, P6EPPMCommandHandlers>();
            registrar.Register<IMessageHandler<StartCommand>, P6EPPMCommandHandlers>();
            registrar.Register<IMessageHandler<WindowsServiceCommand>, P6EPPMCommandHandlers>();
            registrar.Register<IMessageHandler<DeactivateCommand>, P6EPPMCommandHandlers>();
            registrar.Register<IMessageHandler<ActivateCommand>, P6EPPMCommandHandlers>();
            registrar.Register<IMessageHandler<StatusCommand>, P6EPPMCommandHandlers>();
            return base.InitializeContext(registrar);
        }

        #region Start / Stop
        public void Start() {
            this.Start(P6EPPMStartOptions.Current);
        }

        public void Start(Action<P6EPPMStartOptions> configure) {
            var options = new P6EPPMStartOptions();
            configure?.Invoke(options);
            this.Start(options);
        }

        /// <summary>
        /// Holds the service mutex and starts the status reports; a second call does nothing.
        /// </summary>
        public void Start(P6EPPMStartOptions options) {
            if (this.started) return;
            this.mutex = new Mutex(false, this.Configuration.MutexName);
            this.StartStatusReports();
            this.started = true;
            logger.InfoFormat("P6EPPM services started. Working folder: '{0}'", this.Configuration.GetWorkingFolderFullPath());
        }

        public void StartStatusReports() {
            GlobalContext.GetService<IStatusReportService>().Start();
        }

        public void Stop() {
            if (!this.started) return;
            GlobalContext.GetService<IStatusReportService>().Stop();
            GlobalContext.Current.Resolve<DRANOZA.Alvirex.Misc.IJobScheduler>().Stop();
            this.mutex.Close();
            this.mutex = null;
            this.started = false;
            logger.InfoFormat("P6EPPM services stopped.");
        }
        #endregion

        #region Overrides and module
        public string GetOverridingResourcePath(string fileName, string resourceName, bool overrideExisting) {
            return this.utils.GetOverridingResourcePath(fileName, resourceName, overrideExisting);
        }

        /// <summary>
        /// One step per override: writes the embedded file to the working folder, replacing what is there.
        /// </summary>
        public ISagaAction GetInstallModuleSaga() {
            var saga = new SagaAction { Name = "P6EPPM_INSTALL_MODULE", DisplayName = "Install P6EPPM Module", Description = "Writes the Persian overrides to the working folder." };
            foreach (var item in this.Configuration.GetOverrides()) {
                var model = item;
                saga.AddAction(x => {
                    x.Name = "INSTALL_" + model.ResourceName;
                    x.DisplayName = model.FileName;
                    x.Action = ctx => this.GetOverridingResourcePath(model.FileName, model.ResourceName, true) != null ? SagaStatus.Success : SagaStatus.Failed;
                });
            }
            return saga;
        }

        /// <summary>
        /// One step per override: deletes its file from the working folder.
        /// </summary>
        public ISagaAction GetUnInstallModuleSaga() {
            var saga = new SagaAction { Name = "P6EPPM_UNINSTALL_MODULE", DisplayName = "Uninstall P6EPPM Module", Description = "Removes the Persian overrides from the working folder." };
            foreach (var item in this.Configuration.GetOverrides()) {
                var model = item;
                saga.AddAction(x => {
                    x.Name = "UNINSTALL_" + model.ResourceName;
                    x.DisplayName = model.FileName;
                    x.Action = ctx => this.utils.RemoveOverridingResource(model.FileName) ? SagaStatus.Success : SagaStatus.Failed;
                });
            }
            return saga;
        }
        #endregion

        #region Windows service
        public bool IsWinowsServiceRunnig() {
            return P6EPPMWindowsService.GetSetviceState() == ServiceState.Running;
        }

        public ISagaAction GetInstallServiceSaga() {
            return new SagaAction {
                Name = "P6EPPM_INSTALL_SERVICE", DisplayName = "Install P6EPPM Windows Service", Description = P6EPPMWindowsService.SERVICE_DISPLAY_NAME,
                Action = ctx => {
                    P6EPPMWindowsService.InstallAndStartWindowsServic();
                    return P6EPPMWindowsService.IsWindowsServiceInstalled() ? SagaStatus.Success : SagaStatus.Failed;
                }
            };
        }

        public ISagaAction GetUnInstallServiceSaga() {
            return new SagaAction {
                Name = "P6EPPM_UNINSTALL_SERVICE", DisplayName = "Uninstall P6EPPM Windows Service", Description = P6EPPMWindowsService.SERVICE_DISPLAY_NAME,
                Action = ctx => {
                    P6EPPMWindowsService.UnInstallStartWindowsService();
                    return P6EPPMWindowsService.IsWindowsServiceInstalled() ? SagaStatus.Failed : SagaStatus.Success;
                }
            };
        }
        #endregion

        #region License
        /// <summary>
        /// Asks the native library for the module's licence; any failure counts as not licensed.
        /// </summary>
        public bool CheckLicense() {
            try {
                var native = this.GetService<INativeLibraryService>();
                var result = native.CheckLicense(this.AlvirexModule.Name, "", false, true, native.NetworkDongle, native.DongleServerIP, true);
                if (!result) logger.WarnFormat("License check failed: {0}", native.LastErrorMessage);
                return result;
            } catch (Exception ex) {
                logger.ErrorFormat("An error occured while trying to check the license: {0}", ex.Message);
                return false;
            }
        }

        public ISagaAction GetCheckLicenseSaga() {
            return new SagaAction {
                Name = "P6EPPM_CHECK_LICENSE", DisplayName = "Check P6EPPM License", Description = P6EPPMAlvirexModule.MODULE_NAME,
                Action = ctx => this.CheckLicense() ? SagaStatus.Success : SagaStatus.Failed
            };
        }
        #endregion

        #region Status
        public void ReportStatus(IStatusReport report) {
            var module = this.AlvirexModule;
            module.ReadStatus(forceReload: true);
            report.WriteLine("P6EPPM Module '{0}': Enabled: {1}, Active: {2}, Licensed: {3}, Valid: {4}", module.Name, module.IsEnabled, module.IsActive, module.Islicensed, module.IsValid);
            report.WriteLine("P6EPPM Services started: {0}, Windows service: {1}", this.started, P6EPPMWindowsService.GetSetviceState());
            report.WriteLine("Working folder: {0}", this.Configuration.GetWorkingFolderFullPath());
            foreach (var model in this.Configuration.GetOverrides()) {
                report.WriteLine("  {0}: {1}", model.FileName, File.Exists(Path.Combine(this.Configuration.GetWorkingFolderFullPath(), model.FileName)) ? "installed" : "missing");
            }
        }
        #endregion
    }
}
