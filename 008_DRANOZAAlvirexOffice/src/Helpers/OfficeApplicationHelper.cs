/*
 * Manages how one Office application loads the Alvirex add-in, using registry values under
 * HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER. Name, Version and Bitness, set through Initialize,
 * decide the path to the install root, the Resiliency key and the add-in registry helpers. The two
 * helpers are cached in fields and rebuilt on request. EnableAddin, DisableAddin and CheckHealth
 * first require IsInstalled, then refresh both helpers with creation allowed before they read or
 * write LoadBehavior and ForceLoadBehavior. CheckHealth also repairs COM registration, the
 * Resiliency DisabledItems list and the DoNotDisableAddinList entry. Failures are caught and
 * logged, and reach the caller only as false or a Broken status.
 */
using System;
using System.IO;
using DRANOZA.Alvirex.Exceptions;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Services.Platform;
using Microsoft.Win32;
using static DRANOZA.Alvirex.Office.ParnianOfficeExtensions;
namespace DRANOZA.Alvirex.Office.Helpers
{
    public class OfficeApplicationHelper : Net20.Misc.Disposable, IOfficeApplicationHelper, IHealthServiceMethod
    {

        /// <summary>
        /// One static logger shared by every instance; all catch blocks below report through it
        /// instead of rethrowing.
        /// </summary>
        protected static ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(OfficeApplicationHelper));
        #region Fields
        /// <summary>
        /// Lazily filled by the registry getters, replaced when a refresh is requested, and
        /// released in Dispose.
        /// </summary>
        private AddinRegistryHelper _CurrentUser, _LocalMachine;
        /// <summary>
        /// Cached result of the install-root lookup; a null result is not kept, so a missing
        /// install is queried again on each call.
        /// </summary>
        private string _installationPath;
        #endregion

