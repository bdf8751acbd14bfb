using System;
using DRANOZA.Alvirex.Services.Platform;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Office
{
    /// <summary>
    /// The add-in key of one Office application (SOFTWARE\Microsoft\Office\&lt;app&gt;\Addins\Parnian.Connect)
    /// in HKCU or HKLM, opened either as a managed key or through the 64-bit view.
    /// </summary>
    public class AddinRegistryHelper : IAddinRegistryHelper, IDisposable
    {
        private RegistryKey _key;
        private X64RegistryKey _x64Key;

        public AddinRegistryHelper(RegistryKey key, X64RegistryKey x64Key, string path, bool currentUser, bool writeable)
        {
            _key = key;
            _x64Key = x64Key;
            Path = path;
            IsCurrentUser = currentUser;
            IsWritable = writeable;
        }

        public static AddinRegistryHelper Create(OfficeApplicationNames name, Bitness bitness, bool currentUser, bool writeable, bool create)
            => OfficeHelper.GetAddinRegisteryFacade(name, bitness, currentUser, writeable, create);

        private RegistryKey Key => _key ?? _x64Key?.Key;

        public bool IsWritable { get; private set; }
        public string Path { get; private set; }
        public bool IsCurrentUser { get; private set; }
        public bool IsOpen => Key != null;

        public object GetValue(string key) => Key?.GetValue(key);

        public T GetValue<T>(string key)
        {
            var value = GetValue(key);
            if (value == null) return default(T);
            if (typeof(T).IsEnum) return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public bool HasValue(string key) => GetValue(key) != null;

        public void SetValue(string name, object value)
        {
            if (value != null && value.GetType().IsEnum) value = Convert.ToInt32(value);
            Key.SetValue(name, value);
        }

        public bool TrySetValue<T>(string name, T value, bool throwIfFailed = false)
        {
            try
            {
                SetValue(name, value);
                return true;
            }
            catch
            {
                if (throwIfFailed) throw;
                return false;
            }
        }

        public string FriendlyName
        {
            get => GetValue<string>(ParnianOfficeResources.Constants.FRIENDLY_NAME);
            set => SetValue(ParnianOfficeResources.Constants.FRIENDLY_NAME, value);
        }
        public bool TrySetFriendlyName(string value) => TrySetValue(ParnianOfficeResources.Constants.FRIENDLY_NAME, value);

        public string Description
        {
            get => GetValue<string>(ParnianOfficeResources.Constants.DESCRIPTION);
            set => SetValue(ParnianOfficeResources.Constants.DESCRIPTION, value);
        }
        public bool TrySetDescription(string value) => TrySetValue(ParnianOfficeResources.Constants.DESCRIPTION, value);

        public AddinLoadBehaviour LoadBehavior
        {
            get => GetValue<AddinLoadBehaviour>(ParnianOfficeResources.Constants.LOAD_BEHAVIOR);
            set => SetValue(ParnianOfficeResources.Constants.LOAD_BEHAVIOR, value);
        }
        public bool TrySetLoadBehaviour(AddinLoadBehaviour value) => TrySetValue(ParnianOfficeResources.Constants.LOAD_BEHAVIOR, value);

        public AddinLoadBehaviour ForceLoadBehavior
        {
            get => GetValue<AddinLoadBehaviour>(ParnianOfficeResources.Constants.FORCE_LOAD_BEHAVIOR);
            set => SetValue(ParnianOfficeResources.Constants.FORCE_LOAD_BEHAVIOR, value);
        }
        public bool TrySetLoadForceBehaviour(AddinLoadBehaviour value) => TrySetValue(ParnianOfficeResources.Constants.FORCE_LOAD_BEHAVIOR, value);

        public bool HasLoadBehaviour => HasValue(ParnianOfficeResources.Constants.LOAD_BEHAVIOR);
        public bool HasForcedNehaviour => HasValue(ParnianOfficeResources.Constants.FORCE_LOAD_BEHAVIOR);

        /// <summary>
        /// Reopens the managed key so values written elsewhere are seen.
        /// </summary>
        public IAddinRegistryHelper Refresh()
        {
            if (_key != null)
            {
                var root = IsCurrentUser ? Registry.CurrentUser : Registry.LocalMachine;
                _key.Close();
                _key = root.OpenSubKey(Path, IsWritable);
            }
            return this;
        }

        public void Dispose()
        {
            _key?.Close();
            _key = null;
            _x64Key = null;
        }
    }
}
