/*
 * Finds Microsoft Office installations and registers, checks and removes the Parnian COM add-in
 * for Office applications, across the 32-bit and 64-bit registry views. Each operation asks the
 * shared utility service whether Windows and the current process are 64-bit. For registry work it
 * may also ask IsOffice64, which looks for a 64-bit MSO.DLL. These answers choose between plain
 * managed Registry access, an explicit SOFTWARE\Wow6432Node\ path, or X64RegistryKey with native
 * interop calls. RegisterParnianAddin and UnregisterParnianAddin both judge success by reading the
 * registry back through IsParnianAddinRegistered. Install-path lookup feeds GetExecutable, which
 * backs the installed checks and process helpers, while GetAll builds one OfficeApplicationHelper
 * per name, version and bitness.
 */
namespace DRANOZA.Alvirex.Office
{

    using DRANOZA.Alvirex.Library;
    using DRANOZA.Alvirex.Library.Services;
    using DRANOZA.Alvirex.Modules;
    using DRANOZA.Alvirex.Office.Helpers;
    using DRANOZA.Alvirex.Services.Platform;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;

    public class OfficeHelper : IOfficeHelper
    {

        /// <summary>
        /// COM ProgID checked by RegisterParnianAddin; the same text ends every key path built by
        /// GetAddinRegistryKeyString and GetAddinRegisteryFacade.
        /// </summary>
        public const string AddinProgID = "Parnian.Connect";
        /// <summary>
        /// Joined with the folder of the assembly that holds ParnianModule to form the DLL path
        /// given to the COM registration helper; a second path is derived from it by replacing "64"
        /// with "32".
        /// </summary>
        public const string AddinFileName = "WelveVex.Parnian.Office64.dll";
        public const string AddinFriendlyName = "Parnian Office Addin";
        public const string AddinDescription = "Parnian Provides Persian Calendar support in Microsoft Office";
        /// <summary>
        /// Used only by GetAddinRegisteryFacade; the other methods spell this prefix out inline, so
        /// a change here does not reach them.
        /// </summary>
        public const string KEY_ROOT = @"SOFTWARE\Microsoft\Office";

        private DRANOZA.ILogger logger = GNExtensions.GetLogger(typeof(OfficeHelper));

        public OfficeHelper()
        {

        }

