/*
 * Generic value store: get-or-add with a factory delegate, plus typed get, set, remove and
 * presence checks, where the key is optional on get and set.
 */
using System;
namespace DRANOZA.Alvirex.Misc
{
    public interface IPropertyBag_Deprecated
    {
        T GetOrAdd<T>(string key, FuncNet20<T> valueFunc);
        T GetValue<T>(string key = null);
        void SetValue<T>(T value, string key = null);
        void RemoveValue<T>(string key);
        bool HasValue<T>(string key);
    }
}
