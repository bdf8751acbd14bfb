/*
 * Extension and helper methods that give the SharePoint module access to its service context,
 * sagas, installation options and utilities. Several of them reach shared singletons or the global
 * service locator rather than the object they extend. InstallAssemblyInGac pairs with
 * EnableModule, which receives the GAC installer as a delegate and signals failure by throwing.
 * The remaining helpers cover case-insensitive search and replace, directory compression through
 * CompressionHelper, JavaScript error listing and wildcard matching.
 */
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library.GAC;
using DRANOZA.Alvirex.SharePoint.Installation.Saga;
using DRANOZA.Alvirex.SharePoint.Localization.Helpers;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.SharePoint.BeldeTo;

namespace DRANOZA.Alvirex.SharePoint
{
    public static class Methods
    {
        #region ISagaFactory
        public static ISagaAction GetEnableModuleSaga(this ISagaFactory This)
        {
            return This.Resolver.GetService<EnableModuleSaga>();
        }
        #endregion

        #region ServiceContext
        public static ISharePointModuleContext GetSharePointModuleContext(this IContextExtension This)
        {
            // Ignores This and returns the module singleton.
            return SharePointModuleContext.Instance;
        }
        public static ISharePointModuleServices GetSharePointServices(this IContextExtension This)
        {
            // Casting to the five-argument IServiceContext is what exposes ApplicationServices.
            // The domain-level lookup further down uses a six-argument form.
            return ((IServiceContext<ISharePointModuleContext, SharePointModuleConfiguration, SharePointModuleUtility, SharePointModuleResources, ISharePointModuleApplication>)This.GetSharePointModuleContext()).ApplicationServices;
        }
        #endregion

        #region Installation
        public static Installation.InstallationOptions GetInstallationOptions(this Saga.SagaExecutionContext This)
        {
            // Reads the options from the execution context's object store. The constructor hands
            // back the shared singleton, so saga steps that construct through it share one
            // instance.
            return This.Objects.Get<Installation.InstallationOptions>(null, x =>
            {
                x.Construtor = new FuncNet20<Installation.InstallationOptions>(() =>
                {
                    return Installation.InstallationOptions.Instance;
                });
                x.Operation = GetOperations.GetOrConstructIfExists;
            });
        }

        private static ILogger log = GNExtensions.GetLogger(typeof(Methods));
        public static bool InstallAssemblyInGac(System.Reflection.Assembly assembly)
        {
            // Checks first so an assembly already in the GAC is not reinstalled. It checks again
            // after Install because Install's own result is not used. True means the assembly is
            // present at the end.
            bool retVaue = GACHelper.IsInGac(assembly.GetName(), true);
            if (!retVaue)
            {
                GACHelper.Install(assembly, "Parnian", "Parnian");
                retVaue = GACHelper.IsInGac(assembly.GetName(), true);

                if (retVaue)
                    log.DebugFormat("Assembly '{0}' successfully installed in assembly cache.", assembly.GetName());
                else
                    log.WarnFormat("Failed to install assembly '{0}' in assembly cache.", assembly.GetName());
            }

            return retVaue;
        }

        /// <summary>
        /// Returns Acknowledged once gacInstall and enableMethod report success. A false result or any exception is
        /// logged with the message and then rethrown.
        /// </summary>
        internal static SagaStatus EnableModule(SagaExecutionContext ctx, FuncNet20<System.Reflection.Assembly, bool> gacInstall, FuncNet20<bool> enableMethod)
        {
            var retVal = SagaStatus.Acknowledged;
            var assembly = SharePoint2016ParnianModule.BELDETO_ASSEMBLY.Assembly;
            try
            {
                // InstallAssemblyInGac assembly
                if (!gacInstall(assembly))
                    throw new InvalidProgramException($"Failed to install 'beldeto' assembly in GAC.: {assembly.FullName}");
                // A null enableMethod skips this step, so the GAC install alone decides the
                // outcome. Every non-throwing path returns Acknowledged.
                if (enableMethod != null && !enableMethod())
                    throw new InvalidProgramException("Failed to enable 'SharePoint Module'.");
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured whie trying to enable 'SharePoint Module'. Error:{0}", ex.Message);
                throw;
            }

            return retVal;
        }
        #endregion