        /// <summary>
        /// Compeletely qualified path to MSO dll.
        /// when x86 argument is true, Office x86 path will be returned. Otherwise MSO from Office 64 is returned
        /// </summary>
        private string GetMSOPath(OfficeApplicationVersions version, bool x86)
        {
            // The x86 path is built from a folder name that has "Common Files" in it, while the
            // 64-bit path uses CommonProgramW6432, falling back to CommonProgramFiles. Example: Office2016 gives
            // ...\Microsoft Shared\Office16\MSO.DLL if the enum value is 16.
            if (x86)
            {
                return Path.Combine(GlobalInsance.Default.LibraryServices.GetUtility().GetProgramFilesx86(), @"Common Files\Microsoft Shared" + @"\" + @"Office" + ((Int32)version).ToString() + @"\MSO.DLL");
            }
            else
            {
                // CommonProgramW6432 names the 64-bit Common Files folder on 64-bit Windows, even
                // inside a 32-bit process; when it is not set, the current process's Common Files
                // folder is used instead.
                return Path.Combine(Environment.GetEnvironmentVariable("CommonProgramW6432") ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Microsoft Shared\" + @"Office" + ((Int32)version).ToString() + @"\MSO.DLL");
            }
        }

        /// <summary>
        /// Computed on every read. It is false on 32-bit Windows. Otherwise it is true as soon as a
        /// 64-bit MSO.DLL exists for Office 2016, 2013, 2010 or 2007, tried in that order. Each
        /// read touches the file system, and RegisterParnianAddin reads it twice.
        /// </summary>
        public bool IsOffice64
        {
            get
            {

                var utility = GlobalInsance.Default.LibraryServices.GetUtility();

                if (!utility.IsWindows64())
                {
                    return false;
                }
                else
                {
                    //Check the MSO Path for office 2016,2013,2010,2007

                    if (File.Exists(GetMSOPath(OfficeApplicationVersions.Office2016, false)))
                    {
                        return true;
                    }
                    else if (File.Exists(GetMSOPath(OfficeApplicationVersions.Office2013, false)))
                    {
                        return true;
                    }
                    else if (File.Exists(GetMSOPath(OfficeApplicationVersions.Office2010, false)))
                    {
                        return true;
                    }
                    else if (File.Exists(GetMSOPath(OfficeApplicationVersions.Office2007, false)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the hive-relative add-in key, and the caller picks HKCU or HKLM. Example: Word
        /// gives SOFTWARE\Microsoft\Office\Word\Addins\Parnian.Connect, while Project gives
        /// SOFTWARE\Microsoft\Office\MS Project\Addins\Parnian.Connect.
        /// </summary>
        public static string GetAddinRegistryKeyString(OfficeApplicationNames app)
        {
            var appname = app.ToString();
            if (app == OfficeApplicationNames.Project)
            {
                appname = "MS " + appname;
            }
            // The trailing name matches AddinProgID; keep the two equal so the COM lookup and the
            // add-in key name agree.
            return @"SOFTWARE\Microsoft\Office\" + appname + @"\Addins\Parnian.Connect";
        }

        /// <summary>
        /// Registers the COM server if needed. It then writes Description, FriendlyName and
        /// LoadBehavior=3 under the add-in key in HKCU or HKLM and, on 64-bit Windows, in the other
        /// registry view. The return value never comes from the writes themselves: it is always
        /// IsParnianAddinRegistered read back at the end, even after a caught exception.
        /// </summary>
        public bool RegisterParnianAddin(OfficeApplicationNames ApplicationName, bool CurrentuserOnly)
        {

            var result = false;
            // Both bitness flags are read once, before the try block, and decide which
            // view-specific branch runs further down.
            var isCurrentProcess64 = GlobalInsance.Default.LibraryServices.GetUtility().IsCurrentProcess64();
            var isWindows64 = GlobalInsance.Default.LibraryServices.GetUtility().IsWindows64();
            var logKey = this.GetType().Name + ".RegisterParnianAddin";

            try
            {
                logger.Start(logKey, "ApplicationName:{0}, CurrentUserOnly:{1}", ApplicationName.ToString(), CurrentuserOnly.ToString());
                var com = GlobalInsance.Default.LibraryServices.GetComRegisterationHelper();


                //Check If COM Addin is registered.
                string path;
                // The third argument is true only for a 64-bit process when IsOffice64 finds no
                // 64-bit MSO.DLL; path is an out value that is overwritten below.
                result = com.IsComServerRegistered(AddinProgID, CurrentuserOnly, IntPtr.Size == 8 && !this.IsOffice64, out path);

                if (!result)
                {

                    //COM is not registered. We'll also try to register it   
                    logger.Debug(logKey, "Com Addin is not registered. We will try to register it first.");
                    // Register's second argument is the negation of CurrentuserOnly. Both the
                    // 64-bit DLL and the derived 32-bit DLL are passed to it.
                    path = Path.Combine(Path.GetDirectoryName(typeof(ParnianModule).Assembly.Location), AddinFileName);
                    com.Register(path, !CurrentuserOnly);


                    // Replace changes every "64" in the full path, e.g.
                    // ...\WelveVex.Parnian.Office64.dll becomes ...\WelveVex.Parnian.Office32.dll.
                    path = path.Replace("64", "32");
                    com.Register(path, !CurrentuserOnly);
                }

                // A failed second check is only logged; the method still writes the add-in keys
                // and lets the final read-back decide the result.
                result = com.IsComServerRegistered(AddinProgID, CurrentuserOnly, IntPtr.Size == 8 && !this.IsOffice64, out path);

                if (!result)
                {

                    logger.Warning(logKey, "Failed to register Com Addin :{0}", path);
                }

                //Now That the COM Addin is registered, we will put registries in proper positions
                var key = GetAddinRegistryKeyString(ApplicationName);
                // This variable first holds the key in the process's own registry view and is
                // reused later for the Wow6432Node key.
                RegistryKey wow6432nodekey = null;

                // CreateSubKey opens the key if it already exists, so registering again overwrites
                // the three values instead of failing.
                if (CurrentuserOnly)
                {
                    wow6432nodekey = Registry.CurrentUser.CreateSubKey(key);
                }
                else
                {
                    wow6432nodekey = Registry.LocalMachine.CreateSubKey(key);
                }

                if (wow6432nodekey != null)
                {
                    wow6432nodekey.SetValue("Description", OfficeHelper.AddinDescription);
                    wow6432nodekey.SetValue("FriendlyName", OfficeHelper.AddinFriendlyName);
                    // LoadBehavior must be the DWORD 3, because IsParnianAddinRegistered treats
                    // any other value, or a missing one, as not registered.
                    wow6432nodekey.SetValue("LoadBehavior", 3);
                }

                //if Windows is 64 bit, also We need to set Wow6432Nodes
                if (isWindows64)
                {
                    logger.Debug(logKey, "Windows is 64. We'll also install addin in Wow6432Nodes");
                    //Current process runs as a 32bit
                    if (!isCurrentProcess64)
                    {
                        //Using X64 registry  
                        logger.Debug(logKey, "Current Process is 32. We'll use X64Registry");
                        key = GetAddinRegistryKeyString(ApplicationName);

                        // A 32-bit process reaches the 64-bit view through X64RegistryKey, because
                        // plain managed paths are redirected to the 32-bit view for it.
                        X64RegistryKey regKey = null;
                        UInt32 ret;
                        UIntPtr resultPtr;
                        UIntPtr resultPtr2;
                        X64RegistryKey msRegKey = null;
                        if (CurrentuserOnly)
                        {
                            regKey = new X64RegistryKey(RegistryInterop.HKEY_CURRENT_USER);
                        }
                        else
                        {
                            // Machine-wide only: RegCreateKeyEx with KEY_WOW64_64KEY creates the
                            // key in the 64-bit view so the Open below can find it. The
                            // current-user branch creates nothing and depends on the key already
                            // existing.
                            ret = RegistryInterop.RegCreateKeyEx(RegistryInterop.HKEY_LOCAL_MACHINE, key, 0, null, 0, (UInt32)RegistryAccessRights.KEY_WRITE | (UInt32)RegistryAccessRights.KEY_READ | (UInt32)RegistryAccessRights.KEY_WOW64_64KEY, UIntPtr.Zero, out resultPtr, UIntPtr.Zero);
                            regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                        }
                        // Opened for writing; the returned handle is wrapped in a second
                        // X64RegistryKey that receives the same three values.
                        regKey.Open(key, true, out resultPtr2);
                        msRegKey = new X64RegistryKey(resultPtr2);

                        msRegKey.SetRegKeyValue("LoadBehavior", 3);
                        msRegKey.SetRegKeyValue("Description", OfficeHelper.AddinDescription);
                        msRegKey.SetRegKeyValue("FriendlyName", OfficeHelper.AddinFriendlyName);
                    }
                    else
                    {
                        //Using Wow6432Node
                        if (!CurrentuserOnly)
                        {
                            //Since Current user only is not supported                       
                            key = key.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\");
                            // Only the machine-wide case gets this extra copy; for current user
                            // nothing more is written. Example:
                            // SOFTWARE\Microsoft\Office\Excel\Addins\Parnian.Connect becomes
                            // SOFTWARE\Wow6432Node\Microsoft\Office\Excel\Addins\Parnian.Connect,
                            // the location read by 32-bit programs.
                            logger.Debug(logKey, "Current Process is 64. We'll use Wow64Node. KeyName:{0}", key);
                            wow6432nodekey = Registry.LocalMachine.CreateSubKey(key);
                            if (wow6432nodekey != null)
                            {
                                wow6432nodekey.SetValue("Description", OfficeHelper.AddinDescription);
                                wow6432nodekey.SetValue("FriendlyName", OfficeHelper.AddinFriendlyName);
                                wow6432nodekey.SetValue("LoadBehavior", 3);
                            }
                        }
                    }

                }

                result = IsParnianAddinRegistered(ApplicationName, CurrentuserOnly);

            }
            catch (Exception ex)
            {
                // Failures are logged by message only and not rethrown, so the caller learns the
                // outcome only through the read-back below.
                logger.Error(logKey, "{0}", ex.Message);
            }

            result = this.IsParnianAddinRegistered(ApplicationName, CurrentuserOnly);
            logger.Returns(result, logKey);
            return result;
        }

        /// <summary>
        /// Deletes the add-in key from the chosen hive and, on 64-bit Windows, its counterpart in
        /// the other view. It returns true when IsParnianAddinRegistered no longer finds the
        /// add-in. Unlike RegisterParnianAddin, unexpected exceptions are logged and rethrown.
        /// </summary>
        public bool UnregisterParnianAddin(OfficeApplicationNames ApplicationName, bool CurrentUserOnly)
        {

            bool result = false;
            var logKey = this.GetType().Name + ".UnregisterParnianAddin";
            try
            {
                var isCurrentProcess64 = GlobalInsance.Default.LibraryServices.GetUtility().IsCurrentProcess64();
                var isWindows64 = GlobalInsance.Default.LibraryServices.GetUtility().IsWindows64();
                var key = GetAddinRegistryKeyString(ApplicationName);
                try
                {
                    logger.Debug(logKey, "Deleting key at:{0}", key);
                    if (CurrentUserOnly)
                    {
                        // The key is deleted only if it opens. DeleteSubKey throws when the key
                        // still has subkeys, and the empty catch below swallows that as well as
                        // any access error.
                        if (Registry.CurrentUser.OpenSubKey(key, false) != null)
                            Registry.CurrentUser.DeleteSubKey(key);
                    }
                    else
                    {
                        if (Registry.LocalMachine.OpenSubKey(key, false) != null)
                            Registry.LocalMachine.DeleteSubKey(key);
                    }
                }
                catch
                {
                }
                //Also remove Wow6432Node
                if (isWindows64)
                {
                    logger.Debug(logKey, "Windows is 64. We'll also delete Wow6432Nodes");
                    if (isCurrentProcess64)
                    {
                        // For a 64-bit process, the 32-bit copy lives under SOFTWARE\Wow6432Node\
                        // in whichever hive CurrentUserOnly selects.
                        key = GetAddinRegistryKeyString(ApplicationName);
                        key = key.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\");
                        try
                        {
                            logger.Debug(logKey, "Deleting key at:{0}", key);
                            if (CurrentUserOnly)
                            {
                                if (Registry.CurrentUser.OpenSubKey(key, false) != null)
                                    Registry.CurrentUser.DeleteSubKey(key);
                            }
                            else
                            {
                                if (Registry.LocalMachine.OpenSubKey(key, false) != null)
                                    Registry.LocalMachine.DeleteSubKey(key);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        //We are running 32 bit process in a 64 bit OS environment. Application menus are all 64bit, So wow6432Node key will be placed under @"SOFTWARE\" in registry.
                        logger.Debug(logKey, "We are 32. Try to delet keys at Wow64 node.");
                        // A 32-bit process reaches the 64-bit copy through X64RegistryKey using
                        // the unrewritten path. No catch surrounds RegDeleteKeyEx, so any
                        // exception it raises reaches the outer handler and is rethrown.
                        X64RegistryKey regKey = null;
                        if (CurrentUserOnly)
                            regKey = new X64RegistryKey(RegistryInterop.HKEY_CURRENT_USER);
                        else
                            regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                        key = GetAddinRegistryKeyString(ApplicationName);
                        regKey.RegDeleteKeyEx(key);
                    }
                }
                // Success is judged by the registry afterwards, not by the delete calls, so a key
                // that was already absent also counts as removed.
                result = !IsParnianAddinRegistered(ApplicationName, CurrentUserOnly);

            }
            catch (Exception ex)
            {
                logger.ReturnsWithError(logKey, "{0}", ex.Message);
                throw;
            }

            logger.Returns(result, logKey);
            return result;
        }

        /// <param name="Version">office 2010= 14.0 , office 2007=12.0</param>
        private string GetInstallPath(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Version)
        {
            // An empty string means not found when the key is missing or an error is swallowed; a
            // key with no Path value yields null. The key uses the version with one decimal: if
            // the enum value is 16, Word gives SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot.
            var path = "";
            var ut = GlobalInsance.Default.LibraryServices.GetUtility();
            // Four cases follow, chosen by Windows bitness, process bitness and IsOffice64; on
            // 32-bit Windows IsOffice64 is not consulted.
            if (ut.IsWindows64())
            {
                //Windows is 64
                if (ut.IsCurrentProcess64())
                {
                    //Process is 64
                    if (this.IsOffice64)
                    {

                        //Both OS and Process are 64
                        var key = @"SOFTWARE\Microsoft\Office\" + ((Int32)Version).ToString("0.0") + @"\" + ApplicationName.ToString() + @"\InstallRoot";
                        try
                        {

                            var regKey = Registry.LocalMachine.OpenSubKey(key, false);
                            if (regKey != null)
                            {
                                path = (string)regKey.GetValue("Path");
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {

                        // 64-bit process with 32-bit Office: the 32-bit view is reached by naming
                        // Wow6432Node explicitly.
                        var key = @"SOFTWARE\Wow6432Node\Microsoft\Office\" + ((Int32)Version).ToString("0.0") + @"\" + ApplicationName.ToString() + @"\InstallRoot";
                        try
                        {

                            var regKey = Registry.LocalMachine.OpenSubKey(key, false);
                            if (regKey != null)
                            {
                                path = (string)regKey.GetValue("Path");
                            }
                        }
                        catch
                        {
                        }
                    }

                }
                else
                {
                    //OS is 64bit but  the process is 32bit.

                    if (this.IsOffice64)
                    {
                        // 32-bit process with 64-bit Office: the managed Registry would be
                        // redirected, so the 64-bit view is read through X64RegistryKey.
                        var regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                        var key = @"SOFTWARE\Microsoft\Office\" + ((Int32)Version).ToString("0.0") + @"\" + ApplicationName.ToString() + @"\InstallRoot";
                        try
                        {
                            UIntPtr resultPtr;
                            regKey.Open(key, false, out resultPtr);
                            var officeKey = new X64RegistryKey(resultPtr);
                            path = officeKey.GetRegkeyValue("Path");
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        //32 bit version on 64bit machine
                        var key = @"SOFTWARE\Microsoft\Office\" + ((Int32)Version).ToString("0.0") + @"\" + ApplicationName.ToString() + @"\InstallRoot";
                        try
                        {

                            // 32-bit process with 32-bit Office: the plain path is used, and
                            // Windows redirects it to the 32-bit view.
                            var regKey = Registry.LocalMachine.OpenSubKey(key, false);
                            if (regKey != null)
                            {
                                path = (string)regKey.GetValue("Path");
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                //Windows is 32
                var key = @"SOFTWARE\Microsoft\Office\" + ((Int32)Version).ToString("0.0") + @"\" + ApplicationName.ToString() + @"\InstallRoot";
                try
                {

                    var regKey = Registry.LocalMachine.OpenSubKey(key, false);
                    if (regKey != null)
                    {
                        path = (string)regKey.GetValue("Path");
                    }
                }
                catch
                {
                }
            }

            return path;
        }


        /// <param name="Version">office 2010= 14.0 , office 2007=12.0</param>
        private string GetExecutable(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Version)
        {

            // Returns the full path only when the install path resolves and the mapped executable
            // exists there; every other case yields an empty string.
            var path = this.GetInstallPath(ApplicationName, Version);
            if (!string.IsNullOrEmpty(path))
            {
                //Add executable
                var exec = "";
                // Only Excel, Word and Project map to an executable name; any other application
                // leaves exec empty, and the method returns "".
                switch (ApplicationName)
                {
                    case OfficeApplicationNames.Excel:
                        exec = "excel.exe";
                        break;
                    case OfficeApplicationNames.Word:
                        exec = "winword.exe";
                        break;
                    case OfficeApplicationNames.Project:
                        exec = "winproj.exe";
                        break;


                }

                if (!string.IsNullOrEmpty(exec))
                {

                    //Check if is installed
                    var file1 = Path.Combine(path, exec);

                    if (File.Exists(file1))
                    {
                        return file1;
                    }
                }

            }

            return "";
        }



        /// <summary>
        /// Checks if Office Appliction is installed on machine 
        /// </summary>
        public bool IsOfficeApplicationInsatlled(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Versoin)
        {

            // GetExecutable returns only files that exist, so an empty result means the
            // application counts as not installed for that version.
            var exec = this.GetExecutable(ApplicationName, Versoin);
            if (!string.IsNullOrEmpty(exec))
            {
                return File.Exists(exec);
            }

            return false;
        }

        /// <summary>
        /// Looks only in HKEY_CURRENT_USER for the version key, e.g. SOFTWARE\Microsoft\Office\16.0
        /// for enum value 16; any access error counts as not installed.
        /// </summary>
        public bool IsOfficeInstalled(OfficeApplicationVersions version)
        {

            var key = @"SOFTWARE\Microsoft\Office\" + ((Int32)version).ToString("0.0");
            try
            {

                var regKey = Registry.CurrentUser.OpenSubKey(key, false);
                return regKey != null;
            }
            catch
            {
            }

            return false;
        }

        public bool IsParnianAddinRegistered(OfficeApplicationNames ApplicationName)
        {
            // True if either the per-user or the machine-wide check passes. The per-user check
            // runs first and short-circuits.
            return this.IsParnianAddinRegistered(ApplicationName, true) || this.IsParnianAddinRegistered(ApplicationName, false);
        }

        /// <summary>
        /// Opens the add-in key read-only and wraps it in an AddinRegistryHelper holding either a
        /// managed RegistryKey or an X64RegistryKey handle. Neither handle is set when the key is
        /// missing. The helper always receives the unrewritten key path and writeable=false.
        /// </summary>
        public AddinRegistryHelper GetRegisteryKey(OfficeApplicationNames ApplicationName, bool currentUser,bool Wow6432Node)
        {

            var key = GetAddinRegistryKeyString(ApplicationName);
            RegistryKey regkey = null;
            X64RegistryKey xkey = null;
            string logKey = "";

            var utility = GlobalInsance.Default.LibraryServices.GetUtility();
            var isCurrentProcess64 = GlobalInsance.Default.LibraryServices.GetUtility().IsCurrentProcess64();
            var isWindows64 = GlobalInsance.Default.LibraryServices.GetUtility().IsWindows64();

            // The Wow6432Node request is honoured only on 64-bit Windows. A current-user request
            // ignores it entirely, because that branch is tested first.
            Wow6432Node = ((!Wow6432Node) ? false : isWindows64);
            if (currentUser)
                regkey = Registry.CurrentUser.OpenSubKey(key, false);
            else if(Wow6432Node)
            {
                if (isCurrentProcess64)
                {
                    regkey = Registry.LocalMachine.OpenSubKey(key.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\"), false);
                }
                else
                {
                    // A 32-bit process already sees the 32-bit view through the plain path.
                    regkey =  Registry.LocalMachine.OpenSubKey(key, false);
                }
            }
            else
            {
                //Not current user
                //Example HKLM\SOFTWARE\Microsoft\Office\MS Project\Addins
                if (isCurrentProcess64)
                    regkey = Registry.LocalMachine.OpenSubKey(key, false);//Both are 64 
                else if (isWindows64)
                {
                    // A 32-bit process on 64-bit Windows asking for the native view opens the
                    // 64-bit key through X64RegistryKey; a failed Open leaves xkey null.
                    UIntPtr resultPtr;
                    X64RegistryKey x64regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);

                    try
                    {

                        x64regKey.Open(key, false, out resultPtr);
                        xkey = new X64RegistryKey(resultPtr);
                    }
                    catch
                    {
                    }
                }
                else
                    regkey = Registry.LocalMachine.OpenSubKey(key, false);

            }
            AddinRegistryHelper result = new AddinRegistryHelper(regkey, xkey, key, currentUser, false);
            return result;
        }

        /// <summary>
        /// A key counts as registered only when it exists and its LoadBehavior is the DWORD 3. A
        /// missing value or a different type throws on the cast, and the catch leaves result false.
        /// </summary>
        public bool IsParnianAddinRegistered(OfficeApplicationNames ApplicationName, bool CurrentuserOnly)
        {
            bool result = false;
            var key = GetAddinRegistryKeyString(ApplicationName);
            RegistryKey regkey;
            string logKey = "";
            var utility =GlobalInsance.Default.LibraryServices.GetUtility();
            var isCurrentProcess64 = GlobalInsance.Default.LibraryServices.GetUtility().IsCurrentProcess64();
            var isWindows64 = GlobalInsance.Default.LibraryServices.GetUtility().IsWindows64();


            // OpenSubKey runs outside the try, so an access error on open reaches the caller.
            if (CurrentuserOnly)
                regkey = Registry.CurrentUser.OpenSubKey(key, false);
            else
                regkey = Registry.LocalMachine.OpenSubKey(key, false);

            try
            {
                result = (regkey != null) && ((Int32)regkey.GetValue("LoadBehavior") == 3);
            }
            catch
            {
            }

            // For a machine-wide check on 64-bit Windows, a true native result is then replaced by
            // the result for the other view, so both copies must carry LoadBehavior 3. A false
            // native result skips this step.
            if ((result && (isWindows64 != false)) && !CurrentuserOnly)
            {
                //Look at @"SOFTWARE\Wow6432Node\Microsoft\Office\
                if (isCurrentProcess64)
                {

                    key = key.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\");

                    regkey = Registry.LocalMachine.OpenSubKey(key, false);
                    try
                    {
                        result = (regkey != null) && ((Int32)regkey.GetValue("LoadBehavior") == 3);
                    }
                    catch
                    {
                    }

                }
                else
                {
                    //If we're using X86 process in 64 OS, we should read Wow64 registries.
                    X64RegistryKey regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                    // The 32-bit process reads the unrewritten path through X64RegistryKey, and
                    // GetRegkeyValue returns text that is parsed. If the Open, the read or the
                    // parse throws, result keeps its earlier true value.
                    try
                    {
                        UIntPtr resultPtr;
                        regKey.Open(key, false, out resultPtr);
                        X64RegistryKey ppRegKey = new X64RegistryKey(resultPtr);
                        string str = ppRegKey.GetRegkeyValue("LoadBehavior");

                        result = Int32.Parse(str) == 3;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Convet a name to Office Application Enum. Unknown is returned if conversion fails
        /// </summary>
        public OfficeApplicationNames GetNameFromString(string str)
        {
            // Case-insensitive match against each enum member from Unknown up to, but not
            // including, All, relying on their numeric order. A null or unmatched string gives
            // Unknown; for example, "excel" returns Excel.
            for (OfficeApplicationNames app = OfficeApplicationNames.Unknown; app < OfficeApplicationNames.All; app++)
            {
                if (string.Compare(str, app.ToString(), true) == 0)
                {
                    return app;
                }
            }

            return OfficeApplicationNames.Unknown;
        }

        /// <summary>
        /// Returns an unstarted Process with only FileName set, or null when the executable is not
        /// found; the caller must call Start.
        /// </summary>
        public Process CreateProcess(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Version)
        {

            Process prc = null;

            var exec = this.GetExecutable(ApplicationName, Version);
            if ((!string.IsNullOrEmpty(exec)) && File.Exists(exec))
            {

                prc = new Process();
                prc.StartInfo.FileName = exec;

            }
            return prc;
        }

        /// <summary>
        /// Uses the platform process-monitoring service from the current context to find the first
        /// running process whose file path equals the resolved executable, ignoring case. Returns
        /// null when none matches.
        /// </summary>
        public Process GetProcess(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Version)
        {


            IPlatformProcessMonitoringServices ps = GlobalContextNet20.Current.GetContext<IPlatformServiceContext>(false, null).ProcessMonitoringService;
            string exec = this.GetExecutable(ApplicationName, Version);
            var result = ps.GetAllProcesses().Where(x => string.Compare(exec, x.FilePath, true) == 0).FirstOrDefault();
            return result == null ? null : result.Process;
        }

        /// <summary>
        /// Shared instance created when the type is initialised. The class's only instance field is
        /// the logger, so this instance behaves like a newly constructed one.
        /// </summary>
        public static OfficeHelper Instance = new OfficeHelper();



        /// <summary>
        /// Static variant of GetInstallPath in which the caller chooses the Office bitness instead
        /// of having it detected. It returns null rather than an empty string when nothing is
        /// found.
        /// </summary>
        public static string GetOfficeApplicationInstallationPath(OfficeApplicationNames application, OfficeApplicationVersions version, Bitness bitbess)
        {

            string result = null;
            var utility = GlobalInsance.Default.LibraryServices.GetUtility();
            // True only for a 64-bit process on 64-bit Windows asking for non-X64 Office, and then
            // the path gets the Wow6432Node prefix. Example: Word, enum value 16, X86 gives
            // SOFTWARE\Wow6432Node\Microsoft\Office\16.0\Word\InstallRoot.
            bool isCurrentProcess64 = utility.IsWindows64() && utility.IsCurrentProcess64() && bitbess != Bitness.X64;
            string key = string.Format(@"SOFTWARE\{0}Microsoft\Office\{1}.0\{2}\InstallRoot", isCurrentProcess64 ? @"Wow6432Node\" : "", ((Int32)version).ToString(), application.ToString());

            // A 32-bit process on 64-bit Windows asking for X64 Office reads the 64-bit view
            // through X64RegistryKey. Every other combination uses the managed Registry with the
            // path built above.
            if (utility.IsWindows64() && !utility.IsCurrentProcess64() && bitbess == Bitness.X64)
            {
                try
                {

                    var regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                    UIntPtr resultPtr;
                    regKey.Open(key, false, out resultPtr);
                    var officeKey = new X64RegistryKey(resultPtr);
                    result = officeKey.GetRegkeyValue("Path");
                }
                catch
                {
                }
            }
            else
            {
                try
                {

                    var regKey = Registry.LocalMachine.OpenSubKey(key, false);
                    result = regKey == null ? null : (string)regKey.GetValue("Path");
                }
                catch
                {

                }
            }
            return result;
        }

        /// <summary>
        /// Opens, and when allowed creates, the add-in key for one application, bitness and hive.
        /// The handle is wrapped in an AddinRegistryHelper that also receives the final key path
        /// and the writeable flag. Neither handle is set when the key is absent and creation is off
        /// or fails.
        /// </summary>
        public static AddinRegistryHelper GetAddinRegisteryFacade(OfficeApplicationNames ApplicationName, Bitness bitness, bool currentUser, bool writeable, bool create = true)
        {

            RegistryKey regKey = null;
            X64RegistryKey xRegKey = null;
            var utility = GlobalInsance.Default.LibraryServices.GetUtility();
            var isCurrentProcess64 = GlobalInsance.Default.LibraryServices.GetUtility().IsCurrentProcess64();
            var isWindows64 = GlobalInsance.Default.LibraryServices.GetUtility().IsWindows64();

            var appname = ApplicationName.ToString();
            // Creation needs write access, so a read-only request never creates the key.
            create = create && writeable;
            if (ApplicationName == OfficeApplicationNames.Project)
            {
                appname = "MS Project";
            }
            else
            {
                appname = ApplicationName.ToString();
            }

            //Construct the keys based on bitness and current user or all users
            string key = string.Format("{0}\\{1}\\Addins\\{2}", OfficeHelper.KEY_ROOT, appname, OfficeHelper.AddinProgID);
            // Both view flags require a machine-wide request, so per-user keys always use the
            // plain path. Example for Excel, X86, machine-wide, from a 64-bit process:
            // SOFTWARE\Wow6432Node\Microsoft\Office\Excel\Addins\Parnian.Connect.
            bool useWow6432Node = (isWindows64 && (isCurrentProcess64 != false) && (bitness == Bitness.X86) && !currentUser);
            // True for a 32-bit process wanting machine-wide X64 keys; this flag does not test
            // isWindows64.
            bool useX64Registry = ((!isCurrentProcess64 && (bitness == Bitness.X64) && !currentUser));
            //Wow64Node keys will not available when using Current user, so we decided that Current User is "Reader,Writeable" , bitness is "X86"

            if (useWow6432Node)
            {
                key = key.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\");
            }

            if (useX64Registry)
            {
                //Should be X64Registry key in order to read 64-bit keys
                UIntPtr resultPtr;
                X64RegistryKey x64regKey = new X64RegistryKey(currentUser ? RegistryInterop.HKEY_CURRENT_USER : RegistryInterop.HKEY_LOCAL_MACHINE);
                try
                {

                    // Open is tried first. Only when it yields no handle and creation is allowed
                    // is the key created in the 64-bit view with RegCreateKeyEx and
                    // KEY_WOW64_64KEY. Any exception in this branch is swallowed.
                    x64regKey.Open(key, writeable, out resultPtr);
                    if (resultPtr != UIntPtr.Zero)
                        xRegKey = new X64RegistryKey(resultPtr);

                    if (xRegKey == null && create)
                    {
                        var ret = RegistryInterop.RegCreateKeyEx(currentUser ? RegistryInterop.HKEY_CURRENT_USER : RegistryInterop.HKEY_LOCAL_MACHINE, key, 0, null, 0, (UInt32)RegistryAccessRights.KEY_WRITE | (UInt32)RegistryAccessRights.KEY_READ | (UInt32)RegistryAccessRights.KEY_WOW64_64KEY, UIntPtr.Zero, out resultPtr, UIntPtr.Zero);
                        if (ret == (UInt32)Win32ErrorCodes.ERROR_SUCCESS && resultPtr != UIntPtr.Zero)
                        {
                            xRegKey = new X64RegistryKey(resultPtr);
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (currentUser)
                {
                    // CreateSubKey opens an existing key for writing or makes a new one.
                    // Exceptions in this managed branch are not caught and reach the caller.
                    regKey = create ? Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key) : Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key);
                }
                else
                {
                    //Since we need write access, We use LocalMachine
                    //only when create=false. meaning that we just need to read keys
                    regKey = create ? Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key) : Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, writeable);
                }
            }
            AddinRegistryHelper result = new AddinRegistryHelper(regKey, xRegKey, key, currentUser, writeable);

            return result;
        }


        #region New Code

        /// <summary>
        /// Returns a new helper for one name, version and bitness without checking that the
        /// combination is installed.
        /// </summary>
        public IOfficeApplicationHelper GetAddinHelper(OfficeApplicationNames name, OfficeApplicationVersions version, Bitness bitness)
        {

            return new OfficeApplicationHelper(name, version, bitness);

        }

        /// <summary>
        /// Builds the full cross product of names, versions and bitness values, skipping the All
        /// and Unknown names and the Unknown version; every Bitness value is kept. It then keeps
        /// the helpers the selector accepts, or all of them when the selector is null.
        /// </summary>
        public IOfficeApplicationHelper[] GetAll(Func<IOfficeApplicationHelper, bool> selector = null)
        {

            List<IOfficeApplicationHelper> result = new List<IOfficeApplicationHelper>();

            foreach (var name in Enum.GetValues(typeof(OfficeApplicationNames)).OfType<OfficeApplicationNames>().ToArray())
            {
                foreach (var version in Enum.GetValues(typeof(OfficeApplicationVersions)).OfType<OfficeApplicationVersions>().ToArray())
                {
                    foreach (var bitness in Enum.GetValues(typeof(Bitness)).OfType<Bitness>().ToArray())
                    {
                        if (name == OfficeApplicationNames.All || name == OfficeApplicationNames.Unknown || version == OfficeApplicationVersions.Unknown)
                        {
                            continue;
                        }
                        result.Add(new OfficeApplicationHelper(name, version, bitness));
                    }
                }
            }
            // The cast picks the Func overload of Where; filtering runs only after every helper
            // has been constructed.
            return result.Where((Func<IOfficeApplicationHelper, bool>)(x => selector == null || selector(x))).ToArray();
        }

        public IOfficeApplicationHelper[] GetAllInstalled()
        {
            // Installed filtering is delegated to each helper's IsInstalled, so every combination
            // built by GetAll is probed.
            return this.GetAll(x => x.IsInstalled);
        }

        /// <summary>
        /// File name of the 32-bit Office add-in.
        /// </summary>
        public string GetOffice32bitApplicationName()
            => ParnianOfficeResources.Constants.AddinFileName32;

        #endregion
    }
}
