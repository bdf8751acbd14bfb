/*
 * String-keyed object dictionary with typed helpers. GetValue and Remove take an optional key,
 * AddOrUpdate takes a factory delegate, and TryGetValue reports through an object out parameter.
 */
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Serialization.Implementations
{
    public interface TypedDictionary : IDictionary<string, object>
    {
        T GetValue<T>(string key = null);
        void AddOrUpdate<T>(T value, string key, System.FuncNet20<T> valueFunc);
        bool TryGetValue<T>(string key, out object result);
        void Remove<T>(string key = null);
    }
}
