/*
 * Builds the configuration type hierarchy. SimpleConfiguration<T, K> points the shared provider
 * getter of SimpleConfiguration<T> at a static Current property of K, and MachineConfiguration
 * marks configurations as machine-persisted. The ContextConfiguration types register themselves
 * with the dependency scope and expose a lazily resolved Instance. Each Clone method gives a
 * shallow copy through MemberwiseClone.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Management;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Collections.Implementations.Net20;

namespace DRANOZA.Alvirex.ServiceContext
{
#pragma warning disable 0693
    public class SimpleConfiguration<T, K> : SimpleConfiguration<T>
        where T : class, IContextConfiguration
    {
        static SimpleConfiguration()
        {
            // GetProvider belongs to SimpleConfiguration<T>, so every K sharing the same T
            // overwrites it and the most recently initialised K wins.
            SimpleConfiguration<T>.GetProvider = () =>
            {
                var property = GetCurrentProperty(typeof(K));
                if (property != null)
                {
                    // Read with a null target, so Current must be static; a null host yields a
                    // null provider.
                    var host = property.GetValue(null, null);
                    if (host != null)
                    {
                        return new ConfigurationInstanceProvider<T>(host);
                    }
                }
                return null;
            };
        }
        /// <summary>
        /// Walks K and then its base classes until it finds a readable Current whose type
        /// implements IContextConfiguration. For a class with no such property, the walk ends at
        /// object, which has none, and null is returned. Example: if K has no Current but its base
        /// has a static Current of a configuration type, the base's property is used.
        /// </summary>
        private static PropertyInfo GetCurrentProperty(Type type)
        {
            var property = type.GetProperty("Current");

            var propRslt = property != null && property.CanRead && typeof(IContextConfiguration).IsAssignableFrom(property.PropertyType);

            if (!propRslt)
            {
                if (type.BaseType != null && type != typeof(object))
                    property = GetCurrentProperty((type.BaseType));
                else
                {
                    return property;
                }
            }

            return property;
        }
    }
    public class MachineConfiguration<T> : SimpleConfiguration<T>
        where T : class, IContextConfiguration
    {

        static T _instance;
        static object _lock = new object();
        public T Clone()
        {
            // A shallow copy, so referenced members are shared with the original; the as cast
            // gives null when this is not a T.
            return this.MemberwiseClone() as T;
        }

        public MachineConfiguration()
        {
            Persistancy = ConfigurationPersistancyOptions.Machine;

        }

    }
#pragma warning restore 0693




    #region ContextConfiguration
#pragma warning disable 0693
    public class ContextConfiguration<TContext> : ContextConfiguration,
         IContextConfiguration<TContext>
    
        where TContext : IServiceContext
        
    {
        #region IAppSettingsHelperSingeton members
        public static IContextConfiguration<TContext> Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Resolves once and calls ResetToDefaults on that first value only; later
                    // reads return the same cached object.
                    _instance = _Resolver.Resolve<IContextConfiguration<TContext>>();
                    _instance.ResetToDefaults();
                }
                return _instance;
            }
        }

        static IContextConfiguration<TContext> _instance;

        static ContextConfiguration()
        {

            // Registers itself only when no mapping exists, so a mapping made earlier, for example
            // by ContextConfiguration<T, TC>, is kept.
            if (!_Resolver.IsRegistered<IContextConfiguration<TContext>>())
            {
                _Registrar.Register<IContextConfiguration<TContext>, ContextConfiguration<TContext>>();
            }
        }




        #endregion

        public IContextConfiguration<TContext> Clone()
        {
            return this.MemberwiseClone() as IContextConfiguration<TContext>;
        }

    }

    public class ContextConfiguration<T, TC> : SimpleConfiguration<T>,
        IContextConfiguration<TC>
        where T : class, IContextConfiguration<TC>
        where TC : IServiceContext
    {
        #region IAppSettingsHelperSingeton members


        static ContextConfiguration()
        {

            // Maps IContextConfiguration<TC> to T unless a mapping exists, so whichever type
            // initialises first decides the mapping.
            if (!_Resolver.IsRegistered<IContextConfiguration<TC>>())
                _Registrar.Register<IContextConfiguration<TC>, T>();

        }





        #endregion

        public T Clone()
        {
            return this.MemberwiseClone() as T;
        }
        /// <summary>
        /// The explicit interface version lets the public Clone return T while the interface still
        /// gets its own copy.
        /// </summary>
        IContextConfiguration<TC> IContextConfiguration<TC>.Clone()
        {
            return this.MemberwiseClone() as IContextConfiguration<TC>;
        }
    }
#pragma warning restore 0693
    #endregion

}
