using System;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.IPCExchange;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.IPCExchange
{
    /// <summary>The side a process takes on the native IPC channel.</summary>
    public enum IPCRole
    {
        None = 0,
        Client,
        Server
    }
}

namespace DRANOZA.Alvirex.Library
{
    #region Context contracts

    public interface IParnianModuleContext : IModuleContext<IParnianModuleContext>
    {
        IParnianProcessMonitor ProcessMonitor { get; }
        new IParnianUtils Utils { get; }
        new IParnianDomainServices DomainServices { get; }
        new IParnianContextApplication ApplicationServices { get; }
        ParnianLibraryModule LibraryModule { get; }
        INativeLibraryService NativeServices { get; }
    }

    public interface IParnianUtils : IContextUtility<IParnianModuleContext>
    {
    }

    public interface IParnianDomainServices : IContextDomainServices<IParnianModuleContext>
    {
        IParnianNotificationService NotificationService { get; }
        IUtilityService GetUtilityService();
    }

    public interface IParnianNotificationService
    {
        void DisplayNotificaion(Action<DisplayNotificationOptions> configure);
    }

    public interface IParnianContextApplication : IContextApplication<IParnianModuleContext>
    {
        bool EnableLibraryModule();
        bool DisableLibraryModule();
        bool IsLibraryModuleActive();
        bool IsParnianActive { get; set; }
        string GetTargetIncludeList(bool localMachine = true, bool currentUser = true);
        string GetTargetExcludeList(bool localMachine = true, bool currentUser = true);
        bool InstallParnianService(Action<InstallationServiceOptions> configure);
        void SendNotification(string id, string message);
    }

    #endregion

    #region Context

