/*
 * Registry access in two forms. One returns a raw RegistryKey, defaults to LocalMachine and has
 * flags for writing, creating and throwing. The other opens a wrapped IRegistryKey with an
 * explicit hive and view.
 */
using DRANOZA.Alvirex.Services.Platform;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Services
{
    public interface IPlatformRegistryKeyServices
    {
        RegistryKey TryGetRegistryKey(string path, bool writable, bool create = false, bool Throw = true, RegistryHive baseHive = RegistryHive.LocalMachine);

        IRegistryKey OpenRegistryKey(string name, bool writable, bool create, RegistryHive hive, RegistryViewNet20 view);
    }
}
