using System;
using System.Collections.Generic;
using System.Linq;
using DRANOZA.Alvirex.Extensions.Net20;
using Newtonsoft.Json;

namespace DRANOZA.Alvirex.Collections.Implementations.Net20
{
    /// <summary>
    /// Named values; values read back from JSON (JObject, long...) are converted to the asked type
    /// on first read. Keys marked persistable are the ones written by configuration Save.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ObjectCollection : IObjectCollection
    {
        [JsonProperty("Values", TypeNameHandling = TypeNameHandling.None)]
        Dictionary<string, object> _values = new Dictionary<string, object>();

        [JsonProperty("Persistable")]
        List<string> _persistable = new List<string>();

        static string ToKey<T>(string key)
        {
            return string.IsNullOrEmpty(key) ? typeof(T).FullName : key;
        }

        public T Get<T>(string key = null, Action<PropertyBagSetting<T>> setting = null)
        {
            var cfg = new PropertyBagSetting<T>();
            if (setting != null) setting(cfg);
            var k = ToKey<T>(key);
            lock (_values)
            {
                if (cfg.IsPersistable && !_persistable.Contains(k)) _persistable.Add(k);
                T found;
                bool exists = TryGet(k, out found);
                switch (cfg.Operation)
                {
                    case GetOperations.Set:
                        found = cfg.Construtor != null ? cfg.Construtor() : default(T);
                        _values[k] = found;
                        return found;
                    case GetOperations.Get:
                    case GetOperations.GetOrConstructIfExists:
                        return exists ? found : (cfg.Construtor != null ? cfg.Construtor() : default(T));
                    default:
                        if (exists) return found;
                        if (cfg.Construtor == null) return default(T);
                        found = cfg.Construtor();
                        if (found != null) _values[k] = found;
                        return found;
                }
            }
        }

        /// <summary>
        /// True when a value convertible to T is stored under the key; the converted value replaces
        /// the stored one.
        /// </summary>
        bool TryGet<T>(string key, out T value)
        {
            value = default(T);
            object raw;
            if (!_values.TryGetValue(key, out raw) || raw == null) return false;
            if (raw is T) { value = (T)raw; return true; }
            object converted;
            if (GN_Library_Extensions_Net20.TryConvertWithJsonSupport(typeof(T), raw, out converted) && converted is T)
            {
                _values[key] = converted;
                value = (T)converted;
                return true;
            }
            return false;
        }

        public T GetOrAdd<T>(string key, FuncNet20<string, T> valueFactory)
        {
            var k = ToKey<T>(key);
            lock (_values)
            {
                T found;
                if (TryGet(k, out found)) return found;
                found = valueFactory(k);
                _values[k] = found;
                return found;
            }
        }

        /// <summary>
        /// With a key, the value under it; without, the first value of type T.
        /// </summary>
        public T GetFirst<T>(string key = null)
        {
            lock (_values)
            {
                T found;
                if (!string.IsNullOrEmpty(key))
                    return TryGet(key, out found) ? found : default(T);
                if (TryGet(typeof(T).FullName, out found)) return found;
                var first = _values.Values.OfType<T>().FirstOrDefault();
                return first;
            }
        }

        public void Update<T>(string key, T value)
        {
            lock (_values)
                _values[ToKey<T>(key)] = value;
        }

        public void Add(string key, object value)
        {
            lock (_values)
                _values[key] = value;
        }

        public void Add(string group, string key, object value)
        {
            Add(string.IsNullOrEmpty(group) ? key : group + "." + key, value);
        }

        /// <summary>
        /// Shallow copy: the new collection holds the same value objects.
        /// </summary>
        public IPropertyBag Clone(Action<IPropertyBag> configure)
        {
            var result = new ObjectCollection();
            lock (_values)
            {
                foreach (var item in _values) result._values[item.Key] = item.Value;
                result._persistable.AddRange(_persistable);
            }
            if (configure != null) configure(result);
            return result;
        }

        /// <summary>
        /// The persistable entries as JSON; on reading back they are converted to the type asked for.
        /// </summary>
        internal string ToJson()
        {
            Dictionary<string, object> values;
            lock (_values)
                values = _values.Where(x => _persistable.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);
            return JsonConvert.SerializeObject(values, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }

        internal void LoadJson(string json)
        {
            if (string.IsNullOrEmpty(json)) return;
            var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
            if (values == null) return;
            lock (_values)
                foreach (var item in values)
                {
                    _values[item.Key] = item.Value;
                    if (!_persistable.Contains(item.Key)) _persistable.Add(item.Key);
                }
        }
    }
}