    public class ParnianModuleContext : ServiceContextBase<ParnianModuleContext, IParnianModuleContext>, IParnianModuleContext
    {
        ParnianLibraryModule _libraryModule;

        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            registrar.Register<IParnianUtils, ParnianContextUtils>(DependencyLifetime.Singleton);
            registrar.Register<IContextUtility<IParnianModuleContext>, ParnianContextUtils>(DependencyLifetime.Singleton);
            registrar.Register<IParnianContextApplication, ParnianContextApplication>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => ParnianContextApplication.Instance);
            // The application object also handles the library's messages (process events, service control, licence checks).
            registrar.Register<Messaging.IMessageHandler<Commands.ParnianProcessEvent>, ParnianContextApplication>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => ParnianContextApplication.Instance);
            registrar.Register<Messaging.IMessageHandler<Commands.ParnianServiceControlCommand>, ParnianContextApplication>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => ParnianContextApplication.Instance);
            registrar.Register<Messaging.IMessageHandler<CheckLicenseCommand>, ParnianContextApplication>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => ParnianContextApplication.Instance);
            registrar.Register<Messaging.IMessageHandler<Commands.ListActiveProcessesCommand>, ParnianContextApplication>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => ParnianContextApplication.Instance);
            registrar.Register<IParnianDomainServices, ParnianDomainServices>(DependencyLifetime.Singleton);
            registrar.Register<INativeLibraryService, NativeLibraryService>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => NativeLibraryService.Default);
            registrar.Register<IParnianProcessMonitor, ParnianProcessMonitor>(DependencyLifetime.Singleton);
            registrar.Register<IAlvirexProcessMonitor, ParnianProcessMonitor>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => Resolve<IParnianProcessMonitor>());
            registrar.Register<IControllerFactory, ControllerFactory>(DependencyLifetime.Singleton);
            registrar.Register<IHTMLResourceManager, HTMLResourceManager>(DependencyLifetime.Singleton);
            registrar.Register<ILibraryServices, LibraryServices>(DependencyLifetime.Singleton, configure: cfg => cfg.Factory = ctx => GlobalInsance.Default.LibraryServices);
            var result = base.InitializeContext(registrar);
            // The native library joins this process as the program's start configures it, on the IPC
            // channel when the program takes a role there.
            var config = SimpleConfiguration<ParnianModuleConfiguration>.Current;
            if (config.NativeLibraryInitialization == ParnianModuleConfiguration.NativeLibraryInitializationOptions.None)
                NativeServices.Initialize(config.IPCRole != IPCRole.None, false, NativeLogLevel.Debug, false, null);
            return result;
        }

        public IParnianProcessMonitor ProcessMonitor
        {
            get { return Resolve<IParnianProcessMonitor>(); }
        }

        public new IParnianUtils Utils
        {
            get { return Resolve<IParnianUtils>(); }
        }

        public new IParnianDomainServices DomainServices
        {
            get { return Resolve<IParnianDomainServices>(); }
        }

        public new IParnianContextApplication ApplicationServices
        {
            get { return Resolve<IParnianContextApplication>(); }
        }

        public ParnianLibraryModule LibraryModule
        {
            get { return _libraryModule ?? (_libraryModule = new ParnianLibraryModule(NativeServices)); }
        }

        public INativeLibraryService NativeServices
        {
            get { return Resolve<INativeLibraryService>(); }
        }
    }

    /// <summary>The library's own native module ("Library"): enabling it is a native module-manager operation.</summary>
    public class ParnianLibraryModule
    {
        public const string MODULE_NAME = "Library";
        readonly INativeLibraryService _native;

        public ParnianLibraryModule(INativeLibraryService native)
        {
            _native = native;
        }

        public bool IsActive { get; private set; }
        public bool IsValid { get; private set; }
        public bool IsEnabled { get; private set; }

        /// <summary>Valid: the native library knows the module; active: valid and enabled.</summary>
        public void ReadStatus(bool reRead = false)
        {
            var manager = _native.GetModuleManager();
            var def = manager == null ? null : manager.AddModule(MODULE_NAME);
            IsValid = def != null && def.IsValid;
            IsEnabled = _native.RootConfigReadBoolean(MODULE_NAME + ".Enabled", false);
            IsActive = IsValid && IsEnabled;
        }

        public bool DoEnable()
        {
            return SetEnabled(true);
        }

        public bool DoDisable()
        {
            return SetEnabled(false);
        }

        bool SetEnabled(bool value)
        {
            ReadStatus(true);
            if (!IsValid)
                return false;
            _native.RootConfigWriteBoolean(MODULE_NAME + ".Enabled", value);
            ReadStatus(true);
            return IsActive == value;
        }
    }

    public class ParnianDomainServices : IParnianDomainServices, IParnianNotificationService
    {
        public IParnianNotificationService NotificationService
        {
            get { return this; }
        }

        public IUtilityService GetUtilityService()
        {
            return GlobalInsance.Default.LibraryServices.GetUtility();
        }

        /// <summary>Shows the notification in a NotificationForm near the tray.</summary>
        public void DisplayNotificaion(Action<DisplayNotificationOptions> configure)
        {
            var options = new DisplayNotificationOptions();
            if (configure != null) configure(options);
            var form = new NotificationForm();
            form.Display(options);
        }
    }

    #endregion

    #region Configuration

    [ConfigurationItem("Parnian.Module", ConfigurationAppliesTo.SystemWide)]
    public class ParnianModuleConfiguration : SimpleConfiguration<ParnianModuleConfiguration>
    {
        public enum NativeLibraryInitializationOptions
        {
            None,
            InSeperateProcess,
            Ignore
        }

        public class NotificationsSettings
        {
            public bool DisableAllNotification { get; set; }
        }

        public class StartUpConfiguration
        {
            public bool DisplayConsole { get; set; }
        }

        NotificationsSettings _notifications = new NotificationsSettings();
        StartUpConfiguration _startUp = new StartUpConfiguration();
        WriterTraceListener _nativeListener;

        public ApplicationModes Mode { get; set; }
        public NativeLibraryInitializationOptions NativeLibraryInitialization { get; set; }
        public IPCRole IPCRole { get; set; }
        public bool EnableParnianLog { get; set; }
        public bool EnableParnianNativeLog { get; set; }

        public StartUpConfiguration ApplicationStartUpConfiguration
        {
            get { return _startUp; }
            set { _startUp = value ?? new StartUpConfiguration(); }
        }

        public NotificationsSettings Notifications
        {
            get { return _notifications; }
            set { _notifications = value ?? new NotificationsSettings(); }
        }

        public NotificationsSettings GetNotificationsSettings()
        {
            return Notifications;
        }

        /// <summary>Forwards the native "Parnian" trace source, at the given level, to the library's log.</summary>
        public void ConfigParnianNativeListenerForLog4Net(LogLevels level)
        {
            var log = DRANOZA.GNExtensions.GetLogger(typeof(ParnianModuleConfiguration));
            _nativeListener = new WriterTraceListener("Parnian", (int)level);
            _nativeListener.Writer = (text, lvl, thread, process) =>
            {
                if (lvl <= (int)LogLevels.Error) log.ErrorFormat("{0}", text);
                else if (lvl == (int)LogLevels.Warning) log.WarnFormat("{0}", text);
                else log.DebugFormat("{0}", text);
            };
        }

        public override void ResetToDefaults()
        {
            Mode = ApplicationModes.Unknown;
            NativeLibraryInitialization = NativeLibraryInitializationOptions.None;
            IPCRole = IPCRole.None;
            EnableParnianLog = false;
            EnableParnianNativeLog = false;
            Notifications = new NotificationsSettings();
            ApplicationStartUpConfiguration = new StartUpConfiguration();
        }
    }

    #endregion
}
