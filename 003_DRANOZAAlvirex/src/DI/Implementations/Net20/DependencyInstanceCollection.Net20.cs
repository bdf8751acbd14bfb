/*
 * Stores object instances keyed by a registration's type and key, with one lock on the dictionary
 * guarding every access. AddOrUpdate adds or replaces an entry, or removes it when given null.
 * GetInstance reads an entry back, either by type and key or by registration. GetIInstances
 * returns a snapshot of the stored entries. Disposing the collection disposes each stored value
 * that is IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DRANOZA.Alvirex.Extensions;
using DRANOZA.Alvirex.Extensions.Net20;

namespace DRANOZA.Alvirex.DI.Implementations.Net20
{
    internal class DependencyInstanceCollection : IDisposable
    {
        /// <summary>
        /// Key is the ToKey string; the value wraps the stored object together with the
        /// registration it was stored under.
        /// </summary>
        private Dictionary<string, ObjectInstance> _values;



        public DependencyInstanceCollection()
        {
            _values = new Dictionary<string, ObjectInstance>();
        }

        ~DependencyInstanceCollection()
        {
            // The finalizer passes false, so it only marks the collection disposed and never
            // touches stored values.
            this.Dispose(false);
        }

        private string ToKey(Type type, string key)
        {
            // Joins the type's string form and the key, e.g. System.String with key "a" gives
            // "System.Stringa"; a null key adds nothing.
            return string.Format("{0}{1}", type, key);
        }

        /// <summary>
        /// Returns null when nothing is stored under that type and key.
        /// </summary>
        public object GetInstance(Type type, string key)
        {
            ObjectInstance value = null;

            lock (this._values)
            {
                return _values.TryGetValue(this.ToKey(type, key), out value) ? value.Value : null;
            }
        }

        public object GetInstance(IDependencyRegistration registration)
        {
            ObjectInstance value = null;

            lock (this._values)
            {
                // Same lookup as the type-and-key overload, using the registration's FromType and
                // Key.
                return _values.TryGetValue(this.ToKey(registration.FromType, registration.Key), out value) ? value.Value : null;
            }
        }

        public void AddOrUpdate(IDependencyRegistration registration, object value)
        {
            lock (this._values)
            {
                string key = this.ToKey(registration.FromType, registration.Key);

                // A non-null value replaces the entry with a fresh ObjectInstance, so any Options
                // set on the old one are dropped; null removes the entry. For a missing key, null
                // is ignored.
                if (_values.ContainsKey(key))
                {
                    if (value != null)
                        _values[key] = new ObjectInstance(registration, value);
                    else
                        _values.Remove(key);
                }
                else
                {
                    if (value != null)
                        _values.Add(key, new ObjectInstance(registration, value));
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            // Only the explicit Dispose path disposes stored values, and the entries stay in the
            // dictionary afterwards.
            if (disposing)
            {
                lock (this._values)
                {
                    foreach (KeyValuePair<string, ObjectInstance> o in _values)
                        if ((null != o.Value) && (o.Value.Value is IDisposable))
                        {
                            (o.Value.Value as IDisposable).Dispose();
                        }
                }
            }

            Disposed = true;
        }

        #endregion

        #region IDependencyObject

        public class ObjectInstance : IDependencyObjectInstance
        {
            public object Value { get; private set; }
            public IDependencyRegistration Registration { get; private set; }
            public ObjectInstance(IDependencyRegistration registration, object value)
            {
                this.Registration = registration;
                this.Value = value;
            }

            #region IDependencyObjectInstance Members

            public DependencyObjectInstanceOptions Options { get; set; }

            #endregion
        }
        #endregion

        public IList<IDependencyObjectInstance> GetIInstances(FuncNet20<IDependencyObjectInstance, bool> predicate)
        {
            lock (this._values)
            {
                // Builds a new list under the lock; a null predicate returns every entry.
                return this._values
                           .Values
                           .Where((x) => predicate == null || predicate(x))
                           .Select((x) => (IDependencyObjectInstance)x).ToList();
            }
        }
    }
}
