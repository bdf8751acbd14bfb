using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Services.Platform
{
    /// <summary>
    /// Application-level registry access for the platform context; every path here is relative to
    /// the chosen hive and view.
    /// </summary>
    public interface IPlatformApplicationServices : IContextApplication<IPlatformServiceContext>
    {
        /// <summary>
        /// The caller owns the returned key and must dispose it, since IRegistryKey is IDisposable.
        /// </summary>
        IRegistryKey OpenRegistryKey(string name, bool writable, bool create, RegistryHive hive, RegistryViewNet20 view);

        /// <summary>
        /// Reads the value of key in current user root directory
        /// </summary>
        /// <typeparam name="T">Type of variable to get</typeparam>
        /// <param name="path">Relative path</param>
        /// <param name="name">Variable name</param>
        /// <param name="defaultValue">Default value of variable, if the path or variable name is not found</param>
        /// <param name="hive">Base hive to use</param>
        /// <returns>Value of variable</returns>
        T RegistryGetValue<T>(string path, string name, T defaultValue, RegistryHive hive = RegistryHive.CurrentUser,
            RegistryViewNet20 view = RegistryViewNet20.Default);

        /// <summary>
        /// Updates/Creates the variable in current user hive
        /// </summary>
        /// <typeparam name="T">Type of variable to create/update</typeparam>
        /// <param name="key">Relative path</param>
        /// <param name="name">Variable name</param>
        /// <param name="value">Value of variable</param>
        /// <param name="cteatePath">If true, it will create any parent keys if doesn't exist</param>
        /// <param name="hive">Base hive to use</param>
        bool RegistrySetValue<T>(string key, string name, T value, bool cteatePath = true,
            RegistryHive hive = RegistryHive.CurrentUser, RegistryViewNet20 view = RegistryViewNet20.Default);
    }
}