        /// <summary>
        /// Releases both cached registry helpers only on explicit disposal, and only once, since
        /// the Disposed flag is checked first; the fields are nulled so a later getter call would
        /// build fresh helpers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed && disposing)
            {
                if (_CurrentUser != null) _CurrentUser.Dispose();
                if (_LocalMachine != null) _LocalMachine.Dispose();
                _CurrentUser = null;
                _LocalMachine = null;
            }
            base.Dispose(disposing);
        }

        #region Properties
        /// <summary>
        /// Gets HKEY_CURRENT_USER Registry Settings for the current Add-in
        /// </summary>
        public AddinRegistryHelper GetCurrentUserRegistrySettings(bool refresh = false, bool create = false)
        {
            // The cached helper is reused while it is open; a closed or missing helper, or refresh
            // = true, causes a rebuild.
            if (_CurrentUser == null || !_CurrentUser.IsOpen || refresh)
            {
                _CurrentUser = AddinRegistryHelper.Create(Name, Bitness, true, true, create);
                if (_CurrentUser == null || !_CurrentUser.IsOpen)
                    _CurrentUser = AddinRegistryHelper.Create(Name, Bitness, true, false, create);
            }
            return _CurrentUser;
        }


        /// <summary>
        /// Gets HKEY_LOCAL_MACHINE Registry Settings for the current Add-in
        /// </summary>
        public AddinRegistryHelper GetLocalMachineRegistrySettings(bool refresh = false, bool create = false)
        {
            // Same lazy rebuild as the HKEY_CURRENT_USER getter: reuse while open, otherwise try
            // with the fourth argument true, then with false.
            if (_LocalMachine == null || !_LocalMachine.IsOpen || refresh)
            {
                _LocalMachine = AddinRegistryHelper.Create(Name, Bitness, false, true, create);
                if (_LocalMachine == null || !_LocalMachine.IsOpen)
                    _LocalMachine = AddinRegistryHelper.Create(Name, Bitness, false, false, create);
            }
            return _LocalMachine;
        }

        /// <summary>
        /// Never refreshes and never creates; code that needs current values calls the getter with
        /// refresh first, as CheckHealth, EnableAddin and IsAddinEnabled do.
        /// </summary>
        public AddinRegistryHelper CurrentUser => GetCurrentUserRegistrySettings(false, false);

        public AddinRegistryHelper LocalMachine => GetLocalMachineRegistrySettings(false, false);

        /// <summary>
        /// Writable, but changing it does not clear the cached helpers or install path, so callers
        /// must pass refresh afterwards to see registry data for the new name.
        /// </summary>
        public OfficeApplicationNames Name { get; set; }

        public Bitness Bitness { get; private set; }

        public OfficeApplicationVersions Version { get; private set; }

        /// <summary>
        /// Maps the version to the registry folder used in the Resiliency path. For example,
        /// Office2013 gives "15.0", so that path becomes
        /// SOFTWARE\Microsoft\Office\15.0\{Name}\Resiliency. Unknown and any unlisted version fall
        /// back to "12.0".
        /// </summary>
        public string VersionCode
        {
            get
            {
                switch (Version)
                {

                    case OfficeApplicationVersions.Office2016:
                        return "16.0";
                    case OfficeApplicationVersions.Office2013:
                        return "15.0";
                    case OfficeApplicationVersions.Office2010:
                        return "14.0";
                    case OfficeApplicationVersions.Office2007:
                        return "12.0";
                    default:
                        return "12.0";
                }
            }
        }

        #endregion

        #region Constructors


        /// <summary>
        /// Starts with Unknown name and version and X86 bitness; Initialize must be called with
        /// real values before registry lookups mean anything.
        /// </summary>
        public OfficeApplicationHelper()
        {
            Initialize(OfficeApplicationNames.Unknown,
                        OfficeApplicationVersions.Unknown, Bitness.X86);
        }

        public OfficeApplicationHelper(OfficeApplicationNames name,
                                        OfficeApplicationVersions version, Bitness bitness)
        {
            Initialize(name, version, bitness);
        }
        #endregion

        #region Methods

        /// <summary>
        ///  Internal Initialization
        /// </summary>
        /// <param name="name"></param>
        /// <param name="version"></param>
        /// <param name="bitness"></param>
        public IOfficeApplicationHelper Initialize(OfficeApplicationNames name,
                                        OfficeApplicationVersions version,
                                        Bitness bitness)
        {
            // Only sets the three properties and returns this for chaining; cached helpers and the
            // install path are left as they are.
            this.Name = name;
            this.Version = version;
            this.Bitness = bitness;
            return this;
        }

        public string GetInstallationPath(bool refresh = false)
        {
            // Queries the registry on the first call, when the cache is still null, or when
            // refresh is set; afterwards the cached string is returned.
            if (_installationPath == null || refresh)
            {
                _installationPath = GetOfficeApplicationInstallationPath(this.Name, this.Version, Bitness);
            }
            return _installationPath;
        }

        /// <summary>
        /// Requires both a non-empty registry path and an existing directory. The second
        /// GetInstallationPath call reads the cache when the first found a path.
        /// </summary>
        public bool IsInstalled => !string.IsNullOrEmpty(this.GetInstallationPath()) && System.IO.Directory.Exists(this.GetInstallationPath());

        public static string GetOfficeApplicationInstallationPath(OfficeApplicationNames application,
                                    OfficeApplicationVersions version, Bitness bitbess)
        {
            // Stays null if the key or value is absent or any registry call throws, because both
            // branches swallow exceptions.
            string temp = null;

            IUtilityService p = GlobalInsance.Default.LibraryServices.GetUtility();
            // Is64Env is true only for a 64-bit process on 64-bit Windows looking for a target
            // that is not X64; the key is then built under Wow6432Node.
            bool Is64Env = p.IsWindows64() && p.IsCurrentProcess64() && !(bitbess == Bitness.X64);
            // The folder number comes from the enum's integer value plus ".0", not from
            // VersionCode. An enum value of 15 yields
            // SOFTWARE\Microsoft\Office\15.0\{application}\InstallRoot, and the "Path" value is
            // read from it.
            var key = string.Format(@"SOFTWARE\{0}Microsoft\Office\{1}.0\{2}\InstallRoot",
                                                Is64Env ? "Wow6432Node\\" : "",
                                                ((int)version).ToString(), application.ToString());

            // A 32-bit process on 64-bit Windows that targets X64 cannot see the native view
            // through Microsoft.Win32.Registry, so the key is opened through X64RegistryKey,
            // starting from the raw HKEY_LOCAL_MACHINE handle.
            if (p.IsWindows64() && !p.IsCurrentProcess64() && bitbess == Bitness.X64)
            {
                try
                {
                    X64RegistryKey withStruct = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                    withStruct.Open(key, false, out UIntPtr myValue);
                    // The handle returned by Open is wrapped in a second X64RegistryKey so that
                    // the Path value can be read from the opened subkey.
                    X64RegistryKey RK = new X64RegistryKey(myValue);
                    temp = RK.GetRegkeyValue("Path");
                }
                catch
                {
                    //ignore
                }
            }
            else
            {
                try
                {
                    // All other cases use the managed registry API, whose view matches the current
                    // process bitness; a missing key gives null rather than an exception.
                    Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, false);
                    temp = RK == null ? null : (string)RK.GetValue("Path");
                }
                catch
                {
                    //ignore
                }
            }

            return temp;
        }

        #endregion

        /// <summary>
        /// The explicit interface members forward to the public ones, so callers through
        /// IOfficeApplicationHelper share the same cached helpers.
        /// </summary>
        IAddinRegistryHelper IOfficeApplicationHelper.CurrentUser => CurrentUser;

        IAddinRegistryHelper IOfficeApplicationHelper.LocalMachine => LocalMachine;

        IAddinRegistryHelper IOfficeApplicationHelper.GetCurrentUserRegistrySettings(bool refresh, bool create)
        {
            return GetCurrentUserRegistrySettings(refresh, create);
        }

        IAddinRegistryHelper IOfficeApplicationHelper.GetLocalMachineRegistrySettings(bool refresh, bool create)
        {
            return GetLocalMachineRegistrySettings(refresh, create);
        }

        #region Health Service related


        /// <summary>
        /// Built from VersionCode and Name, and always under HKEY_CURRENT_USER, because both
        /// resiliency checks open it with RegistryHive.CurrentUser.
        /// </summary>
        private string GetResiliencyRegistryKeyPath()
        {
            return $@"SOFTWARE\Microsoft\Office\{VersionCode}\{Name}\Resiliency";
        }

        /// <summary>
        /// Returns true when any value in DisabledItems matches. With tryFix, it deletes the
        /// matching values and returns the result of a read-only recheck, so true then means the
        /// add-in is still listed.
        /// </summary>
        public bool IsAlvirexAddinDisabledViaResiliencyRegistryKey(bool tryFix = false)
        {
            bool temp = false;

            string path = GetResiliencyRegistryKeyPath() + @"\DisabledItems";

            try
            {
                // The key is opened with tryFix as the second argument; the using block disposes
                // it even when an exception is thrown.
                using (IRegistryKey regKey = GNLibInstance<GNLib20, IGNLibInstance>.Context.ApplicationServices.Platform
                            .OpenRegistryKey(path, tryFix, false, Microsoft.Win32.RegistryHive.CurrentUser, RegistryViewNet20.Default))
                {
                    // A zero handle counts as failure; the throw lands in the catch below, so the
                    // result stays false and a warning is logged.
                    if (regKey.Handle == UIntPtr.Zero) throw new Exception($"Failed to open registry key. Path: {path}");
                    // A null list of names is treated as empty, so a key with no values reports
                    // not disabled.
                    string[] valueNames = regKey.GetValueNames() ?? new string[0];
                    for (int i = 0; i < valueNames.Length; i++)
                    {
                        // A value starts out as a match; only byte-array values can be cleared by
                        // the text check, so values of other types, and blobs whose decoding
                        // throws, count as matches.
                        bool match = true;
                        var val = regKey.GetValue(valueNames[i]);
                        if (val != null && val.GetType() == typeof(byte[]))
                        {
                            try
                            {
                                string StringValue = System.Text.Encoding.UTF8.GetString((byte[])val);
                                // Removing NUL characters lets ASCII text stored as UTF-16 inside
                                // the blob match after a UTF-8 decode. For example, bytes 61 00 6C
                                // 00 decode to "a\0l\0", which becomes "al".
                                match = StringValue.Replace("\0", "").ToLowerInvariant().Contains("alvirex");
                            }
                            catch
                            {
                                //ignore
                            }
                        }

                        // The result is an OR over all values, so a single match anywhere makes it
                        // true.
                        temp |= match;
                        if (match && tryFix)
                        {
                             // Deleting during the loop is safe because valueNames is an array
                             // snapshot taken before the loop.
                             regKey.DeleteValue(valueNames[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.WarnFormat("An error occured while trying to check if Alvirex Add-in is disabled. Registry Path: '{0}', Err: '{1}' ", path, e.Message);
            }
            // The recheck passes false, so it never deletes and never recurses further; it reports
            // the state left after deletion.
            if (tryFix)
                temp = IsAlvirexAddinDisabledViaResiliencyRegistryKey(false);

            return temp;
        }

        /// <summary>
        /// True only when DoNotDisableAddinList holds an int value of 1 named alvirex.connect. With
        /// trySet, the key is opened with both flags set, the value is written if needed, and a
        /// read-only recheck gives the result.
        /// </summary>
        public bool IsAlvirexIsSetAsDoNotDisableInResiliencyKey(bool trySet = false)
        {
            bool temp = false;
            string path = GetResiliencyRegistryKeyPath() + @"\DoNotDisableAddinList";
            try
            {
                using (IRegistryKey regKey = GNLibInstance<GNLib20, IGNLibInstance>.Context.ApplicationServices.Platform
                                                .OpenRegistryKey(path, trySet, trySet, Microsoft.Win32.RegistryHive.CurrentUser, RegistryViewNet20.Default))
                {
                    // The null-conditional guards against a null key; a missing value gives null
                    // and so false.
                    object val = regKey?.GetValue("alvirex.connect");
                    // Only an int of exactly 1 counts; a string "1" or any other number leaves
                    // temp false and, with trySet, triggers a write.
                    temp = val != null && val.GetType() == typeof(int) && ((int)val) == 1;

                    if (!temp && regKey != null && trySet)
                    {
                        regKey.SetValue("Alvirex.Connect", 1);
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("An error occured while trying to fix 'DoNotDisableAddinList' issue. Registry Path: {0}, Error: {1}", path, e.Message);
            }
            // As in the DisabledItems check, the recheck passes false, so it only reads, and the
            // result reflects what the write actually achieved.
            if (trySet)
                temp = IsAlvirexIsSetAsDoNotDisableInResiliencyKey(false);

            return temp;
        }

        /// <summary>
        /// Runs both resiliency checks in repair mode, so calling it can delete DisabledItems
        /// values and write the DoNotDisableAddinList entry.
        /// </summary>
        public void Test()
        {
            bool IsAlvirexAddinDisabledViaResiliencyRegistryKeyResult = IsAlvirexAddinDisabledViaResiliencyRegistryKey(true);
            bool IsAlvirexIsSetAsDoNotDisableInResiliencyKeyResult = IsAlvirexIsSetAsDoNotDisableInResiliencyKey(true);
        }

        public ResultWIthStatus<HealthStatus> CheckHealth()
        {
            // Stays NotDetermined when the application is not installed, when neither scope forces
            // automatic loading, or when only HKEY_CURRENT_USER forces it without an exception.
            ResultWIthStatus<HealthStatus> temp = new ResultWIthStatus<HealthStatus>(HealthStatus.NotDetermined);

            var UT = ServiceContextBase<ParnianOfficeContext, IParnianOfficeContext>.Instance.Utils;
            var LIB = ServiceContextBase<ParnianOfficeContext, IParnianOfficeContext>.Instance.GetParnianContext();

            bool returnonsuccess = false;
            try
            {
                if (IsInstalled)
                {
                    // Both helpers are rebuilt with creation allowed, so the checks below see
                    // current values and keys that can be written.
                    GetLocalMachineRegistrySettings(true, true);
                    GetCurrentUserRegistrySettings(true, true);


                    bool ForceLoadBehaviourIsSet = LocalMachine.ForceLoadBehavior == AddinLoadBehaviour.LoadAtStartUpAutomatically ||
                         CurrentUser.ForceLoadBehavior == AddinLoadBehaviour.LoadAtStartUpAutomatically;

                    if (ForceLoadBehaviourIsSet)
                    {
                        if (LocalMachine.ForceLoadBehavior == AddinLoadBehaviour.LoadAtStartUpAutomatically)
                        {
                            // The HKEY_LOCAL_MACHINE branch asks for COM registration with false,
                            // registers if it is missing, and throws if a second check still
                            // fails; the throw ends the method with a Broken status.
                            if (!UT.IsParnianComAddinRegistered(false))
                            {
                                UT.RegisterParnianCommAddin(false);
                            }

                            if (!UT.IsParnianComAddinRegistered(false))
                            {
                                throw ExceptionBase.Create(ParnianOfficeResources.Constants.Exceptions.ERR_PARNIAN_ADDIN_REGISTERATION_FAILED,
                                                 $"Failed to register 'Alvirex Addin Com Server' in LocalMachine. " +
                                                 $"This is crucial to register this, otherwise the target Application cannot correctly load 'Alvirex Addin' " +
                                                 $"This may be due to lack of sufficient privilidges for current process. " +
                                                 $"Please check privilidegs of the account under which this process is running.");
                            }
                            // Copies ForceLoadBehavior into LoadBehavior when they differ, and
                            // throws if the write fails; a successful write is logged and a FIXED
                            // notification is sent.
                            if (LocalMachine.LoadBehavior != LocalMachine.ForceLoadBehavior)
                            {
                                if (!LocalMachine.TrySetLoadBehaviour(LocalMachine.ForceLoadBehavior))
                                {
                                    throw ExceptionBase.Create(ParnianOfficeResources.Constants.Exceptions.ERR_LOADBEHAVIOUR,
                                       "Failed to update 'LoadBehavior' registry value in LocalMachine. " +
                                       "This is crucial to set this value, otherwise the target Application will not load 'Alvirex Addin'. " +
                                       "This usually happens when the current process does not have sufficient privilidges. " +
                                       "Please check the privilidges of the account under which this processs is running. ");
                                }

                                log.InfoFormat("'LoadBehavior' Successfully Upadted to Value: '{0} ({1})'. " +
                                  "The value was different from the 'ForceLoadBehavior' in registry path: '{2}', for Application {3}", (int)LocalMachine.LoadBehavior, LocalMachine.LoadBehavior.ToString(), LocalMachine.Path, Name);
                                LIB.ApplicationServices.SendNotification("FIXED", "LoadBehavior Fixed.");
                            }

                            // The status is recomputed after the repairs: NotBroken only if COM
                            // registration holds and the two values now match, otherwise Broken.
                            temp = UT.IsParnianComAddinRegistered(false) && LocalMachine.LoadBehavior == LocalMachine.ForceLoadBehavior ?
                                new ResultWIthStatus<HealthStatus>(HealthStatus.NotBroken) : new ResultWIthStatus<HealthStatus>(HealthStatus.Broken);

                            returnonsuccess = true;
                        }

                        #region Ensure COM Registration

                        // When HKEY_CURRENT_USER has a LoadBehavior but no forced value, the
                        // HKEY_LOCAL_MACHINE ForceLoadBehavior is copied down, so the check after
                        // this block sees the machine setting.
                        if (CurrentUser.HasLoadBehaviour && !CurrentUser.HasForcedNehaviour)
                        {
                            if (!CurrentUser.TrySetLoadForceBehaviour(LocalMachine.ForceLoadBehavior))
                            {
                                throw new InvalidProgramException(string.Format("Failed to Set 'ForceLoadBehaviour' registry for 'CurrenUser'. Path: {0}", CurrentUser.Path));
                            }
                        }
                        //If Explicitly said to be forced to start automatically, then perform all operations
                        //regardless of what the current value is 
                        if (CurrentUser.ForceLoadBehavior == AddinLoadBehaviour.LoadAtStartUpAutomatically)
                        {
                            //Just in case it is nor registered, register it
                            if (!UT.IsParnianComAddinRegistered(true))
                            {
                                // This second registration call passes true, in contrast with
                                // false in the HKEY_LOCAL_MACHINE branch.
                                UT.RegisterParnianCommAddin(true);
                            }

                            //Check if was successful
                            if (!UT.IsParnianComAddinRegistered(true))
                            {
                                throw ExceptionBase.Create(ParnianOfficeResources.Constants.Exceptions.ERR_PARNIAN_ADDIN_REGISTERATION_FAILED,
                                                 $"Failed to register 'Alvirex Addin Com Server' in CurrentUser. " +
                                                 $"This is crucial to register this, otherwise " +
                                                 $"the target Application cannot correctly load 'Alvirex Addin' " +
                                                 $"This may be due to lack of sufficient privilidges for current process. " +
                                                 $"Please check privilidegs of the account under which this process is running.");
                            }

                            //Just in case LoadBehavior value has been changed, restore it.
                            if (CurrentUser.HasLoadBehaviour && CurrentUser.LoadBehavior != CurrentUser.ForceLoadBehavior)
                            {
                                // The value written is the HKCU ForceLoadBehavior.
                                if (!CurrentUser.TrySetLoadBehaviour(CurrentUser.ForceLoadBehavior))
                                {
                                    throw ExceptionBase.Create(ParnianOfficeResources.Constants.Exceptions.ERR_LOADBEHAVIOUR,
                                       "Failed to update 'LoadBehavior' registry value in LocalMachine. " +
                                       "This is crucial to set this value, otherwise the target Application will not load 'Alvirex Addin'. " +
                                       "This usually happens when the current process does not have sufficient privilidges. " +
                                       "Please check the privilidges of the account under which this processs is running. ");
                                }


                                log.InfoFormat("'LoadBehavior' Successfully Upadted to Value: '{0} ({1})'. " +
                                   "The value was different from the 'ForceLoadBehavior' in registry path: '{2}', for Application {3}",
                                   (int)CurrentUser.LoadBehavior, CurrentUser.LoadBehavior.ToString(), CurrentUser.Path, Name);
                                LIB.ApplicationServices.SendNotification("FIXED", "LoadBehavior Fixed.");
                            }


                            // The repair variant returns the state after its deletions, so true
                            // here means matching DisabledItems entries are still present; this is
                            // logged and reported, and the health status is left as it is.
                            if (IsAlvirexAddinDisabledViaResiliencyRegistryKey(true))
                            {
                                log.ErrorFormat("Alvirex has been DISABLED and we failed to fix this issue. " +
                                    "Probably current user does not have reauired privilidges to change the corresponding registry values. " +
                                    "User shoulf manually remove 'Alvirex' addin from the list of 'Disabled Addins'. Office Application :{0}", Name.ToString());
                                LIB.ApplicationServices.SendNotification("Error", "Failed to enable the disabled addin.");
                            }

                            // A failure to set the do-not-disable entry is only logged; the health
                            // status does not change.
                            if (!IsAlvirexIsSetAsDoNotDisableInResiliencyKey(true))
                            {
                                log.ErrorFormat("Failed to add 'Alvirex' to 'Do Not Disable List' for application: {0} ",
                                    Name);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // Logs the HKEY_LOCAL_MACHINE LoadBehavior value, not ForceLoadBehavior,
                        // and the method returns NotDetermined.
                        log.WarnFormat("'Alvirex Addin' will not be loaded in this application. " +
                            "This has been infered from 'ForceLoadBehavior' registry value. " +
                            "This value, is set through alvirex configuration and should be (3) for automatic loading. " +
                            "Current value is : '{0}'.", (int)LocalMachine.LoadBehavior);
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("An error occured while trying to execute 'OfficeApplicationHelper Health Service'. App: {0}, Error: {1}", Name, e.Message);
                // Any exception from the checks or repairs, including the thrown registration and
                // LoadBehavior failures, becomes a Broken status that carries the message and the
                // exception.
                temp = new ResultWIthStatus<HealthStatus>(HealthStatus.Broken, e.Message, e);
            }

            return temp;
        }

        /// <summary>
        /// Enable the Alvirex Addin
        /// </summary>
        /// <returns></returns>
        public bool EnableAddin()
        {
            bool temp = false;

            try
            {
                // The throw is caught below, so an application that is not installed gives false
                // plus an error log entry.
                if (!IsInstalled) throw new InvalidOperationException(
                    $"Not Installed. It is not possible to 'Enable' parian in an office application that is 'NOT INSTALLED'. Application: {this}");

                GetLocalMachineRegistrySettings(true, true);
                GetCurrentUserRegistrySettings(true, true);


                // Each of the four values is written only when it differs from automatic startup,
                // in the order machine Force, machine Load, user Force, user Load. The first
                // failed write throws, and values already written stay changed.
                if (LocalMachine.ForceLoadBehavior != AddinLoadBehaviour.LoadAtStartUpAutomatically &&
                     !LocalMachine.TrySetLoadForceBehaviour(AddinLoadBehaviour.LoadAtStartUpAutomatically))
                {
                    throw new Exception(string.Format("Failure. Failed to set 'ForceLoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'", LocalMachine.Path));
                }

                if (LocalMachine.LoadBehavior != AddinLoadBehaviour.LoadAtStartUpAutomatically &&
                    !LocalMachine.TrySetLoadBehaviour(AddinLoadBehaviour.LoadAtStartUpAutomatically))
                {
                    throw new Exception(string.Format("Failure. Failed to set 'LoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'", LocalMachine.Path));
                }

                if (CurrentUser.ForceLoadBehavior != AddinLoadBehaviour.LoadAtStartUpAutomatically &&
                    !CurrentUser.TrySetLoadForceBehaviour(AddinLoadBehaviour.LoadAtStartUpAutomatically))
                {
                    throw new Exception(string.Format("Failure. Failed to set 'ForceLoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'", CurrentUser.Path));
                }

                if (CurrentUser.LoadBehavior != AddinLoadBehaviour.LoadAtStartUpAutomatically &&
                    !CurrentUser.TrySetLoadBehaviour(AddinLoadBehaviour.LoadAtStartUpAutomatically))
                {
                    throw new Exception(string.Format("Failure. Failed to set 'LoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'", CurrentUser.Path));
                }

                // The result comes from a fresh read through IsAddinEnabled rather than from the
                // writes, so it reflects what the registry now holds.
                temp = this.IsAddinEnabled();

                if (temp) log.InfoFormat("'Alvirex Addin' Successfully Enabled in this Application. " +
                    "Name: '{0}', LocalMachine: [LoadBehavior: '{1}',ForceLoadBehavior: '{2}'], " +
                    "CurrentUser:[LoadBehavior: '{3}', ForceLoadBehavior:'{4}'] ", this, (int)LocalMachine.LoadBehavior, (int)LocalMachine.ForceLoadBehavior,
                                                            (int)CurrentUser.LoadBehavior, (int)CurrentUser.ForceLoadBehavior);

                else
                    log.WarnFormat("Failed to enable 'Alvirex Addin' in this application: Name: {0}, LocalMachine: " +
                        "[LoadBehavior: '{1}',ForceLoadBehavior: '{2}'], " +
                    "CurrentUser:[LoadBehavior: '{3}', ForceLoadBehavior:'{4}'] ", this, (int)LocalMachine.LoadBehavior, (int)LocalMachine.ForceLoadBehavior,
                                                            (int)CurrentUser.LoadBehavior, (int)CurrentUser.ForceLoadBehavior);


            }
            catch (Exception e)
            {
                log.ErrorFormat("An error occured while trying to 'Enable Alvirex Addin'. OfficeApplication : '{0}', Error :{1} ", this, e.Message);
            }

            return temp;
        }

        /// <summary>
        /// Disables the Alvirex Addin, by setting load behaviour to 'DoNotLoadAutomatically'
        /// </summary>
        /// <returns></returns>
        public bool DisableAddin()
        {
            bool temp = false;
            try
            {
                // Not installed leads to a caught exception and false, as in EnableAddin.
                if (!IsInstalled) throw new InvalidOperationException(
                 $"Not Installed. It is not possible to 'Enable' parian in an office application that is 'NOT INSTALLED'. Application: {this}");

                GetLocalMachineRegistrySettings(true, true);
                GetCurrentUserRegistrySettings(true, true);


                // HKEY_LOCAL_MACHINE write failures are only logged as warnings and the method
                // goes on, whereas the HKEY_CURRENT_USER failures below throw and end it with
                // false.
                if (LocalMachine.ForceLoadBehavior != AddinLoadBehaviour.DoNotLoadAutomatically &&
                     !LocalMachine.TrySetLoadForceBehaviour(AddinLoadBehaviour.DoNotLoadAutomatically))
                {
                    log.WarnFormat(
                        "Failure. Failed to set 'ForceLoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'",
                        LocalMachine.Path);
                }

                if (LocalMachine.LoadBehavior != AddinLoadBehaviour.DoNotLoadAutomatically &&
                    !LocalMachine.TrySetLoadBehaviour(AddinLoadBehaviour.DoNotLoadAutomatically))
                {
                    log.WarnFormat("Failure. Failed to set 'LoadNehavior' value in registery. " +
                      "Setting of this value is cruicial for the proper operation of this program. " +
                      "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                      "Registry path tried: '{0}'", LocalMachine.Path);
                }

                if (CurrentUser.ForceLoadBehavior != AddinLoadBehaviour.DoNotLoadAutomatically &&
                    !CurrentUser.TrySetLoadForceBehaviour(AddinLoadBehaviour.DoNotLoadAutomatically))
                {
                    throw new Exception(string.Format("Failure. Failed to set 'ForceLoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'", CurrentUser.Path));
                }

                if (CurrentUser.LoadBehavior != AddinLoadBehaviour.DoNotLoadAutomatically &&
                    !CurrentUser.TrySetLoadBehaviour(AddinLoadBehaviour.DoNotLoadAutomatically))
                {
                    throw new Exception(string.Format("Failure. Failed to set 'LoadNehavior' value in registery. " +
                        "Setting of this value is cruicial for the proper operation of this program. " +
                        "This usually happens when current user does not have sufficient privilidges to set a value in the reistry. " +
                        "Registry path tried: '{0}'", CurrentUser.Path));
                }

                //NOTE: It returns True when addin is disabled.
                temp = !this.IsAddinEnabled();

            }
            catch (Exception e)
            {
                log.ErrorFormat("An error occured while trying to 'Enable Alvirex Addin'. OfficeApplication : '{0}', Error :{1} ", this, e.Message);
            }

            return temp;
        }

        /// <summary>
        /// Returns a value indicating whether the LoadBehavior is specified and set to 3.
        /// NOTE: Even when Value of LoadBehavioPath is 2, the Add-in will probably be automatically loaded
        ///     but insted of VSTO loader it will try to load the addin as COM and can result into a problem 
        ///     in current version.
        ///     More info can be found on this page. 
        ///     https://msdn.microsoft.com/en-us/library/ms193833.aspx
        /// </summary>
        /// <returns></returns>
        public bool IsAddinEnabled()
        {
            // Both helpers are rebuilt without creation; a scope whose key is not open counts as
            // unspecified.
            GetLocalMachineRegistrySettings(true);
            GetCurrentUserRegistrySettings(true);

            // Each scope gives null when its key is closed or lacks LoadBehavior. Otherwise it
            // gives true only if both ForceLoadBehavior and LoadBehavior are automatic startup.
            bool? IsEnabledInCurrentUser = CurrentUser.IsOpen && CurrentUser.HasValue("LoadBehavior") ? CurrentUser.ForceLoadBehavior ==
                   AddinLoadBehaviour.LoadAtStartUpAutomatically && CurrentUser.LoadBehavior ==
                 AddinLoadBehaviour.LoadAtStartUpAutomatically : (bool?)null;

            bool? IsEnabledInLocalMachine = LocalMachine.IsOpen && LocalMachine.HasValue("LoadBehavior") ? LocalMachine.ForceLoadBehavior ==
                    AddinLoadBehaviour.LoadAtStartUpAutomatically && LocalMachine.LoadBehavior ==
                     AddinLoadBehaviour.LoadAtStartUpAutomatically : (bool?)null;

            /*
                the way this works is that:
                if value is not specified in current user registry, then defer to the final result of the value in
                local machine, otherwise (if value is specified in current user registry) use what is specified here.
            */
            return IsEnabledInLocalMachine != null ? ((IsEnabledInCurrentUser ?? true) && IsEnabledInLocalMachine.Value) :
                                                     (IsEnabledInCurrentUser == null ? false : IsEnabledInCurrentUser.Value);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Formats the name, version and a bitness label; EnableAddin and DisableAddin embed this
        /// text in their log and exception messages.
        /// </summary>
        public override string ToString()
        {

            return $"{Name} ({Version}) ({((Bitness == Bitness.X86) ? "x64" : "x86")})";
        }


        #endregion
    }
}
