/*
 * Helpers for finding types by reflection, converting loosely typed values and reading the
 * registry, plus a disposable base class. GetAllModuleClasses scans every loaded assembly:
 * GetAllInAssemvly calls TryGetTypes, which wraps GetLoadableTypes, and keeps the types that pass
 * IsModuleClass, which in turn relies on the Net20 IsAssignableFromEx.
 * GetOrAddSerializableValueFromDictionary fetches a value or creates it with a provider, converts
 * it through TryConvertWithJsonSupport, and writes any converted value back with AddOrUpdate. The
 * GNExtensions methods resolve contexts, utilities and loggers from global singletons instead of
 * from the receiver object.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Misc;
using System.Runtime.CompilerServices;

namespace DRANOZA.Alvirex.Extensions
{
    public static class GN_Library_Extensions
    {
        #region -> IUtilityLib <-


        /// <summary>
        /// Determines whether a value of the concrete type can be assigned to the interface type, open generic interfaces included.
        /// </summary>
        /// <param name="interfaceType">The interface type.</param>
        /// <param name="concreteType">The concrete type.</param>
        /// <returns>True if the concrete type is assignable to the interface type, otherwise false.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsAssignableFromEx(this Type interfaceType, Type concreteType)
        {
            // Hands off to the Net20 implementation, so both namespaces use one rule set for
            // generic interface definitions.
            return DRANOZA.Alvirex.Extensions.Net20.GN_Library_Extensions_Net20.IsAssignableFromEx(interfaceType, concreteType);
        }


        /// <summary>
        /// Determines whether this string ends with the search string, ignoring case.
        /// </summary>
        /// <param name="This"> the this string. </param>
        /// <param name="search"> the string to look for at the end of this. </param>
        /// <returns>
        ///  True if this string ends with the search string, otherwise False.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool CaseInsensitiveEndsWith(this string This, string search)
        {
            // Passes the comparison to the Lib20Utils instance resolved through ContextUtility.
            return ContextUtility<Lib20Utils, ILib20Context>.Instance.CaseInsensitiveEndsWith(This, search);
        }

        /// <summary>
        /// Returns the loadable types.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>IEnumerable{Type}.</returns>
        /// <exception cref="ArgumentNullException">assembly</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            try
            {
                // GetTypes throws ReflectionTypeLoadException when any type in the assembly fails
                // to load.
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The exception's Types array holds null for each type that failed to load.
                // Filtering those out keeps the types that did load, so a partly broken assembly
                // still yields a result. The sequence is lazy and is filtered when it is
                // enumerated.
                return e.Types.Where((System.Func<Type, bool>)(t => t != null));
            }
        }


        /// <summary>
        /// Sees only the assemblies loaded when it is called; assemblies loaded later are not
        /// scanned. Because it goes through TryGetTypes, an assembly whose types cannot be read
        /// adds nothing and throws nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<Type> GetAllModuleClasses()
        {
            var result = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                result.AddRange(GetAllInAssemvly(assembly));
            }
            return result;
        }
        /// <summary>
        /// Interfaces fail IsClass, and every generic class is excluded, open or closed. Abstract
        /// classes still pass, so callers that instantiate the result may need their own check.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsModuleClass(this Type This)
        {
            return This != null && This.IsClass && !This.IsGenericType && typeof(IModuleContext).IsAssignableFromEx(This);
        }
        /// <summary>
        /// A null assembly makes GetLoadableTypes throw ArgumentNullException, but TryGetTypes
        /// catches it, so the result is an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<Type> GetAllInAssemvly(Assembly assembly)
        {
            return assembly
                .TryGetTypes()
                .Where(x => x.IsModuleClass())
                .ToList();
        }

        /// <summary>
        /// Unlike GetAllModuleClasses, this calls GetLoadableTypes directly, so an exception other
        /// than ReflectionTypeLoadException reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<Type> QueryTypes(FuncNet20<Type, bool> predicate)
        {
            var result = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                result.AddRange(
                    assembly
                        .GetLoadableTypes()
                        .Where(x => predicate == null || predicate(x))
                );
            }
            return result;
        }


        /// <summary>
        /// Opens the hive through OpenRemoteBaseKey with an empty machine name, then the subkey. If
        /// the key is still missing and create is set, it tries to create it. Only after that does
        /// Throw decide between an exception and a null result. For example, create true, Throw
        /// false and a failed creation return null.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RegistryKey TryGetRegistryKey(this IUtilityExtension This, string path, bool writable, bool create = false, bool Throw = true, RegistryHive baseHive = RegistryHive.LocalMachine)
        {
            RegistryKey ret = null;
            try
            {
                // OpenSubKey returns null for a missing path, and the empty catch turns errors
                // such as access denial into the same null.
                ret = RegistryKey.OpenRemoteBaseKey(baseHive, "").OpenSubKey(path, writable);
            }
            catch { }
            if (ret == null && create)
            {

                try
                {
                    // CreateSubKey makes any missing intermediate keys and returns the existing
                    // key if it already exists; errors here are also swallowed.
                    ret = RegistryKey.OpenRemoteBaseKey(baseHive, "").OpenSubKey("", true).CreateSubKey(path);
                }
                catch { }
            }
            if (ret == null && Throw)
            {
                throw new InvalidProgramException(string.Format("Registry Key Not Found. Path: '{0}'", path));
            }
            return ret;
        }




        /// <summary>
        /// ToList runs the lazy filter from GetLoadableTypes inside the try, so enumeration errors
        /// are caught too. Any failure yields an empty list, never null.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<Type> TryGetTypes(this Assembly This)
        {
            var ret = new List<Type>();
            try
            {
                return This.GetLoadableTypes().ToList();
            }
            catch
            {

            }
            return ret;

        }

        #endregion -> IUtilityLib <-
    }
}
namespace DRANOZA.Alvirex.Extensions.Net20
{
    public static class GN_Library_Extensions_Net20
    {
        #region -> IUtilityLib <-


        /// <summary>
        /// Relies on the Guid constructor and treats any exception, including one for a null
        /// string, as a parse failure. For example, "abc" returns false with result left at
        /// Guid.Empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool GuidTryParse(string strGuid, out Guid result)
        {
            result = Guid.Empty;
            try
            {
                result = new Guid(strGuid);
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsGuid(string str)
        {
            return GuidTryParse(str, out Guid result);
        }
        /// <summary>
        /// Answers the same questions as TryConvertWithJsonSupport without converting anything. A
        /// null value fits classes and Nullable&lt;T&gt; but not interfaces, because IsClass is
        /// false for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsConvertibleTo(object value, Type desiredType)
        {
            if (desiredType == null) return false;
            if (value == null) return (desiredType.IsClass || Nullable.GetUnderlyingType(desiredType) != null);
            var srcType = value.GetType();
            if (desiredType.IsAssignableFrom(srcType)) return true;
            if (srcType == typeof(string) && (desiredType == typeof(Guid) || desiredType == typeof(Guid?)))
                return IsGuid((string)value);
            // Reports true for any long, whatever its size; the real conversion in
            // TryConvertWithJsonSupport can still throw for values outside the int range.
            if (srcType == typeof(long) && (desiredType == typeof(int) || desiredType == typeof(int?))) return true;
            // typeof(object).IsAssignableFrom holds for every type, so any JObject or JArray is
            // reported convertible even when deserializing it would fail.
            if (srcType == typeof(Newtonsoft.Json.Linq.JObject) && typeof(object).IsAssignableFrom(desiredType)) return true;
            if (srcType == typeof(Newtonsoft.Json.Linq.JArray) && typeof(object).IsAssignableFrom(desiredType)) return true;
            return false;
        }

        /// <summary>
        /// Locks on the dictionary instance, which only coordinates with other code that locks on
        /// that same object.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue val)
        {
            lock (dic)
            {
                if (dic.ContainsKey(key))
                    dic[key] = val;
                else
                    dic.Add(key, val);
            }
        }

        /// <summary>
        /// Rejects a null type and a blank key, then looks the key up and calls the provider on a
        /// miss. A non-null provider result is stored. A stored value that already fits valueType
        /// is returned unchanged; otherwise a converted value replaces the stored one, so later
        /// calls take the direct path. For example, a stored GUID string requested as Guid is
        /// parsed and the Guid is written back.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool GetOrAddSerializableValueFromDictionary(Dictionary<string, object> dictionary, string key, Type valueType, out object result, FuncNet20<object> valueProvider)
        {
            result = null;
            if (valueType == null) throw new ArgumentException(String.Format("Invalid Type. We need a valid non-NULL type in order to get a valid value from the dictionary."));
            // Keys made only of whitespace count as empty, so "  " throws ArgumentException.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(key.Trim())) throw new ArgumentException(String.Format("Invalid Key. We need a valid non-NULL key in order to get a value from dictionary."));
            if (!dictionary.TryGetValue(key, out result) && valueProvider != null)
            {
                result = valueProvider();
                // A null from the provider is not stored, so the provider runs again on the next
                // call for that key.
                if (result != null)
                    lock (dictionary) dictionary.Add(key, result);
            }
            if (result == null)
            {
                if (valueType.IsValueType || Nullable.GetUnderlyingType(valueType) != null)
                    return true;
                return false;
            }
            else
            {
                var src_type = result.GetType();
                if (valueType.IsAssignableFrom(src_type))
                {
                    return true;
                }
                else if (TryConvertWithJsonSupport(valueType, result, out result))
                {
                    dictionary.AddOrUpdate(key, result);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks run in this order: null, direct assignability, string to Guid or Guid?, long to
        /// int or int?, and finally JSON deserialization. A long bound for any other type reaches
        /// the JSON check and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryConvertWithJsonSupport(Type type, object src, out object result)
        {
            result = null;
            if (type == null) throw new InvalidOperationException("Type cannot be NULL.");
            if (src == null)
            {
                if (type.IsClass || Nullable.GetUnderlyingType(type) != null)
                    return true;
                return false;
            }
            var srcType = src.GetType();
            if (type.IsAssignableFrom(srcType)) { result = src; return true; }
            else if ((type == typeof(Guid) || type == typeof(Guid?)) && srcType == typeof(string))
            {
                if (GuidTryParse(src.ToString(), out Guid guid))
                {
                    result = guid;
                    return true;
                }
                return false;
            }
            else if (srcType == typeof(long))
            {
                if (type == typeof(int) || type == typeof(int?))
                {
                    // Convert.ToInt32 throws OverflowException for a long outside the int range,
                    // such as 3000000000. Nothing here catches it, so it reaches the caller.
                    result = Convert.ToInt32(src);
                    return true;
                }
            }
            if (srcType == typeof(Newtonsoft.Json.Linq.JObject) || srcType == typeof(Newtonsoft.Json.Linq.JArray))
            {
                try
                {
                    // Serializes the token back to JSON text and deserializes it into the
                    // requested type; any failure returns false with result null.
                    var obj = JsonConvert.DeserializeObject(src.ToString(), type);
                    result = obj;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Everything runs under a lock on the dictionary, factories included. An existing key is
        /// passed through updateValueFactory and written back, or left as it is when that factory
        /// is null. A missing key is added from addValueFactory. The method returns false only for
        /// a missing key with no add factory, and value is then default. Example: {"a":1} with
        /// update (k,v)=&gt;v+1 stores and returns 2.
        /// </summary>
        public static bool TryGetOrAddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> This, TKey key, out TValue value, FuncNet20<TKey, TValue> addValueFactory, FuncNet20<TKey, TValue, TValue> updateValueFactory)
        {
            var success = false;
            value = default;
            lock (This)
            {
                if (This.TryGetValue(key, out value))
                {
                    if (updateValueFactory != null)
                    {
                        value = updateValueFactory(key, value);
                        This[key] = value;
                    }
                    success = true;
                }
                else if (addValueFactory != null)
                {
                    value = addValueFactory(key);
                    This.Add(key, value);
                    success = true;
                }
            }
            return success;
        }

        public static bool IsAssignableFromEx(this Type interfaceType, Type concreteType)
        {
            if (concreteType == null || interfaceType == null)
                return false;
            if (interfaceType == concreteType)
                return true;
            if (!interfaceType.IsGenericType)
                return interfaceType.IsAssignableFrom(concreteType);
            // For an open definition such as IEnumerable<>, any closed form among concreteType's
            // interfaces matches, so List<int> returns true.
            if (interfaceType.IsGenericTypeDefinition)
                return concreteType.GetInterfaces()
                    .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == interfaceType)
                    .FirstOrDefault() != null;
            // A closed generic interfaceType only matches an identical interface of concreteType.
            // A closed generic class, such as List<int> tested against a subclass, finds no match
            // among the interfaces and returns false.
            return concreteType.GetInterfaces()
                .Where(x => x == interfaceType)
                .FirstOrDefault() != null;
        }

        #endregion -> IUtilityLib <-
    }
}
namespace DRANOZA
{
    /// <summary>
    /// Empty IObject implementation that gives the GNExtensions methods a receiver to hang off.
    /// </summary>
    internal class _Object : IObject
    {

    }
    public static class GNExtensions
    {
        /// <summary>
        /// Builds a new stateless instance on each access; the extension methods ignore which
        /// instance they get.
        /// </summary>
        public static IObject Object { [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return new _Object(); } }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IServiceContext GetContext(this IObject This)
        {
            // Returns the global current context whatever the receiver is.
            return GlobalContextNet20.Current;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T GetContext<T>(this IObject This)
            where T : IServiceContext
        {
            // Resolves the typed context from the global current context, not from the receiver.
            var context = GlobalContextNet20.Current.GetContext<T>(false, null);
            return context;
        }

        /// <summary>
        /// Gets the library context.
        /// </summary>
        /// <param name="This">The this.</param>
        /// <returns>ILib20Context.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILib20Context GetLibraryContext(this IObject This)
        {
            return This.GetContext<ILib20Context>();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILogger GetLogger(this Type This)
        {
            // The logger is requested from the GNLibInstance singleton and keyed by the given
            // type.
            var loggerr = GNLibInstance<GNLib20, IGNLibInstance>.GetLogger(This);
            return loggerr;
        }
        /// <summary>
        /// Gets the library utilities.
        /// </summary>
        /// <param name="This">The this.</param>
        /// <returns>Lib20Utils.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Lib20Utils GetUtils(this IObject This)
        {
            return This.GetLibraryContext().Utils;
        }
    }
}
namespace DRANOZA.Alvirex.Net20.Misc
{
    /// <summary>
    /// Base for all types that contain unmanaged resources.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        //FIELDS
        bool disposed;


        #region PROPERTIES


        /// <summary>
        /// Gets a value indicating whether the object was disposed.
        /// </summary>
        protected bool Disposed { get => disposed; private set => disposed = value; }


        #endregion


        #region PUBLIC METHODS

        //METHODS PUBLIC
        /// <summary>
        /// Disposes the object and performs cleanup operations, if it was not already disposed.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after the explicit call stops the finalizer from running
            // Dispose(false) again later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        #region PROTECTED METHODS

        /// <summary>
        /// Performs the disposal and clean-up operations.
        /// </summary>
        /// <param name="disposing">
        /// True if the method was called while the object is disposing.
        /// False if it was called from the destructor.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Overrides should release their own resources and then call this base, which only
            // sets the flag and does not itself check whether Disposed is already set.
            Disposed = true;
        }

        #endregion

        ~Disposable()
        {
            // Runs only for objects never disposed explicitly, because Dispose suppresses
            // finalization.
            Dispose(false);
        }
    }
}
