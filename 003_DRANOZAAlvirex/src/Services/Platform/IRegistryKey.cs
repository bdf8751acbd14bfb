using System;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Services.Platform
{
    /// <summary>
    /// Values are in the order Default, Registry32, Registry64; Default leaves the choice of view
    /// to the platform.
    /// </summary>
    public enum RegistryViewNet20
    {
        Default = 0,
        Registry32 = 1,
        Registry64 = 2
    }

    /// <summary>
    /// Wraps a native key handle; Dispose or Close must be called to release it.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        /// <summary>
        /// Create an instance of registry key to remote OS hive
        /// </summary>
        IRegistryKey _init(string name, bool writable = false, bool create = false, RegistryHive hive = RegistryHive.CurrentUser, RegistryViewNet20 view = RegistryViewNet20.Default);

        /// <summary>
        /// Gets a value from registry, in Win7 it cannot handle types correctly
        /// </summary>
        String GetValue_Deprecated(String name);


        /// <summary>
        /// Gets a value from registry, this value is better and returns type of variable
        /// </summary>
        Object GetValue(String name);

        /// <summary>
        /// Sets a value to a key
        /// </summary>
        bool SetValue(String name, Object value);

        /// <summary>
        /// Lists all variable names in this path
        /// </summary>
        String[] GetValueNames();

        /// <summary>
        /// Lists all available sub-paths
        /// </summary>
        String[] GetSubKeyNames();

        /// <summary>
        /// With create set, a missing sub-path is created instead of failing.
        /// </summary>
        IRegistryKey OpenSubKey(String path, bool create);

        /// <summary>
        /// ReOpens the current registry key to be able to read/write opperations or udpate then
        /// </summary>
        IRegistryKey ReOpen(bool writeable);

        /// <summary>
        /// Releases the native handle; the key should not be used afterwards.
        /// </summary>
        void Close();

        /// <summary>
        /// Deletes a variable name/value from key
        /// </summary>
        bool DeleteValue(String name);

        /// <summary>
        /// Returns the native handle of RegKey _key
        /// </summary>
        UIntPtr Handle { get; }

        /// <summary>
        /// Returns the full path of registry sub-key
        /// </summary>
        String Path { get; }
    }
}
