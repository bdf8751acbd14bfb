using System;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Collections.Implementations.Net20;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// Root of the configuration store: MachineConfig is kept under HKEY_LOCAL_MACHINE and UserConfig
    /// under HKEY_CURRENT_USER (Mono keeps its registry in files), as one JSON value each.
    /// </summary>
    public class ContextConfiguration : IContextConfiguration
    {
        public const string RegistryPath = @"SOFTWARE\DRANOZA\Alvirex7";
        public const string RegistryValue = "Configuration";

        static ContextConfiguration _root;
        static readonly object _lock = new object();
        ObjectCollection _machine;
        ObjectCollection _user;
        ObjectCollection _properties = new ObjectCollection();

        protected static DependencyRegistrar _Registrar
        {
            get { return DependencyScope.GetRegistrar(); }
        }

        protected static DependencyResolver _Resolver
        {
            get { return DependencyScope.GetCurrentScope(); }
        }

        public static ContextConfiguration Instance
        {
            get
            {
                if (_root == null)
                    lock (_lock)
                        if (_root == null)
                            _root = new ContextConfiguration();
                return _root;
            }
        }

        [JsonIgnore]
        public virtual string Name
        {
            get { return GetType().Name; }
        }

        [JsonIgnore]
        public IPropertyBag MachineConfig
        {
            get
            {
                var root = Instance;
                if (root._machine == null)
                    lock (_lock)
                        if (root._machine == null)
                            root._machine = Load(RegistryHive.LocalMachine);
                return root._machine;
            }
        }

        [JsonIgnore]
        public IPropertyBag UserConfig
        {
            get
            {
                var root = Instance;
                if (root._user == null)
                    lock (_lock)
                        if (root._user == null)
                            root._user = Load(RegistryHive.CurrentUser);
                return root._user;
            }
        }

        [JsonIgnore]
        public IPropertyBag Properties
        {
            get { return _properties; }
        }

        public virtual void ResetToDefaults() { }

        public virtual void Recalculate() { }

        IContextConfiguration IContextConfiguration.Clone()
        {
            return MemberwiseClone() as IContextConfiguration;
        }

        /// <summary>
        /// Writes both stores.
        /// </summary>
        public virtual void Save()
        {
            SaveStore(ConfigurationPersistancyOptions.Machine);
            SaveStore(ConfigurationPersistancyOptions.User);
        }

        static RegistryKey OpenBase(RegistryHive hive)
        {
            return hive == RegistryHive.CurrentUser ? Registry.CurrentUser : Registry.LocalMachine;
        }

        static ObjectCollection Load(RegistryHive hive)
        {
            var result = new ObjectCollection();
            try
            {
                using (var key = OpenBase(hive).OpenSubKey(RegistryPath, false))
                {
                    if (key != null)
                        result.LoadJson(key.GetValue(RegistryValue) as string);
                }
            }
            catch (Exception exc)
            {
                GNExtensions.GetLogger(typeof(ContextConfiguration)).WarnFormat("Failed to read configuration from '{0}\\{1}': {2}", hive, RegistryPath, exc.Message);
            }
            return result;
        }

        /// <summary>
        /// Writes the persistable entries of one store; None writes nothing.
        /// </summary>
        internal static bool SaveStore(ConfigurationPersistancyOptions persistancy)
        {
            if (persistancy == ConfigurationPersistancyOptions.None)
                return false;
            var hive = persistancy == ConfigurationPersistancyOptions.User ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;
            var store = (persistancy == ConfigurationPersistancyOptions.User ? Instance.UserConfig : Instance.MachineConfig) as ObjectCollection;
            try
            {
                using (var key = OpenBase(hive).CreateSubKey(RegistryPath))
                {
                    key.SetValue(RegistryValue, store.ToJson());
                }
                return true;
            }
            catch (Exception exc)
            {
                GNExtensions.GetLogger(typeof(ContextConfiguration)).ErrorFormat("Failed to save configuration to '{0}\\{1}': {2}", hive, RegistryPath, exc.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// A configuration block with one shared current instance, read from the configuration store
    /// (user store first, then machine store) or built and reset to its defaults.
    /// </summary>
    public class SimpleConfiguration<T> : ContextConfiguration
        where T : class, IContextConfiguration
    {
        static T _current;
        static FuncNet20<ConfigurationInstanceProvider<T>> _getProvider;
        static readonly object _lock = new object();

        public SimpleConfiguration()
        {
            Persistancy = ConfigurationPersistancyOptions.Machine;
        }

        /// <summary>
        /// Setting a provider drops the current instance, so the next read goes through it.
        /// </summary>
        public static FuncNet20<ConfigurationInstanceProvider<T>> GetProvider
        {
            get { return _getProvider; }
            set
            {
                lock (_lock)
                {
                    _getProvider = value;
                    _current = null;
                }
            }
        }

        public static T Current
        {
            get
            {
                if (_current == null)
                    lock (_lock)
                        if (_current == null)
                        {
                            var provider = _getProvider != null ? _getProvider() : null;
                            if (provider == null)
                            {
                                var user = ContextConfiguration.Instance.UserConfig;
                                var stored = user.GetFirst<object>(typeof(T).FullName) != null;
                                provider = new ConfigurationInstanceProvider<T>(stored ? "userconfig" : "machineconfig");
                            }
                            _current = provider.GetInstance();
                        }
                return _current;
            }
        }

        public ConfigurationPersistancyOptions Persistancy { get; set; }

        [JsonIgnore]
        public override string Name
        {
            get { return typeof(T).Name; }
        }

        /// <summary>
        /// Stores this block in the store its Persistancy names and writes that store; with None it
        /// stays in memory.
        /// </summary>
        public override void Save()
        {
            if (Persistancy == ConfigurationPersistancyOptions.None)
                return;
            var store = Persistancy == ConfigurationPersistancyOptions.User ? UserConfig : MachineConfig;
            var self = this as T;
            store.Get<T>(null, x =>
            {
                x.Construtor = () => self;
                x.IsPersistable = true;
                x.Operation = GetOperations.Set;
            });
            ContextConfiguration.SaveStore(Persistancy);
        }
    }
}
