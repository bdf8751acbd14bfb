using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Services.Platform
{
    /// <summary>
    /// Access rights passed to RegCreateKeyEx; KEY_WOW64_64KEY asks for the 64-bit view.
    /// </summary>
    [Flags]
    public enum RegistryAccessRights : uint
    {
        KEY_READ = 0x20019,
        KEY_WRITE = 0x20006,
        KEY_WOW64_64KEY = 0x0100,
    }

    public enum Win32ErrorCodes : uint
    {
        ERROR_SUCCESS = 0,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_ACCESS_DENIED = 5,
    }

    /// <summary>
    /// Registry handles of the 64-bit view. A handle stands for a key opened through
    /// RegistryKey.OpenBaseKey(hive, RegistryView.Registry64); the two predefined handles are the
    /// roots of HKLM and HKCU.
    /// </summary>
    public static class RegistryInterop
    {
        public static readonly UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
        public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        private static readonly Dictionary<UIntPtr, RegistryKey> _keys = new Dictionary<UIntPtr, RegistryKey>();
        private static uint _next = 0x1000;

        internal static RegistryKey GetKey(UIntPtr handle)
        {
            lock (_keys)
            {
                if (handle == HKEY_LOCAL_MACHINE)
                    return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (handle == HKEY_CURRENT_USER)
                    return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                RegistryKey key;
                return _keys.TryGetValue(handle, out key) ? key : null;
            }
        }

        internal static UIntPtr AddKey(RegistryKey key)
        {
            if (key == null) return UIntPtr.Zero;
            lock (_keys)
            {
                var handle = new UIntPtr(_next++);
                _keys[handle] = key;
                return handle;
            }
        }

        /// <summary>
        /// Creates or opens subKey under hKey for reading and writing; returns ERROR_SUCCESS and the
        /// new handle, or an error code and a zero handle.
        /// </summary>
        public static uint RegCreateKeyEx(UIntPtr hKey, string subKey, int reserved, string lpClass, int options, uint samDesired,
            UIntPtr lpSecurityAttributes, out UIntPtr phkResult, UIntPtr lpdwDisposition)
        {
            phkResult = UIntPtr.Zero;
            try
            {
                var root = GetKey(hKey);
                if (root == null) return (uint)Win32ErrorCodes.ERROR_FILE_NOT_FOUND;
                phkResult = AddKey(root.CreateSubKey(subKey));
                return phkResult == UIntPtr.Zero ? (uint)Win32ErrorCodes.ERROR_FILE_NOT_FOUND : (uint)Win32ErrorCodes.ERROR_SUCCESS;
            }
            catch (UnauthorizedAccessException)
            {
                return (uint)Win32ErrorCodes.ERROR_ACCESS_DENIED;
            }
        }
    }

    /// <summary>
    /// A key of the 64-bit registry view, reachable from a 32-bit process.
    /// </summary>
    public class X64RegistryKey
    {
        private readonly UIntPtr _handle;

        public X64RegistryKey(UIntPtr handle)
        {
            _handle = handle;
        }

        internal RegistryKey Key => RegistryInterop.GetKey(_handle);

        /// <summary>
        /// Opens an existing subkey; result is zero when it does not exist.
        /// </summary>
        public uint Open(string subKey, bool writable, out UIntPtr result)
        {
            result = UIntPtr.Zero;
            var key = Key;
            if (key == null) return (uint)Win32ErrorCodes.ERROR_FILE_NOT_FOUND;
            result = RegistryInterop.AddKey(key.OpenSubKey(subKey, writable));
            return result == UIntPtr.Zero ? (uint)Win32ErrorCodes.ERROR_FILE_NOT_FOUND : (uint)Win32ErrorCodes.ERROR_SUCCESS;
        }

        public string GetRegkeyValue(string name)
        {
            var value = Key?.GetValue(name);
            return value?.ToString();
        }

        public void SetRegKeyValue(string name, object value)
        {
            Key.SetValue(name, value);
        }

        public uint RegDeleteKeyEx(string subKey)
        {
            var key = Key;
            if (key == null || key.OpenSubKey(subKey) == null) return (uint)Win32ErrorCodes.ERROR_FILE_NOT_FOUND;
            key.DeleteSubKeyTree(subKey);
            return (uint)Win32ErrorCodes.ERROR_SUCCESS;
        }
    }
}
