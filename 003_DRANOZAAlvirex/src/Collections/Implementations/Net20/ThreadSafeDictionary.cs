/*
 * A Dictionary subclass that adds concurrent-style operations, each guarded by one private lock. A
 * single protected helper does every lookup, add and update under that lock and picks a path from
 * the factories it is given. The public methods differ only in which factories they pass and how
 * they read the helper's result. Removal takes the same lock directly. Inherited members not
 * redeclared here, such as the indexer, do not take this lock.
 */
using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Collections.Implementations.Net20
{
    public class ThreadSafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>,IThreadSafeDictionary<TKey, TValue>
    {       
        /// <summary>
        /// Every method of this class holds this object while it touches the base dictionary.
        /// </summary>
        private Object _lock = new Object();

        /// <summary>
        /// Returns true when the key already existed, or when it was missing and addValueFactory
        /// stored a new value. It returns false only when the key is missing and no add factory is
        /// given. Factories run while the lock is held, so a slow factory blocks every other
        /// caller.
        /// </summary>
        protected bool TryGetOrAddOrUpdate(TKey key, out TValue value, FuncNet20<TKey, TValue> addValueFactory, FuncNet20<TKey, TValue, TValue> updateValueFactory)
        {
            bool result = false;
            value = default(TValue);
            lock (_lock)
            {
                if (base.TryGetValue(key,out value ))
                {
                    if (updateValueFactory != null)
                    {
                        value = updateValueFactory(key, value);
                        // Writes the updated value back; without this line the caller would get
                        // the new value but the stored one would stay unchanged.
                        base[key] = value;
                    }
                   
                    // An existing key counts as success even without an update factory, which is
                    // how TryGetValue and GetOrAdd read values.
                    result = true;
                }
                else
                {
                    if (addValueFactory != null)
                    {
                        value = addValueFactory(key);
                        base.Add(key, value);
                        result = true;
                    }
                }
            }
            return result;
        }

        public TValue AddOrUpdate(TKey key, FuncNet20<TKey, TValue> addValueFactory, FuncNet20<TKey, TValue, TValue> updateValueFactory)
        {
            if (addValueFactory == null)
                throw new ArgumentException(string.Format("addValueFactory is NULL."));
            if (updateValueFactory == null)
                throw new ArgumentException(string.Format("updateValueFactory is NULL."));


            TValue newValue;
            bool result = TryGetOrAddOrUpdate(key, out newValue, addValueFactory, updateValueFactory);
            if (!result )
            {
                throw new InvalidOperationException("AddOrUpdate faied.");
            }
            return newValue;
        }

        #region ThreadSafeDictionary apis
        public void Add(TKey key, TValue value)
        {
            TValue temp;
            // If the key is missing, the given value is stored. If it is present, the update
            // factory throws an InvalidOperationException that includes the key.
            this.TryGetOrAddOrUpdate(key, out temp, (x) => value, (x, y) => { throw new InvalidOperationException(string.Format("Key already exists. Key:{0}", key)); });
        }

        // NOTICE: Dangereus method. Because you may return diff value

        public TValue AddOrUpdate(TKey key, TValue addValue, FuncNet20<TKey, TValue, TValue> updateValueFactory)
        {
            return this.AddOrUpdate(key, (x) => addValue, updateValueFactory);
        }

        // NOTICE: convert function must return exact value [otherwise add and othe function h ave problem]

        public TValue GetOrAdd(TKey key, FuncNet20<TKey, TValue> valueFactory)
        {
            TValue temp;
            // This throws only when the key is missing and valueFactory is null; an existing value
            // is returned unchanged.
            if (!TryGetOrAddOrUpdate(key, out temp, valueFactory, null))
            {
                throw new InvalidOperationException(string.Format(""));
            }
            return temp;
        }
       

        // NOTICE: Dangereus method [mikone ghadat ro hatman paas bede]

        public TValue GetOrAdd(TKey key, TValue value)
        {
            return this.GetOrAdd(key, (x) => value);
        }

        public bool TryAdd(TKey key, TValue value)
        {
            bool added = false;
            TValue temp;
            // The helper returns true for an existing key too, so the flag is used instead. It is
            // set only when the add factory actually ran.
            this.TryGetOrAddOrUpdate(key, out temp, (x) => { added = true; return value; }, null);
            return added;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            // With both factories null, the helper is a plain lookup done under the lock.
            return this.TryGetOrAddOrUpdate(key, out value, null, null);
        }

        public bool TryRemove(TKey key, out TValue value)
        {
            bool result = false;
            value = default(TValue);

            lock (_lock)
            {
                if (base.TryGetValue(key, out value))
                {                   
                    // Reading and removing under one lock means no other method can change the
                    // entry in between.
                    base.Remove(key);
                    result = true;
                }
            }            
            return result;

        }

        #endregion

        public bool TryRemove(TKey key)
        {
            TValue temp;
            return TryRemove(key, out temp);
        }
    }
}
