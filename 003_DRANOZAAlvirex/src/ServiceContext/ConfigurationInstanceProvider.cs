/*
 * Produces a configuration object of type T by trying, in order, a value already held on a host
 * object, an optional loader and a factory. It then writes the result back onto the host and
 * recalculates it. The host is reached through HostObjectFactory on every access, so it may change
 * between calls. A host may be a property bag, one of the strings "machineconfig" or "userconfig"
 * that select the matching ContextConfiguration bag, or any object exposing a property of type T.
 */
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using DRANOZA.Alvirex.Helper;
using DRANOZA.Alvirex.Net20;
using System;
using System.Linq;
using System.Reflection;

namespace DRANOZA.Alvirex.ServiceContext
{
    public class ConfigurationInstanceProvider<T>
        where T : class, IContextConfiguration
    {
        #region Fields
        #endregion
        #region Props
        public IDependencyResolver Resolver
        {
            get
            {
                return GNLibDefaultManager.Resolver;
            }
        }
        /// <summary>
        /// Always set after construction; defaults to ReflectionFactory when no factory is given.
        /// </summary>
        public FuncNet20<ConfigurationInstanceProvider<T>, T> Factory { get; private set; }
        public FuncNet20<ConfigurationInstanceProvider<T>, T> Loader { get; private set; }
        public object HostObject
        {
            get
            {
                return HostObjectFactory.Invoke();
            }
        }
        public FuncNet20<object> HostObjectFactory { get; set; }
        public string PropertyName { get; private set; }
        /// <summary>
        /// Holds an instance built by the bag constructor callback only while one Get call runs; it
        /// is cleared right after, so the next call builds afresh.
        /// </summary>
        T current_instance;
        private bool IsResetToDefault { get; set; }
        #endregion
        #region Methods



        /// <summary>
        /// Returns null when there is no host, or when neither the bag lookup nor a matching host
        /// property yields a value.
        /// </summary>
        private T GetInstanceFromHostObject()
        {
            T rslt = default(T);
            if (HostObject != null)
            {

                // The string check ignores case, so "MachineConfig" and "MACHINECONFIG" both
                // select the machine bag. Any other object that is not an IPropertyBag gives null
                // here and goes on to the reflection path.
                IPropertyBag hostInstance = (HostObject.GetType() == typeof(string) && ((string)HostObject).ToLowerInvariant() == "machineconfig") ?
                    ContextConfiguration.Instance.MachineConfig :
                    (HostObject.GetType() == typeof(string) && ((string)HostObject).ToLowerInvariant() == "userconfig") ?
                    ContextConfiguration.Instance.UserConfig : HostObject as IPropertyBag;

                if (hostInstance != null)
                {
                    hostInstance = hostInstance ?? ContextConfiguration.Instance.MachineConfig;

                    // Looks up PropertyName in the bag. The setup callback gives it a constructor
                    // that builds through Factory and resets to defaults, and marks the entry
                    // persistable.
                    rslt = hostInstance.Get<T>(PropertyName, x =>
                    {
                        x.Construtor = () =>
                        {
                            var provider = this;
                            if (current_instance == null)
                            {
                                current_instance = provider.Factory(this);
                                current_instance.ResetToDefaults();
                            }
                            return current_instance;
                        };
                        x.IsPersistable = true;
                    });

                    current_instance = null;
                }

                if (rslt == null)
                {
                    PropertyInfo[] properties = HostObject.GetType().GetProperties();

                    // Matches only properties whose declared type is exactly T, not a subtype;
                    // with no PropertyName, the first such property wins.
                    PropertyInfo current = properties.Where(x => x.PropertyType == typeof(T) &&
                        (string.IsNullOrEmpty(PropertyName) || x.Name == PropertyName)).FirstOrDefault();

                    rslt = current != null ? current.GetValue(HostObject, null) as T : default(T);
                }
            }
            return rslt;
        }
        /// <summary>
        /// Writes only when a matching property exists, is writable and does not already hold the
        /// same reference. A string host has no property of type T, so nothing is written for it.
        /// </summary>
        private void SaveInstanceOnHostObject(T instance)
        {


            if (HostObject != null && instance != null)
            {
                PropertyInfo[] properties = HostObject.GetType().GetProperties();

                PropertyInfo current = properties.Where(x => x.PropertyType == typeof(T) &&
                    (string.IsNullOrEmpty(PropertyName) || x.Name == PropertyName)).FirstOrDefault();

                T old = current != null ? current.GetValue(HostObject, null) as T : default(T);

                if (current != null && object.ReferenceEquals(current.GetValue(HostObject, null), instance) == false
                    && current.CanWrite == true)
                {
                    current.SetValue(HostObject, instance, null);
                }
            }
        }
        /// <summary>
        /// The host value wins over the loader, and the loader over the factory. Only a
        /// factory-made instance gets ResetToDefaults here, while every non-null result gets
        /// Recalculate after the write-back.
        /// </summary>
        public T GetInstance()
        {
            T rslt = GetInstanceFromHostObject(); 

            if (rslt == null && Loader != null)
            {

                rslt = Loader(this);
            }
            if (rslt == null && Factory != null)
            {
                rslt = Factory(this);
                rslt.ResetToDefaults();
            }
            SaveInstanceOnHostObject(rslt);
            if(rslt!=null)
            rslt.Recalculate();
            return rslt;
        }

        #endregion
        #region constructor

        public ConfigurationInstanceProvider (
            object hostObject, string propertyName = null, 
            FuncNet20<ConfigurationInstanceProvider<T>, T> factory = null, 
            FuncNet20<ConfigurationInstanceProvider<T>, T> loader = null)
  
        {
            // Captures the given object by default. When it is the current machine or user bag,
            // the getter re-reads ContextConfiguration.Instance on each call, so a bag replaced
            // later is still followed.
            HostObjectFactory = () => hostObject;

            if (object.ReferenceEquals(hostObject , ContextConfiguration.Instance.MachineConfig))
            {
                HostObjectFactory = () => ContextConfiguration.Instance.MachineConfig;
            }
            if (object.ReferenceEquals(hostObject , ContextConfiguration.Instance.UserConfig))
            {
                HostObjectFactory = () => ContextConfiguration.Instance.UserConfig;
            }
            
            PropertyName = propertyName;
            Factory = factory ?? ReflectionFactory();
            Loader = loader;
        }

        /// <summary>
        /// Asks the machine bag for T0 with no property name and an empty setup callback; the
        /// provider argument is ignored.
        /// </summary>
        public static FuncNet20<ConfigurationInstanceProvider<T0>, T0> MachineConfigLoader<T0>() where T0 : class, IContextConfiguration
        {
            return provider =>
            {
                return ContextConfiguration.Instance.MachineConfig.Get<T0>(null, x =>
                {
                });
            };
        }

        public static FuncNet20<ConfigurationInstanceProvider<T0>, T0> ResolverFactory<T0>() where T0 : class, IContextConfiguration
        {
            return provider =>
            {
                return provider.Resolver.Resolve<T0>();
            };
        }


        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor and throws
        /// MissingMethodException otherwise.
        /// </summary>
        public static FuncNet20<ConfigurationInstanceProvider<T>, T> ReflectionFactory()
        {
            return provider => Activator.CreateInstance<T>();
        }

        /// <summary>
        /// With a property name, reads that property; without one, reads the first public instance
        /// property of type exactly T. The value is cast with as, so a value of another type yields
        /// null.
        /// </summary>
        public static FuncNet20<ConfigurationInstanceProvider<T>, T> PropertyFactory(object instance, string propertyName)
        {
            return provider =>
            {
                Type type = instance.GetType();

                PropertyInfo property =
                    !string.IsNullOrEmpty(propertyName) ?
                    instance.GetType().GetProperty(propertyName) :
                    instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Instance | BindingFlags.Public)
                    .Where(x => x.PropertyType == typeof(T))
                    .FirstOrDefault();

                return property.GetValue(instance, null) as T;
            };
        }

        #endregion
    }
}
