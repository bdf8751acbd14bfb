/*
 * Provides registry helpers, process monitoring options and the dependency wiring for the platform
 * service context. PlatformServiceContext registers its services with the registrar when the
 * context is initialized, then hands them out through properties that resolve them on each access.
 * The registry helpers open a key through RegistryKeyNet20, read or write a single value, and
 * dispose the key before returning. PlatformServiceConfiguration resets the shared
 * ProcessMonitoringOptions instance whenever it is reset itself.
 */
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;
using System.ServiceProcess;

namespace DRANOZA.Alvirex.Services.Platform
{
    public class ProcessMonitoringOptions : SimpleConfiguration<ProcessMonitoringOptions>
    {
        private int withinSeconds;

        public int WithinSeconds { get => withinSeconds; set => withinSeconds = value; }

        public override void ResetToDefaults()
        {
            // Default window is 5 seconds whenever the options are reset.
            this.WithinSeconds = 5;
        }
    }
    class PlatformApplicationServices : ContextApplication<IPlatformServiceContext>, IPlatformApplicationServices
    {
        /// <summary>
        /// Opens a registry key by the provided name
        /// </summary>
        public IRegistryKey OpenRegistryKey(string name, bool writable, bool create, RegistryHive hive, RegistryViewNet20 view)
        {
            // A fresh key object is built on every call, and the caller owns and must dispose what
            // _init returns; RegistryGetValue treats a null result as a missing key.
            return new RegistryKeyNet20()._init(name, writable, create, hive, view);
        }

        public T RegistryGetValue<T>(string path, string name, T defaultValue, RegistryHive hive = RegistryHive.CurrentUser, RegistryViewNet20 view = RegistryViewNet20.Default)
        {
            var key = OpenRegistryKey(path, false, false, hive, view);
            // The key is opened read-only and without creation, so a missing path yields no key
            // and the default is returned.
            var value = key == null ? null : key.GetValue(name);
            if (key != null) key.Dispose();

            // The stored value is returned only if its runtime type fits T; for example, a stored
            // int 5 read with T = string is not assignable, so defaultValue comes back.
            return (value != null && typeof(T).IsAssignableFrom(value.GetType())) ? (T)value : defaultValue;
        }

        public bool RegistrySetValue<T>(string path, string name, T value, bool cteatePath = true, RegistryHive hive = RegistryHive.CurrentUser, RegistryViewNet20 view = RegistryViewNet20.Default)
        {
            var status = false;
            var key = OpenRegistryKey(path, true, cteatePath, hive, view);

            if (key != null)
            {
                key.SetValue(name, value);
                var setValue = key.GetValue_Deprecated(name);
                // Success is judged by reading the value back and comparing string forms, so
                // writing int 5 and reading back 5 counts as a match; a null key leaves status
                // false.
                status = setValue == null && value == null || setValue != null && setValue.ToString() == value.ToString();
                key.Dispose();
            }
            return status;
        }

    }
    class PlatformDomainServices : ContextDomaiServices<IPlatformServiceContext>, IPlatformDomainServices { }
    class PlatformServiceConfiguration : ContextConfiguration<PlatformServiceConfiguration, IPlatformServiceContext>
    {
        ProcessMonitoringOptions monitoring;
        ProcessMonitoringOptions MonitoringOptions { get => monitoring; set => monitoring = value; }

        public override void ResetToDefaults()
        {
            // This takes the process-wide Current instance rather than a copy, so the reset below
            // changes the options seen by every other holder of Current.
            this.MonitoringOptions = SimpleConfiguration<ProcessMonitoringOptions>.Current;
            this.MonitoringOptions.ResetToDefaults();
        }
    }
    class PlatformServiceResources : ContextResources<PlatformServiceResources, IPlatformServiceContext>
    {
    }
    class PlatformServiceContext : ServiceContextBase<PlatformServiceContext, IPlatformServiceContext,
        PlatformServiceConfiguration, PlatformServiceUtility, PlatformServiceResources,
        IPlatformApplicationServices, IPlatformDomainServices>, IPlatformServiceContext
    {
        /// <summary>
        /// These explicit implementations expose the strongly typed Configuration and Resources
        /// through the generic interfaces.
        /// </summary>
        IContextConfiguration<IPlatformServiceContext> IServiceContext<IPlatformServiceContext, IContextConfiguration<IPlatformServiceContext>>.Configuration
        {
            get { return Configuration; }
        }

        IContextResources<IPlatformServiceContext> IServiceContext<IPlatformServiceContext, IContextConfiguration<IPlatformServiceContext>, PlatformServiceUtility, IContextResources<IPlatformServiceContext>>.Resources
        {
            get { return Resources; }
        }

        #region Overrides
        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            // Services are registered per scope, while IRegistryKey below is transient so each
            // resolution gets its own key object.
            registrar.Register<IPlatformServiceContext, PlatformServiceContext>(DependencyLifetime.PerScope);
            registrar.Register<IPlatformProcessMonitoringServices, PlatformProcessMonitoringServices>(DependencyLifetime.PerScope);
            registrar.Register<IPlatformThreadingServices, PlatformThreadingServices>(DependencyLifetime.PerScope);
            registrar.Register<INativeServices, NativeServices>(DependencyLifetime.PerScope);
            registrar.Register<IPlatformDomainServices, PlatformDomainServices>(DependencyLifetime.PerScope);
            registrar.Register<IPlatformApplicationServices, PlatformApplicationServices>(DependencyLifetime.PerScope);
            registrar.Register<IRegistryKey, RegistryKeyNet20>(DependencyLifetime.Transient);
            // The base initialization runs only after these registrations are added.
            return base.InitializeContext(registrar);
        }
        #endregion

        /// <summary>
        /// The service responsible to monitor processes.
        /// </summary>
        public IPlatformProcessMonitoringServices ProcessMonitoringService
        {
            get { return GetService<IPlatformProcessMonitoringServices>(); }
        }

        public IPlatformThreadingServices ThreadingServices
        {
            get { return this.Resolve<IPlatformThreadingServices>(); }
        }

        public INativeServices NativeServices
        {
            get { return this.Resolve<INativeServices>(); }
        }
    }
}
