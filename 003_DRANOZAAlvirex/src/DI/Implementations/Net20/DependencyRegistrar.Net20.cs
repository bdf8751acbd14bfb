/*
 * Registers mappings from a requested FromType to an implementing ToType under an optional key,
 * and answers lookups over them. Each registration is held twice: once in a flat list in
 * registration order and once in an index of lists per FromType. add keeps both in step by
 * removing any entry with the same FromType, ToType and key before appending the new one, so the
 * latest registration always sits last. Lookups read either the index (exact FromType) or the flat
 * list (assignability of ToType). Clear removes entries from both collections and then clears
 * DependencyResolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DRANOZA.Alvirex.Extensions;
using DRANOZA.Alvirex.Extensions.Net20;

namespace DRANOZA.Alvirex.DI.Implementations.Net20
{
    public class DependencyRegistrar : IDependencyRegistrar
    {
        /// <summary>
        /// Shared registrar exposed by Instance, built once in the static constructor.
        /// </summary>
        private static DependencyRegistrar _instance;
        /// <summary>
        /// Used only by the Register overloads that take no lifetime; the generic Register and
        /// AutoRegister default to Transient instead.
        /// </summary>
        public static DependencyLifetime DefaultLifeTime;
        private List<DependencyRegistration> _registrations;
        /// <summary>
        /// Maps each FromType to its registrations in insertion order; a list is created on first
        /// use and is not removed when it becomes empty.
        /// </summary>
        private Dictionary<Type, List<DependencyRegistration>> index = new Dictionary<Type, List<DependencyRegistration>>();

        static DependencyRegistrar()
        {
            DefaultLifeTime = DependencyLifetime.Transient;
            _instance = new DependencyRegistrar();
        }

        public DependencyRegistrar()
        {
            _registrations = new List<DependencyRegistration>();
        }

        public static DependencyRegistrar Instance
        {
            get
            {
                return _instance;
            }
        }

        private void add(DependencyRegistration registeration)
        {
            // Recreates the index if it was set to null, before it is used as a lock.
            this.index = this.index ?? new Dictionary<Type, List<DependencyRegistration>>();

            lock (this.index)
            {
                lock (this._registrations)
                {
                    Type fromType = registeration.FromType;

                    if (!this.index.ContainsKey(fromType))
                        this.index.Add(fromType, new List<DependencyRegistration>());

                    List<DependencyRegistration> list = this.index[fromType];

                    // Drops any earlier registration with the same ToType and key from both
                    // collections, so re-registering moves it to the end instead of duplicating
                    // it. For example, registering IFoo->Foo, then IFoo->Bar, then IFoo->Foo again
                    // leaves the list as Bar, Foo.
                    DependencyRegistration existing = list
                        .Where((x) => x.ToType == registeration.ToType && x.Key == registeration.Key)
                        .FirstOrDefault();
                    if (existing != null)
                        list.Remove(existing);

                    existing = this._registrations
                        .Where((x) => x.FromType == registeration.FromType && x.ToType == registeration.ToType && x.Key == registeration.Key)
                        .FirstOrDefault();
                    if (existing != null)
                        this._registrations.Remove(existing);

                    list.Add(registeration);
                    this._registrations.Add(registeration);
                }
            }
        }

        internal List<DependencyRegistration> GetRegistrations()
        {
            // Returns a copy, so callers can iterate it while registrations change.
            return this._registrations.ToList();
        }

        public List<DependencyRegistration> Get(Type from, Type to, string key)
        {
            // A null key matches registrations with any key.
            return this._registrations
                       .Where((x) => x.FromType == from && x.ToType == to && (key == null || x.Key == key))
                       .ToList();
        }

        public List<DependencyRegistration> Get(Type type, string key = null)
        {
            List<DependencyRegistration> result;

            if (this.index.TryGetValue(type, out result))
            {
                // With a null key the stored index list itself is returned, not a copy; an unknown
                // type yields a new empty list.
                result = key != null
                    ? result.Where((x) => x.Key == key).ToList()
                    : result;
            }

            return result ?? new List<DependencyRegistration>();
        }

        public DependencyRegistration GetLast(Type from, string key)
        {
            // Last here means the most recently registered entry for that FromType and key.
            return this.Get(from, key).LastOrDefault();
        }

        public List<DependencyRegistration> GetAny(Type implemetsType, string key = null)
        {
            lock (this._registrations)
            {
                // Matches on ToType, not FromType: any registration whose implementation is
                // assignable to the given type, as judged by IsAssignableFromEx.
                return this._registrations
                           .Where((x) => GN_Library_Extensions.IsAssignableFromEx(implemetsType, x.ToType) && (key == null || x.Key == key))
                           .ToList();
            }
        }

        public DependencyRegistration GetLastAny(Type type, string key = null)
        {
            return this.GetAny(type, key).LastOrDefault();
        }

        public bool IsRegistered(Type fromType, string key = null, bool exact = false)
        {
            // The resolver and service provider interfaces count as registered without any entry.
            if (fromType == typeof(IDependencyResolver) || fromType == typeof(IServiceProvider))
                return true;

            // exact checks the FromType index; otherwise any registration whose ToType fits is
            // enough.
            return exact
                ? this.Get(fromType, key).Count > 0
                : this.GetAny(fromType, key).Count > 0;
        }

        public List<DependencyRegistration> GetRegistrations(FuncNet20<DependencyRegistration, bool> predicate)
        {
            lock (this._registrations)
            {
                return this._registrations
                           .Where((x) => predicate == null || predicate(x))
                           .ToList();
            }
        }

        public DependencyRegistration Register(Type from, Type to, DependencyLifetime lifeTime, string key, Action<IDependencyRegistrationConfiguration> configure)
        {
            if (from == null)
                throw new ArgumentException("Type cannot be NULL.");
            if (to == null)
                throw new ArgumentException("Type cannot be NULL.");

            // Rejects mappings where ToType cannot stand in for FromType.
            if (!GN_Library_Extensions_Net20.IsAssignableFromEx(from, to))
                throw new InvalidOperationException(string.Format("Invalid registeration types. 'FromType' should be assignable from 'ToType'. FromType:'{0}', ToType:'{1}'", from.FullName, to.FullName));

            lock (this._registrations)
            {
                DependencyRegistration registration = new DependencyRegistration(from, to, key, lifeTime, configure);
                this.add(registration);
                return registration;
            }
        }

        public IDependencyRegistration Register(Type from, Type to, string key)
        {
            // Uses DefaultLifeTime and no configuration callback.
            return this.Register(from, to, DefaultLifeTime, key, (Action<IDependencyRegistrationConfiguration>)null);
        }

        public IDependencyRegistration Register(Type from, Type to, string key, Action<IDependencyRegistrationConfiguration> configure)
        {
            return this.Register(from, to, DefaultLifeTime, key, configure);
        }

        /// <summary>
        /// The constraint makes To a class assignable to From at compile time.
        /// </summary>
        public IDependencyRegistration Register<From, To>(DependencyLifetime lifeTime = DependencyLifetime.Transient, string key = null, Action<IDependencyRegistrationConfiguration> configure = null) where To : class, From
        {
            return this.Register(typeof(From), typeof(To), lifeTime, key, configure);
        }

        IList<IDependencyRegistration> IDependencyRegistrar.GetRegistrations(FuncNet20<IDependencyRegistration, bool> predicate)
        {
            lock (this._registrations)
            {
                return this._registrations
                           .Where((x) => predicate == null || predicate(x))
                           .Select((x) => (IDependencyRegistration)x)
                           .ToList();
            }
        }

        public void Clear(FuncNet20<IDependencyRegistration, bool> Predicate)
        {
            lock (this._registrations)
            {
                // Loops over a copy so entries can be removed from the list inside the loop; a
                // null predicate removes every registration.
                foreach (DependencyRegistration registration in this._registrations.ToArray().ToList())
                {
                    if (Predicate == null || Predicate(registration))
                    {
                        this._registrations.Remove(registration);
                        List<DependencyRegistration> list;
                        lock (this.index)
                        {
                            if (this.index.TryGetValue(registration.FromType, out list))
                                list.Remove(registration);
                        }
                    }
                }
            }

            // Runs on every Clear call, even when nothing matched.
            DependencyResolver.Clear();
        }

        public DependencyRegistration AutoRegister(Type fromType, DependencyLifetime lifeTime = DependencyLifetime.Transient, string key = null, Action<IDependencyRegistrationConfiguration> configure = null)
        {
            DependencyRegistration result = null;
            List<Type> types = new List<Type>();

            // A class, abstract or not, is registered only to itself; its subclasses are not
            // scanned.
            if (fromType.IsClass)
            {
                result = this.Register(fromType, fromType, lifeTime, key, configure);
            }
            else
            {
                try
                {
                    // Scans every loaded assembly for classes assignable to fromType. An exception
                    // from any assembly ends the scan, but types found before it are still
                    // registered.
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        types.AddRange(assembly.GetTypes().Where((x) => x.IsClass && GN_Library_Extensions.IsAssignableFromEx(fromType, x)));
                }
                catch
                {
                }

                // Each match gets its own registration under the same key; the result is the last
                // one registered, or null if none were found.
                foreach (Type type in types)
                    result = this.Register(fromType, type, lifeTime, key, configure);
            }

            return result;
        }

        public DependencyRegistration AutoRegister<T>(DependencyLifetime lifeTime = DependencyLifetime.Transient, string key = null, Action<IDependencyRegistrationConfiguration> configure = null)
        {
            return this.AutoRegister(typeof(T), lifeTime, key, configure);
        }

        IDependencyRegistration IDependencyRegistrar.AutoRegister<T>(DependencyLifetime lifeTime, string key, Action<IDependencyRegistrationConfiguration> configure)
        {
            return this.AutoRegister<T>(lifeTime, key, configure);
        }

        IDependencyRegistration IDependencyRegistrar.Register(Type from, Type to, DependencyLifetime lifeTime, string key, Action<IDependencyRegistrationConfiguration> configure)
        {
            return this.Register(from, to, lifeTime, key, configure);
        }
    }
}
