/*
 * Declares server-side helpers the CRM module uses. They locate the CRM install and its
 * language-pack and archive folders, and read server and language-pack versions. They also patch
 * installed script files, manage GAC and verification-skipping entries, run shell commands and
 * open impersonation scopes.
 */
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.CRM2016.Installation;
using System;
using System.Collections.Generic;
using System.Reflection;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface ICrmModuleUtils : IContextUtility<ICrmModuleContext>, IContextUtility, IUtilityExtension
    {
        string GetCRMInstallationPath();
        Version GetCRMServicablityVersion();
        string ToLangPackVersion(Version version);
        string GetCRMServicablityVersionString();
        bool DirectoryExists(string path, bool create = false);
        bool IsCrmInstalled();
        string GetServerLanguagePackPath();
        string GetTranslationArchivePath();
        bool SetLangPackInstalledVersion(string lang, string version);
        string GetLangPackInstalledVersion(string langId);
        bool FixInstalledLocaleJs(bool remove = false);
        /// <summary>
        /// Every parameter after progress is optional. checkCompleted defaults to null and
        /// ignoreErrors to false. timeOut defaults to 240 and interVal to 5. progress receives an
        /// int and an object.
        /// </summary>
        bool Run(Func<bool> job, Action<int, object> progress, Func<bool> checkCompleted = null, bool ignoreErrors = false, int timeOut = 240, int interVal = 5);
        /// <summary>
        /// The two overloads accept an assembly either as an AssemblyName or as a file path.
        /// VerficationSkippingGetAll returns the entries as a list of strings.
        /// </summary>
        bool VerficationSkippingAdd(AssemblyName assemblyName);
        bool VerficationSkippingAdd(string assemblyPath);
        List<string> VerficationSkippingGetAll();
        bool CopyFolder(string sourcePath, string destPath, string folderName, bool deletExisting);
        bool InstallAssemblyInGac(Assembly assembly);
        bool IsVerificationSkippingEnabled();
        bool EnableVerificationSkipping();
        /// <summary>
        /// FixInstalledLocaleJs, FixDateJs, FixWallJs and FixActionJsForWijmo all take the same
        /// optional remove flag, which defaults to false.
        /// </summary>
        bool FixDateJs(bool remove = false);
        bool FixWallJs(bool remove = false);
        bool FixActionJsForWijmo(bool remove = false);
        string GetConfigDbSqlInstance();
        string GetServerUrl(bool skipUserSupplied = false);
        bool DosCommand(string cmd, string args, int Wait);
        Version GetInstalledCrmServerVersion();
        string[] GetCrmOrganizationNames();
        void SetUserSuppliedServerUrl(string url);
        /// <summary>
        /// Runs as the given Windows user until the returned object is disposed.
        /// </summary>
        IDisposable Impersonate(string user, string domain, string password);
    }
}