        public static string CaseInsensitiveReplace(this string This, string searchFor, string replaceWith)
        {
            string retVal = This;
            replaceWith = replaceWith ?? "";
            if (!string.IsNullOrEmpty(searchFor) && !string.IsNullOrEmpty(retVal))
            {
                int pos = CaseInsensitiveIndexOf(retVal, searchFor, 0);
                while (pos > -1)
                {
                    retVal = retVal.Substring(0, pos) + replaceWith + retVal.Substring(pos + searchFor.Length);
                    // Searching resumes after the inserted text, so a replacement containing
                    // searchFor is not replaced again. Example: "aXbx" with "x"→"yy" becomes
                    // "ayybx" at position 1, the search resumes at 3, and the result is "ayybyy".
                    pos = CaseInsensitiveIndexOf(retVal, searchFor, pos + replaceWith.Length);
                }
            }
            return retVal;
        }
        public static int CaseInsensitiveIndexOf(this string This, string searchFor, int startIndex = 0)
        {
            int retPos = -1;
            if (!string.IsNullOrEmpty(searchFor) && !string.IsNullOrEmpty(This))
            {
                // Both strings are lowercased with the invariant culture. Null or empty input
                // returns -1 without searching.
                retPos = This.ToLowerInvariant().IndexOf(searchFor.ToLowerInvariant(), startIndex);
            }
            return retPos;
        }
        #region IObjectFactory
        #region Localization
        public static ISagaAction GetAddPersianLanguageSaga(this IObjectFactory This)
        {
            // Ignores This. It casts the module singleton to the six-argument context to reach
            // DomainServices and looks the saga up by name.
            return ((IServiceContext<ISharePointModuleContext, SharePointModuleConfiguration, SharePointModuleUtility, SharePointModuleResources, ISharePointModuleApplication, ISharePointModuleDomain>)SharePointModuleContext.Instance).DomainServices.InstallationHelper.GetSaga(null, "AddPersianLanguageSaga");
        }
        #endregion
        #region Installation
        public static ISagaAction GetInstallFontsSaga(this IObjectFactory This)
        {
            return This.Resolver.Resolve<Installation.IInstallFontsSaga>(null, false, true, null);
        }
        #endregion
        #endregion
        #region IUtilityExtension
        public static void CompressDirectory(this IUtilityExtension This, string inDir, string outputFile, Action<string> progress)
        {
            // Wraps the Action in CompressionHelper's delegate type so that a null progress is
            // tolerated.
            CompressionHelper.CompressDirectory(inDir, outputFile, x =>
            {
                if (progress != null)
                    progress(x);
            });
        }
        public static void Decompress(this IUtilityExtension This, string compressedFile, string outputDir)
        {
            // Extracts into outputDir without progress reporting; an entry pointing outside
            // outputDir throws.
            CompressionHelper.DecompressToDirectory(compressedFile, outputDir, null);
        }
        public static IFileSystemServices GetFileSystemServices(this IUtilityExtension This)
        {
            return DRANOZA.GlobalContext.GetService<IFileSystemServices>();
        }
        public static List<string> JsGetErrors(this IUtilityExtension This, string source, bool includeWarnings = false, string ignoreList = null)
        {
            var jsu = new JSUtils();
            jsu.Parse(source, ignoreList);
            // Errors are always kept, and warnings only when includeWarnings is true.
            return jsu.Errors.Where(x => x.IsError || includeWarnings).Select(x => x.ToString()).ToList();
        }
        public static bool WildCardMatch(this IUtilityExtension This, string value, string pattern)
        {
            if (value == null || pattern == null) return false;

            // Escapes the pattern, turns the escaped ? and * back into . and .*, and anchors both
            // ends. Example: "*.js" becomes ^.*\.js$, which matches "app.js" but not "app.json".
            // Matching is case-sensitive.
            var re = "^" +
                      Regex.Escape(pattern)
                           .Replace(@"\?", ".")
                           .Replace(@"\*", ".*") +
                      "$";

            return Regex.IsMatch(value, re);
        }
        #endregion
    }
}
