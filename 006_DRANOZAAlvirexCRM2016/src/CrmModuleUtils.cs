/*
 * Reads and writes the CRM server's local configuration under HKLM\Software\Microsoft\MSCRM,
 * inserts marked blocks taken from embedded resources into several CRM web JavaScript files,
 * registers strong-name verification skipping, and offers process, folder, impersonation and
 * background-job helpers. Most registry readers call IsCrmInstalled first and then open the MSCRM
 * key in the 64-bit view on a 64-bit OS, returning an empty or null value when a step fails. A
 * static user-supplied URL overrides the registry server URL in GetServerUrl, which
 * GetCrmOrganizationNames uses. The file patchers locate the web folder through
 * GetCRMInstallationPath, so that registry value must be readable before any patch runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.GAC;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.CRM2016.Translation;
using System.ServiceModel;
using System.Timers;
using DRANOZA.Alvirex.CRM2016.Properties;
using System.Windows.Forms;
using DRANOZA.Alvirex.CRM2016;
using Microsoft.Xrm.Sdk.Client;
using System.ServiceModel.Description;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Utility object exposed through ICrmModuleUtils; it keeps no instance state of its own, so
    /// the registry and the file system are the only state its methods share, apart from the static
    /// server URL override.
    /// </summary>
    public class CrmModuleUtils : ContextUtility<ICrmModuleContext>, ICrmModuleUtils, IUtilityExtension
    {
        /// <summary>
        /// Subkey of HKEY_LOCAL_MACHINE that holds the CRM server settings; its presence is what
        /// IsCrmInstalled tests.
        /// </summary>
        public const string CRMLocationRegistryPath = "Software\\Microsoft\\MSCRM";
        public const string REGKEY_WebSitePath = "WebSitePath";
        public const string REGKEY_InstallationPath = "CRM_Server_InstallDir";
        public const string REGKEY_CrmServiceablityVersion = "CRM_Server_Serviceability_Version";
        public const string REGKEY_CrmServicePackVersion = "CRM_Server_ServicePack_Version";
        public const string REGKEY_ServerUrl = "ServerUrl";
        /// <summary>
        /// HKLM subkey whose child key names ("AssemblyName,TOKEN") list assemblies exempt from
        /// strong-name verification; it is read and written in both the 64-bit and 32-bit registry
        /// views.
        /// </summary>
        public const string REGKEY_VERIFICATION = "Software\\Microsoft\\StrongName\\Verification";

        /// <summary>
        /// Process-wide override for the server URL, shared by every instance; only
        /// SetUserSuppliedServerUrl assigns it, and GetServerUrl uses it only while it is a
        /// well-formed absolute URI.
        /// </summary>
        public static string UserSuppliedServerUrl = "";
        private static ILogger log = typeof(CrmModuleUtils).GetLogger();

        #region Version Conversions 

        public string ToLangPackVersion(Version version)
        {
            string langPackVersion = string.Empty;
            langPackVersion = string.Format("{0}.{1}.{2:D4}.{3:D4}", version.Major, version.Minor, version.Build, version.Revision);
            return langPackVersion;
        }

        #endregion

        #region Registry Keye CRM VERSIONS

        /// <summary>
        /// Returns null when the string is empty or not parseable, because Version.Parse throws and
        /// the exception is swallowed.
        /// </summary>
        public Version GetCRMServicablityVersion()
        {
            Version crmVersion = null;
            string crmServicabilityVersionString = GetCRMServicablityVersionString();
            try { crmVersion = Version.Parse(crmServicabilityVersionString); }
            catch { }
            return crmVersion;
        }

        /// <summary>
        /// Returns an empty string when CRM is not installed, the key is absent, or the value is
        /// missing (GetValue then yields null and ToString throws into the empty catch).
        /// </summary>
        public string GetCRMServicablityVersionString()
        {
            string crmConfiguredVersionString = string.Empty;

            try
            {
                if (IsCrmInstalled())
                {
                    // On a 64-bit OS the 64-bit view is chosen explicitly so a 32-bit process
                    // still reads the native key rather than the WOW6432Node copy.
                    RegistryKey x = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                    RegistryKey y = x.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, false);
                    if (y != null) crmConfiguredVersionString = y.GetValue(CrmModuleUtils.REGKEY_CrmServiceablityVersion).ToString();
                }
            }
            catch { }

            return crmConfiguredVersionString;
        }

        /// <summary>
        /// Same read pattern as the serviceability version, for the CRM_Server_InstallDir value;
        /// failures are logged and give an empty string, which the file patchers then combine into
        /// a relative path.
        /// </summary>
        public string GetCRMInstallationPath()
        {
            string methodName = "GetCRMInstallationPath";
            string crmInstallationPath = string.Empty;
            try
            {

                if (IsCrmInstalled())
                {
                    RegistryKey x = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                    RegistryKey y = x.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, false);
                    if (y != null) crmInstallationPath = y.GetValue(CrmModuleUtils.REGKEY_InstallationPath).ToString();

                }
            }
            catch (Exception e)
            {
                log.Error(methodName, " an error occured checking Microsoft.CRM installation path: {0}", e.Message);
            }

            return crmInstallationPath;
        }

        /// <summary>
        /// Variant of IsCrmInstalled with a different log message; it also opens the key with write
        /// access, so a process without write rights on HKLM logs an error and reports false.
        /// </summary>
        public bool IsCRMInstalled()
        {
            string methodName = "IsCRMInstalled";
            bool crmInstalled = false;
            RegistryKey x = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                if (x.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, true) != null)
                {

                    crmInstalled = true;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("An error occured checking Microsoft.CRM installation: {0}", e.Message);
                crmInstalled = false;
            }

            return crmInstalled;
        }

        /// <summary>
        /// Reads the "configdb" connection string, always from the 64-bit view, through
        /// TryGetRegistryKey with create and throw turned off; an absent value gives "".
        /// </summary>
        public string GetConfigDB()
        {
            string configDb = string.Empty;

            RegistryKey regKey = TryGetRegistryKey(CrmModuleUtils.CRMLocationRegistryPath, false, false, false, RegistryHive.LocalMachine, RegistryView.Registry64);
            configDb = regKey.GetValue("configdb", "").ToString();

            return configDb;
        }

        /// <summary>
        /// Pulls the Data Source part out of the config DB connection string. For "Data
        /// Source=SQL01\INST;Initial Catalog=X" the '=' sits at 11 and the first ';' at 22, so
        /// Substring(12, 10) gives "SQL01\INST". A blank string is returned as it is; no Data
        /// Source, or no ';' after it, gives "".
        /// </summary>
        public string GetConfigDbSqlInstance()
        {
            string sqlServerInstance = GetConfigDB();
            if (!string.IsNullOrWhiteSpace(sqlServerInstance))
            {
                // The search runs on a lower-cased copy so any casing of "Data Source=" matches,
                // while the substring is cut from the original text.
                int ixDataSource = sqlServerInstance.ToLowerInvariant().IndexOf("data source=");
                int ixEqSign = ixDataSource > -1 ? sqlServerInstance.IndexOf('=', ixDataSource) : -1;
                int ixSemi = ixEqSign > 0 ? sqlServerInstance.IndexOf(';', ixDataSource) : -1;
                sqlServerInstance = ixSemi > 0 ? sqlServerInstance.Substring(ixEqSign + 1, ixSemi - ixEqSign - 1) : "";
            }
            return sqlServerInstance;
        }

        /// <summary>
        /// Stores the URL only when it is an absolute well-formed URI that differs, ignoring case,
        /// from what GetServerUrl currently returns (which is the existing override if one is set);
        /// malformed input leaves any earlier override in place.
        /// </summary>
        public void SetUserSuppliedServerUrl(string url)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                if (string.Compare(url, GetServerUrl(false), true) != 0)
                {
                    CrmModuleUtils.UserSuppliedServerUrl = url;
                }
            }
        }

        /// <summary>
        /// Prefers the user-supplied override unless skipUserSupplied is true; otherwise reads
        /// ServerUrl from the MSCRM key. Returns null when CRM is not installed, the value is not
        /// an absolute URI, or reading fails.
        /// </summary>
        public string GetServerUrl(bool skipUserSupplied = false)
        {
            string serverUrl = null;
            string methodName = "GetCRMConfiguredVersion";
            string crmConfiguredVersionString = string.Empty;
            try
            {
                if (!skipUserSupplied && Uri.IsWellFormedUriString(CrmModuleUtils.UserSuppliedServerUrl, UriKind.Absolute))
                {
                    return CrmModuleUtils.UserSuppliedServerUrl;
                }
                if (IsCrmInstalled())
                {
                    RegistryKey x = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                    RegistryKey y = x.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, false);
                    serverUrl = y == null ? null : y.GetValue(CrmModuleUtils.REGKEY_ServerUrl).ToString();
                    if (!string.IsNullOrWhiteSpace(serverUrl))
                    {
                        serverUrl = Uri.IsWellFormedUriString(serverUrl, UriKind.Absolute) ? new Uri(serverUrl).GetLeftPart(UriPartial.Authority) : null;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(methodName, " an error occured getting Microsoft.CRM configuration version: {0}", e.Message);
            }

            return serverUrl;
        }


        /// <summary>
        /// Reads the WebSitePath value; an empty string comes back when CRM is absent or the value
        /// cannot be read, and the error is logged.
        /// </summary>
        public string GetCRMWebSitePath()
        {
            string methodName = "GetCRMConfiguredVersion";
            string crmConfiguredVersionString = string.Empty;
            try
            {

                if (IsCrmInstalled())
                {
                    RegistryKey x = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                    RegistryKey y = x.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, false);
                    if (y != null) crmConfiguredVersionString = y.GetValue(CrmModuleUtils.REGKEY_WebSitePath).ToString();
                }
            }
            catch (Exception e)
            {
                log.Error(methodName, " an error occured getting Microsoft.CRM configuration version: {0}", e.Message);
            }

            return crmConfiguredVersionString;
        }

        /// <summary>
        /// True only if fadate.js exists in the datetime controls folder under the web site path;
        /// any exception is logged and treated as false.
        /// </summary>
        public bool IsDateFileInstalled()
        {
            bool result = false;
            string methodName = "IsDateFileInstalled";
            // Leading backslash is required because the path is joined by plain string
            // concatenation, not Path.Combine.
            string relativePath = "\\_static\\_controls\\datetime\\";
            string path = string.Empty;
            try
            {

                if (IsCrmInstalled() && !string.IsNullOrEmpty(GetCRMWebSitePath()))
                {
                    path = GetCRMWebSitePath() + relativePath;

                    if (File.Exists(path + "fadate.js")) result = true;

                }
            }
            catch (Exception e)
            {
                log.Error(methodName, " an error occured verifying UGlobal.js file : {0}", e.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same check as IsDateFileInstalled, for TABLE.dtm.htc in the forms controls folder.
        /// </summary>
        public bool IsTableFileInstalled()
        {
            bool result = false;
            string methodName = "IsTableFileInstalled";
            string relativePath = "\\_static\\_forms\\controls\\";
            string path = string.Empty;
            try
            {

                if (IsCrmInstalled() && !string.IsNullOrEmpty(GetCRMWebSitePath()))
                {
                    path = GetCRMWebSitePath() + relativePath;

                    if (File.Exists(path + "TABLE.dtm.htc")) result = true;

                }
            }
            catch (Exception e)
            {
                log.Error(methodName, " an error occured verifying UGlobal.js file : {0}", e.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Runs a command hidden with standard output captured. Wait is in milliseconds and 0 means
        /// wait without limit; the result is true only when the exit code is 0 and the wait did not
        /// time out. Exceptions from starting the process are not caught here.
        /// </summary>
        public bool DosCommand(string cmd, string args, int Wait)
        {
            Process process = new Process();
            process.StartInfo.Arguments = args;
            process.StartInfo.FileName = cmd;
            process.StartInfo.WorkingDirectory = Application.StartupPath;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;

            process.Start();
            // Output is drained before waiting; waiting first could stall once the child fills the
            // redirected output pipe.
            var outPut = process.StandardOutput.ReadToEnd();
            bool wasTimeOut = false;
            if (Wait == 0)
                process.WaitForExit();
            else
            {
                wasTimeOut = !process.WaitForExit(Wait);
            }

            bool result = process.ExitCode == 0 && !wasTimeOut;
            // Output in the log is cut to its first 79 characters when it is 80 or longer.
            if (result)
                log.Debug("DosCommand", "Command :'{0}' Args: '{1}, ExitCode:'{2}',  TimeOut:'{3}', TimeOutErr:'{4}', OutPut: '{5}' ", cmd, args, process.ExitCode, Wait, wasTimeOut, outPut == null ? null : (outPut.Length < 80 ? outPut : outPut.Substring(0, 79)));
            else
                log.Warning("DosCommand Failed.", "Command :'{0}' Args: '{1}, ExitCode:'{2}',  TimeOut:'{3}', TimeOutErr:'{4}', OutPut: '{5}' ", cmd, args, process.ExitCode, Wait, wasTimeOut, outPut == null ? null : (outPut.Length < 80 ? outPut : outPut.Substring(0, 79)));
            return result;


        }
        /// <summary>
        /// Copies sourcePath\folderName to destPath\folderName with XCOPY and waits for it to
        /// finish. When deletExisting is set, the destination tree is removed first; if that fails,
        /// XCOPY overwrites instead.
        /// </summary>
        public bool CopyFolder(string sourcePath, string destPath, string folderName, bool deletExisting)
        {
            string source = Path.Combine(sourcePath, folderName);
            string dest = Path.Combine(destPath, folderName);

            if (Directory.Exists(dest) && deletExisting)
            {
                try
                {
                    Directory.Delete(dest, true);
                }
                catch (Exception) /* wille be replaced by xcopy otherwise */  { }

            }
            string x = String.Format("\"{0}\" \"{1}\" /s/q/i/y", source, dest);
            // /s copies subfolders, /q suppresses file names, /i treats the destination as a
            // folder, /y overwrites without prompting.
            return DosCommand("XCOPY", String.Format("\"{0}\" \"{1}\" /s/q/i/y", source, dest), 0);

        }

        #endregion

        #region Registry Key SKIP VERIFICATION

        /// <summary>
        /// Builds the registry entry name "Name,TOKEN", the token as upper-case hex; a token of 0A
        /// 1B 2C 3D 4E 5F 60 71 on "Sample" gives "Sample,0A1B2C3D4E5F6071". Returns null for a
        /// null name or a null token.
        /// </summary>
        public string VerficationSkippingGetKey(System.Reflection.AssemblyName assemblyName)
        {
            if (assemblyName == null || assemblyName.GetPublicKeyToken() == null) return null;
            return string.Format("{0},{1}", assemblyName.Name
                , string.Concat(assemblyName.GetPublicKeyToken().Select(i => i.ToString("x2"))).ToUpperInvariant());
        }

        /// <summary>
        /// The satellite assemblies are delay-signed with the public key in Properties.Resources.crm, so
        /// verification skipping is enabled when "*,&lt;its token&gt;" is registered.
        /// </summary>
        AssemblyName VerficationSkippingCrmAssemblyName()
        {
            var name = new AssemblyName { Name = "*" };
            name.SetPublicKey(Properties.Resources.crm);
            return name;
        }

        /// <summary>
        /// Compares case-insensitively against the union of entries from both registry views, so an
        /// entry in either view counts as enabled.
        /// </summary>
        public bool IsVerificationSkippingEnabled()
        {
            var key = VerficationSkippingGetKey(VerficationSkippingCrmAssemblyName());
            return VerficationSkippingGetAll().Any(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
        }

        public bool EnableVerificationSkipping()
        {
            return VerficationSkippingAdd(VerficationSkippingCrmAssemblyName());
        }

        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        /// <summary>
        /// Logs the user on and impersonates that account on the current thread; disposing the
        /// returned object reverts to the previous identity. A failed logon throws Win32Exception
        /// carrying the last Win32 error.
        /// </summary>
        public IDisposable Impersonate(string user, string domain, string password)
        {
            IntPtr token;
            // LOGON32_LOGON_INTERACTIVE (2) with the default provider (0).
            if (!LogonUser(user, domain, password, 2, 0, out token))
                throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
            return System.Security.Principal.WindowsIdentity.Impersonate(token);
        }

        /// <summary>
        /// On a 64-bit OS reads the 64-bit view first, then adds 32-bit view names not yet present;
        /// on a 32-bit OS only the 32-bit view is read. The duplicate check is case-sensitive, so
        /// names differing only in case appear twice.
        /// </summary>
        public List<string> VerficationSkippingGetAll()
        {
            List<string> keys = new List<string>();
            RegistryKey key = null;
            if (Environment.Is64BitOperatingSystem)
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                    .OpenSubKey(CrmModuleUtils.REGKEY_VERIFICATION, false);
                if (key != null) keys.AddRange(key.GetSubKeyNames());
            }
            key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                .OpenSubKey(CrmModuleUtils.REGKEY_VERIFICATION, false);
            if (key != null)
            {
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    if (!keys.Contains(subKeyName))
                    {
                        keys.Add(subKeyName);
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Opens the HKLM root of the chosen view, read-only unless writable is set.
        /// </summary>
        public RegistryKey GetLocalMachine(bool writable = false, RegistryView view = RegistryView.Default)
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey("", writable);
        }

        /// <summary>
        /// Passes every argument unchanged to a new CRMUtility instance on each call.
        /// </summary>
        public RegistryKey TryGetRegistryKey(string path, bool writable, bool create = false, bool Throw = true
            , RegistryHive baseHive = RegistryHive.LocalMachine, RegistryView view = RegistryView.Default)
        {
            RegistryKey result = null;
            result = new CRMUtility().TryGetRegistryKey(path, writable, create, Throw, baseHive, view);          
            return result;
        }

        /// <summary>
        /// Adds the verification-skipping entry in the 64-bit view (64-bit OS only) and in the
        /// 32-bit view, creating it only where no entry with the same name, ignoring case, exists.
        /// Returns true only if the entry is found again afterwards.
        /// </summary>
        public bool VerficationSkippingAdd(System.Reflection.AssemblyName assemblyName)
        {
            bool result = false;
            string key = VerficationSkippingGetKey(assemblyName);
            string methodName = "VerficationSkippingAdd";

            if (string.IsNullOrWhiteSpace(key))
            {
                // Raised before the try block, so it reaches the caller without the wrapping
                // applied below.
                throw new Exception(string.Format("Invalid Assembly Name. Verification Skipping requires a valid signed assembly. Assembly:{0}", assemblyName.Name));
            }
            try
            {
                RegistryKey x = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    // Create and throw flags are set, so a missing Verification key is created and
                    // access problems surface as exceptions.
                    x = TryGetRegistryKey(CrmModuleUtils.REGKEY_VERIFICATION, true, true, true, RegistryHive.LocalMachine, RegistryView.Registry64);
                    if (!x.GetSubKeyNames().Select(k => k == null ? null : k.ToUpperInvariant()).ToList().Contains(key.ToUpperInvariant()))
                    {
                        x.CreateSubKey(key);
                    }
                }
                x = TryGetRegistryKey(CrmModuleUtils.REGKEY_VERIFICATION, true, true, true, RegistryHive.LocalMachine, RegistryView.Registry32);
                if (!x.GetSubKeyNames().Select(k => k == null ? null : k.ToUpperInvariant()).ToList().Contains(key.ToUpperInvariant()))
                {
                    x.CreateSubKey(key);
                }

                result = VerficationSkippingGetAll().Select(k => k == null ? null : k.ToUpperInvariant()).ToList().Contains(key.ToUpperInvariant());


            }
            catch (Exception sx)
            {
                string errMsg = string.Format("An error occured while trying to 'Add Verfication Skipping'. Error:{0}", sx.Message);
                // Registry failures are rethrown wrapped, keeping the original as the inner
                // exception.
                throw new Exception(errMsg, sx);
            }

            return result;
        }

        public bool VerficationSkippingAdd(string assemblyPath)
        {
            // Reflection-only load reads the assembly's name and key without running any of its
            // code.
            Assembly asm = Assembly.ReflectionOnlyLoadFrom(assemblyPath);
            return VerficationSkippingAdd(asm.GetName());
        }

        #endregion

        #region LangPack Versions

        /// <summary>
        /// Pass-through to GetLangPackInstalledVersion.
        /// </summary>
        public string _GetLangPackInstalledVersion(string langId)
        {
            return GetLangPackInstalledVersion(langId);
        }

        /// <summary>
        /// Pass-through to SetLangPackInstalledVersion.
        /// </summary>
        public bool _SetLangPackInstalledVersion(string langId, string version)
        {
            return SetLangPackInstalledVersion(langId, version);
        }

        /// <summary>
        /// Reads CRM_LangPack_Version from MSCRM\LangPacks\&lt;langId&gt;; returns "" when the
        /// LangPacks key, the langId subkey (matched case-sensitively) or the value is missing.
        /// </summary>
        public string GetLangPackInstalledVersion(string langId)
        {
            string installedLangPackVersion = string.Empty;

            string langPackRegKeyRelativePath = @"Software\Microsoft\MSCRM\LangPacks";
            RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryKey langPackKey = regKey.OpenSubKey(langPackRegKeyRelativePath, false);
            if (langPackKey != null && langPackKey.GetSubKeyNames().Contains(langId))
            {
                RegistryKey installedLangPackKey = langPackKey.OpenSubKey(langId);
                installedLangPackVersion = (string)installedLangPackKey.GetValue("CRM_LangPack_Version", "");
            }

            return installedLangPackVersion;
        }

        /// <summary>
        /// Writes the version under MSCRM\LangPacks\&lt;langId&gt;, or deletes that subkey tree
        /// when the version is blank, then verifies by reading back.
        /// </summary>
        public bool SetLangPackInstalledVersion(string langId, string version)
        {
            bool success = false;
            RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            // Opened writable; if the MSCRM key is missing or cannot be opened, nothing is written
            // and only the read-back below decides the result.
            RegistryKey crmRegKey = regKey.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, true);
            string langPackRelativePath = string.Format("LangPacks\\{0}", langId);
            if (crmRegKey != null)
            {
                if (!string.IsNullOrWhiteSpace(version))
                {
                    RegistryKey thisLangPackKey = crmRegKey.CreateSubKey(langPackRelativePath);
                    thisLangPackKey.SetValue("CRM_LangPack_Version", version);
                }
                else
                {
                    if (crmRegKey.OpenSubKey(langPackRelativePath) != null)
                    {
                        crmRegKey.DeleteSubKeyTree(langPackRelativePath);
                    }
                }

            }
            // Success means the stored value equals the requested one, or both are blank: a null
            // version with no stored entry reads back "" and still counts as success.
            success = GetLangPackInstalledVersion(langId) == version || (string.IsNullOrWhiteSpace(version) && string.IsNullOrWhiteSpace(GetLangPackInstalledVersion(langId)));
            return success;
        }

        #endregion

        #region Other Registry Keys

        /// <summary>
        /// Reads any value of the MSCRM key as text; null when the key is missing. The value itself
        /// must exist, because ToString on a missing value throws and nothing here catches it.
        /// </summary>
        public string GetCrmValue(string keyName)
        {
            RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryKey crmRegKey = regKey.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, false);
            return crmRegKey == null ? null : (string)crmRegKey.GetValue(keyName).ToString();
        }

        public Version GetInstalledCrmServerVersion()
        {

            Version crmServerVersion = null;
            // TryParse turns a null or malformed value into null instead of an exception.
            return Version.TryParse(GetCrmValue("CRM_Server_Version"), out crmServerVersion) ? crmServerVersion : null;
        }

        public Version GetInstalledCrmServerServiceabilityVersion()
        {
            Version crmServerVersion = null;
            return Version.TryParse(GetCrmValue(CrmModuleUtils.REGKEY_CrmServiceablityVersion), out crmServerVersion) ? crmServerVersion : null;
        }

        #endregion

        // utils


        public void Switch(bool sw, System.Action acttion1, System.Action action2)
        {
            // The first action must be non-null when sw is true; the second is optional and
            // skipped when null.
            if (sw) acttion1();
            else if (action2 != null) action2();
        }

        /// <summary>
        /// Appends the date_persian resource to CRM's date.js between "// Alvirex Start" and "//
        /// Alvirex End" lines, or with remove set strips that block. Any failure, including a
        /// missing date.js, is logged and returns false.
        /// </summary>
        public bool FixDateJs(bool remove = false)
        {
            bool result = true;
            string methodName = "FixPersianDateJS";
            bool extendedVersion = false;
            try
            {
                log.Start(methodName);

                string fragment = Properties.Resources.parnian_fragment;
                string datePersian = Properties.Resources.date_persian;

                // Both paths hang off GetCRMInstallationPath; an empty install path makes them
                // relative to the current directory.
                var packPath = Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_controls\datetime");
                var datePath = Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_controls\datetime\date.js");
                var outPath = Path.Combine(packPath, @"date-persian.js");

                if (!File.Exists(datePath))
                {
                    throw new FileNotFoundException(string.Format("'Date.js' File Not Found. We excpect this file to be located at: '{0}'", datePath));
                }
                log.Debug(methodName, "Trying to save 'date-persian.js' at:'{0}'", outPath);
                if (extendedVersion)
                {
                    if (File.Exists(outPath)) File.Delete(outPath);
                    if (!remove)
                    {
                        File.WriteAllText(outPath, datePersian, Encoding.UTF8);
                        result = File.Exists(outPath);
                        if (result)
                        {
                            log.Informantion(methodName, "'date-persian.js' successfully saved at: {0}", outPath);
                        }
                        else
                            throw new Exception(string.Format("Unexpected Error. Failed to save 'date-persian.js' at :{0}", outPath));
                    }
                }

                string originalDateJsFileContents = File.ReadAllText(datePath);

                // Both markers must be found past index 0 for the old block to be cut, so
                // reapplying replaces the block instead of stacking a second copy.
                int ixP = originalDateJsFileContents.IndexOf("Alvirex Start");
                int ixE = originalDateJsFileContents.IndexOf("Alvirex End");
                if (ixP > 0 && ixE > 0)
                {
                    // Cuts from "Alvirex Start" to the end of "Alvirex End"; the "\r\n // " before
                    // the start marker and the " \r\n" after the end marker remain in the file.
                    originalDateJsFileContents =
                        originalDateJsFileContents.Remove(ixP, ixE - ixP + "Alvirex End".Length);
                }
                else if (!remove)// backup
                {
                    // A backup is taken only when no block is present, so date-original-backup.js
                    // holds the unpatched file even after repeated runs.
                    File.Copy(Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_controls\datetime\date.js"),
                    Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_controls\datetime\date-original-backup.js"), true);
                }
                if (!remove)
                    originalDateJsFileContents = extendedVersion ? fragment + "\r\n" + originalDateJsFileContents :
                        originalDateJsFileContents + "\r\n // Alvirex Start \r\n" + datePersian + "\r\n // Alvirex End \r\n";


                // date.js
                log.Debug(methodName, "Trying to save 'Date.js' at :{0}", datePath);
                // The new text goes to a .tmp file first; the original is deleted and the temp
                // file moved into its name.
                var tempDatePath = datePath + ".tmp";
                File.WriteAllText(tempDatePath, originalDateJsFileContents);
                File.Delete(datePath);
                File.Move(tempDatePath, datePath);
                if (!File.Exists(datePath))
                {
                    throw new Exception(string.Format("Failed to save 'date.js' at: {0}", datePath));
                }
                // Success is judged by rereading: "Alvirex" present past index 0, or, in remove
                // mode, absent.
                result = File.ReadAllText(datePath).IndexOf("Alvirex") > 0 || (remove && File.ReadAllText(datePath).IndexOf("Alvirex") < 0);
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Fix Date.Js'. Error: '{0}'", ex.Message);
                result = false;
            }
            log.Returns(result, methodName);


            return result;
        }

        /// <summary>
        /// Appends the Wall_Control_Fragment resource to wall.control.js between fixed start and
        /// end marker strings, first removing any earlier block; remove mode only strips it.
        /// Returns true once the file is written, false on any error.
        /// </summary>
        public bool FixWallJs(bool remove = false)
        {


            bool result = false;

            try
            {

                // These exact strings are both written and searched for, so changing either one
                // stops earlier blocks from being found and removed.
                const string engage = "\r\n // Alvirex Start \r\n";
                const string disengage = "\r\n // Alvirex End";

                string file = Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_common\scripts\wall.control.js");
                string wallFragment = Properties.Resources.Wall_Control_Fragment;
                if (!File.Exists(file)) throw new InvalidTimeZoneException(string.Format("File not found. WallControl.Js was not found in the expected location: {0}", file));
                string original = File.ReadAllText(file);
                int p = original.IndexOf(engage);
                int q = original.IndexOf(disengage);
                // The end marker must follow the start marker; otherwise the file is treated as
                // unpatched and copied to .backup, replacing any earlier backup.
                if (p > 0 && q > p)
                {
                    // Removes exactly the block this method appended, markers included, leaving
                    // the rest of the file unchanged.
                    original = original.Substring(0, p) + original.Substring(q + disengage.Length);
                }
                else
                {
                    File.WriteAllText(file + ".backup", original);
                }
                if (!remove)
                {

                    original = original + engage + wallFragment + disengage;

                }
                // Written in place with no temporary file, unlike the date.js and presence.js
                // patchers.
                File.WriteAllText(file, original);
                result = true;
                log.InfoFormat("'{0}' Fixed. This fixes '{1}'. File: {2} .", "Wall.Control.Js", "Persian Date in Comments", file);

            }
            catch (Exception wx)
            {
                log.ErrorFormat("An error occured while trying to fix '{0}'. Error: {1}", "Wall.Control.Js", wx.Message);
            }

            return result;


        }

        /// <summary>
        /// Same marker scheme as FixWallJs, applied to the grid action.js with the
        /// wijmo_calendar_fixup resource.
        /// </summary>
        public bool FixActionJsForWijmo(bool remove = false)
        {
            bool result = false;

            try
            {

                const string engage = "\r\n // Alvirex Start \r\n";
                const string disengage = "\r\n // Alvirex End";

                string file = Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_grid\action.js");
                string wallFragment = Properties.Resources.wijmo_calendar_fixup;
                if (!File.Exists(file)) throw new InvalidTimeZoneException(string.Format("File not found. Action.Js was not found in the expected location: {0}", file));
                string original = File.ReadAllText(file);
                int p = original.IndexOf(engage);
                int q = original.IndexOf(disengage);
                if (p > 0 && q > p)
                {
                    original = original.Substring(0, p) + original.Substring(q + disengage.Length);
                }
                else
                {
                    File.WriteAllText(file + ".backup", original);
                }
                if (!remove)
                {

                    original = original + engage + wallFragment + disengage;

                }
                File.WriteAllText(file, original);
                result = true;
                log.InfoFormat("'{0}' Fixed. This fixes '{1}'. File: {2} .", "Action.Js", "Persian Date in inline grids", file);

            }
            catch (Exception wx)
            {
                log.ErrorFormat("An error occured while trying to fix '{0}'. Error: {1}", "Action.Js", wx.Message);
            }

            return result;


        }


        /// <summary>
        /// Names a file after the current local time in the Persian calendar, as
        /// "CrmTranslation[yyyy-MM-dd HH-mm-ss].xml" with Persian year, month and day; hyphens in
        /// the time part keep the name valid on Windows, where ':' is not allowed.
        /// </summary>
        public string GetNowVersion(string fileName = "CrmTranslation", string fileExtension = "xml")
        {
            PersianCalendar pc = new PersianCalendar();

            DateTime now = DateTime.Now;
            return string.Format("{0}[{1:0000}-{2:00}-{3:00} {4:00}-{5:00}-{6:00}].{7}", fileName,
                pc.GetYear(now), pc.GetMonth(now), pc.GetDayOfMonth(now)
                , pc.GetHour(now), pc.GetMinute(now), pc.GetSecond(now), fileExtension);
        }

        /// <summary>
        /// Runs job on a BackgroundWorker while the calling thread spins, pumping window messages
        /// every interVal seconds and polling checkCompleted. Returns the job's result, false when
        /// it threw, timed out, or was still running when checkCompleted reported done. Errors and
        /// timeouts go to progress(0, exception); errors are dropped when ignoreErrors is set.
        /// </summary>
        public bool Run(Func<bool> job, Action<int, object> progress, Func<bool> checkCompleted = null,
            bool ignoreErrors = false, int timeOut = 240, int interVal = 5)
        {
            var worker = new BackgroundWorker();
            Exception err = null;
            int beatCount = 0;
            // Both limits are converted to milliseconds; interVal must be positive, because a zero
            // or negative interval makes the Timer constructor throw.
            timeOut = timeOut * 1000; // sec to msec
            interVal = interVal * 1000; // sec to msec
            bool result = false;
            bool completed = false;
            worker.WorkerReportsProgress = true;
            // Progress events are raised through the synchronization context captured at
            // RunWorkerAsync; on a UI thread they run only while the loop below calls
            // Application.DoEvents. Callback exceptions are swallowed.
            worker.ProgressChanged += new ProgressChangedEventHandler((x, y) =>
            {
                try
                {
                    beatCount++;
                    progress(y.ProgressPercentage, y.UserState);
                }
                catch { }


            });
            worker.DoWork += new DoWorkEventHandler((x, y) =>
            {
                try
                {
                    result = job();
                    completed = true;
                }
                catch (Exception x2)
                {
                    // With ignoreErrors set the exception is dropped and the job simply counts as
                    // finished with result false.
                    if (!ignoreErrors) err = x2;
                    completed = true;
                }
            });
            System.Timers.Timer timer = new System.Timers.Timer(interVal);
            int et = 0;
            timer.Elapsed += new ElapsedEventHandler((x, y) =>
            {

                et += interVal;
                try
                {
                    // Percent of the time budget used: with defaults 240 s and 5 s, each tick adds
                    // 5000 ms, so the first tick reports 5000*100/240000 = 2 (integer division).
                    worker.ReportProgress(et * 100 / timeOut);
                }
                catch { }

            });

            DateTime beginTime, lastTimeBeat, lastTimeCheck, now;
            beginTime = DateTime.Now;
            lastTimeBeat = DateTime.Now;
            lastTimeCheck = DateTime.Now;
            worker.RunWorkerAsync();
            timer.Start();
            // Busy loop; it exits when the job ends, checkCompleted returns true, or an error or
            // timeout is recorded. A timed-out job keeps running in the background.
            while (!completed && err == null)
            {
                now = DateTime.Now;
                // Compares whole seconds: with the default 240, the loop stops once more than 240
                // s have passed.
                if ((now - beginTime).TotalSeconds > (timeOut / 1000)) { err = new TimeoutException(); }

                if ((now - lastTimeBeat).TotalMilliseconds > interVal)
                {
                    // Lets the caller's message loop process queued messages, including the
                    // worker's progress reports.
                    Application.DoEvents();
                    lastTimeBeat = DateTime.Now;
                }
                if ((now - lastTimeCheck).TotalMilliseconds > interVal)
                {
                    if (checkCompleted != null)
                    {
                        completed = checkCompleted();
                    }
                    lastTimeCheck = DateTime.Now;
                }
            }
            if (err != null)
            {

                // The progress callback receives the exception as its user state, with 0 as the
                // percentage.
                progress(0, err);
            }
            timer.Stop();
            worker.Dispose();
            return result;
        }

        /// <summary>
        /// Returns whether a non-blank path exists, creating it first when create is set; creation
        /// errors are swallowed and show up only as a false result.
        /// </summary>
        public bool DirectoryExists(string path, bool create = false)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                if (!Directory.Exists(path))
                {
                    if (create)
                    {
                        try { Directory.CreateDirectory(path); }
                        catch { }
                    }
                }
            }
            return !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);
        }


        /// <summary>
        /// The MSCRM key is opened with write access, so a process without write rights to HKLM
        /// gets an exception, which is logged and reported as not installed.
        /// </summary>
        public bool IsCrmInstalled()
        {
            bool result = false;
            RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            try
            {
                result = regKey.OpenSubKey(CrmModuleUtils.CRMLocationRegistryPath, true) != null;

            }
            catch (Exception e)
            {
                log.ErrorFormat("Sn error occured checking Microsoft.CRM installation: {0}", e.Message);

            }

            return result;
        }

        /// <summary>
        /// Prepends the installedLocales_fragment resource to presence.js, removing any earlier
        /// block between "Alvirex Start" and "Alvirex End" first, or with remove set only strips
        /// it. Returns false on any error.
        /// </summary>
        public bool FixInstalledLocaleJs(bool remove)
        {
            bool result = true;
            string methodName = "FixInstalledLocaleJs";
            string targetJsFile = "presence.js";
            try
            {
                string fileFragment = Properties.Resources.installedLocales_fragment;
                string filePath = Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_common\scripts\presence.js");
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException(string.Format("'presence.js' File Not Found. We excpect this file to be located at: '{0}'", filePath));
                }


                string fileContents = File.ReadAllText(filePath);

                int ixP = fileContents.IndexOf("Alvirex Start");
                int ixE = fileContents.IndexOf("Alvirex End");
                // No markers are added around the fragment here, so a later call finds and removes
                // it only if the fragment text itself carries both marker words past the start of
                // the file.
                if (ixP > 0 && ixE > 0)
                {
                    fileContents =
                        fileContents.Remove(ixP, ixE - ixP + "Alvirex End".Length);
                }
                else if (!remove)// backup
                {
                    File.Copy(Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_common\scripts\presence.js"),
                    Path.Combine(this.GetCRMInstallationPath(), @"CRMWeb\_static\_common\scripts\presence-original-backup.js"), true);
                }
                if (!remove)
                    fileContents = fileFragment + "\r\n" + fileContents;

                log.Debug(methodName, "Trying to save '{0}' at :{1}", targetJsFile, filePath);
                // Same temp-file, delete and move sequence as in FixDateJs.
                var tempFilePath = filePath + ".tmp";
                File.WriteAllText(tempFilePath, fileContents);
                File.Delete(filePath);
                File.Move(tempFilePath, filePath);
                if (!File.Exists(filePath))
                {
                    throw new Exception(string.Format("Failed to save '{1}' at: {0}", targetJsFile, filePath));
                }
                // Same reread test as FixDateJs: "Alvirex" present past index 0, or absent in
                // remove mode.
                result = File.ReadAllText(filePath).IndexOf("Alvirex") > 0 || (remove && File.ReadAllText(filePath).IndexOf("Alvirex") < 0);

            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Fix Date.Js'. Error: '{0}'", ex.Message);
                result = false;
            }


            return result;
        }


        /// <summary>
        /// Returns true at once if the assembly is already in the global assembly cache; otherwise
        /// installs it and reports the result of a second lookup.
        /// </summary>
        public bool InstallAssemblyInGac(Assembly assembly)
        {

            bool result = GACHelper.IsInGac(assembly.GetName(), true);

            string methodName = "installInGac";

            if (!result)
            {
                log.Debug(methodName, "Trying to install assembly: '{0}' in assembly cache.", assembly.GetName());
                GACHelper.Install(assembly, "Alvirex", "Alvirex");
                result = GACHelper.IsInGac(assembly.GetName(), true);
                if (result)
                {
                    log.Debug(methodName, "Assembly '{0}' successfully installed in assembly cache.", assembly.GetName());
                }
                else
                {
                    log.Warning(methodName, "Failed to install assembly '{0}' in assembly cache.", assembly.GetName());
                }
            }
            return result;
        }

        /// <summary>
        /// Archive subfolder of the server language pack folder, created on demand.
        /// </summary>
        public string GetTranslationArchivePath()
        {
            string archiveFolder = Path.Combine(GetServerLanguagePackPath(), "Archive");
            if (!Directory.Exists(archiveFolder)) Directory.CreateDirectory(archiveFolder);
            return archiveFolder;
        }

        public string GetServerLanguagePackPath()
        {
            return UtilsEx.GetServerLangPackPath();

        }

        #region ImportTranslations

        /// <summary>
        /// Asks the organization service at the current server URL (the override if set) for
        /// organization names; any failure is logged and an empty array is returned.
        /// </summary>
        public string[] GetCrmOrganizationNames()
        {
            List<string> organizationNames = new List<string>();
            try
            {
                LangPackOrganizationServices organizationService = new LangPackOrganizationServices(GetServerUrl(false), null, null, null);
                organizationNames = organizationService.GetOrganizationNames().ToList();
            }
            catch (Exception fx)
            {
                log.ErrorFormat("An error occures while trying to 'retreive organization names': {0}", fx.Message);
            }

            return organizationNames.ToArray();
        }

        #endregion

        /// <summary>
        /// Shared instance; it is declared after the other static fields, so they are already
        /// initialized when this constructor runs.
        /// </summary>
        public static CrmModuleUtils Instance = new CrmModuleUtils();

    }
}
