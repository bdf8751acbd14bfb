using System;

namespace DRANOZA.Alvirex.Collections
{
    /// <summary>
    /// What Get does with the stored value and the constructor.
    /// </summary>
    public enum GetOperations
    {
        /// <summary>Stored value or the constructed one when none is stored (default with a constructor).</summary>
        GetOrCreate = 0,
        /// <summary>Stored value, else the constructed one without storing it.</summary>
        Get = 1,
        /// <summary>Always constructs and stores, replacing any stored value.</summary>
        Set = 2,
        /// <summary>Stored value, else the constructed one without storing it.</summary>
        GetOrConstructIfExists = 3
    }

    /// <summary>
    /// Settings of one Get call on a property bag.
    /// </summary>
    public class PropertyBagSetting<T>
    {
        public FuncNet20<T> Construtor { get; set; }
        public bool IsPersistable { get; set; }
        public GetOperations Operation { get; set; }
    }

    /// <summary>
    /// Values keyed by name; a null key stands for the full name of the value type.
    /// </summary>
    public interface IPropertyBag
    {
        T Get<T>(string key = null, Action<PropertyBagSetting<T>> setting = null);
        T GetOrAdd<T>(string key, FuncNet20<string, T> valueFactory);
        T GetFirst<T>(string key = null);
        void Update<T>(string key, T value);
        IPropertyBag Clone(Action<IPropertyBag> configure);
    }

    public interface IObjectCollection : IPropertyBag
    {
        void Add(string key, object value);
        void Add(string group, string key, object value);
    }

    public interface IThreadSafeDictionary<TKey, TValue>
    {
        TValue AddOrUpdate(TKey key, TValue addValue, FuncNet20<TKey, TValue, TValue> updateValueFactory);
        TValue GetOrAdd(TKey key, FuncNet20<TKey, TValue> valueFactory);
        bool TryAdd(TKey key, TValue value);
        bool TryGetValue(TKey key, out TValue value);
        bool TryRemove(TKey key, out TValue value);
    }
}
