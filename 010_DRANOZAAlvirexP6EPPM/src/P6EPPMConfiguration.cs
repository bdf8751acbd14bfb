/*
 * Central settings for the P6 EPPM module, built on SimpleConfiguration. Constants holds fixed
 * names: the service mutex, the Windows service name and display name, the working folder
 * template, and for each overridable file its file name, embedded resource name and configuration
 * section name. GetOverrides groups those per-file names into ResourceOverrideModel entries.
 * GetResourceStream finds the embedded resource whose manifest name ends with a given resource
 * name. GetWorkingFolderFullPath expands the $ProgramData token in the working folder template
 * into an absolute path.
 */
using System;
using System.IO;
using System.Linq;

using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.P6EPPM.Internals;

namespace DRANOZA.Alvirex.P6EPPM {
    public class P6EPPMConfiguration : SimpleConfiguration<P6EPPMConfiguration> {
        /// <summary>
        /// For each override, the constants come in a set of three: a file name, an embedded
        /// resource name and a configuration section name. GetOverrides pairs them up.
        /// </summary>
        public class Constants {
            public const string MUTEX_NAME = "P6EPPM_SERVICE";

            public const string AppSpyFileName = "app-spy.js";
            public const string AppSpy_ResourceName = "app_spy.js";
            public const string AppSpy_SectionName = "AppSPyPath";

            public const string TeamWebPrimUtilsFileName = "TeamWeb.PrimUtils.js";
            public const string TeamWeb_PrimUtils_ResourceName = "primutils.teamweb.js";
            public const string TeamWeb_PrimUtils_SectionName = "TeamWebPrimUtilsPath";

            public const string TeamWebResourceStringsFA = "TeamWeb_Resource_Strings_fa.json";
            public const string Resource_Strings_Fa_ResourceName = "resource_strings_fa.json";
            public const string TeamWebResourceStrings_SectionName = "TeamWebResourceStringsFaPath";
            public const string WindowsServiceName = "Alvirex_P6EPPM_Service";
            public const string SERVICE_DISPLAY_NAME = "Alvirex P6EPPM Service";
            /// <summary>
            /// $ProgramData is a token, not an environment variable. It is replaced by hand in
            /// GetWorkingFolderFullPath.
            /// </summary>
            public const string WorkingFolder = "$ProgramData\\Alvirex\\P6EPPM";
        }

        public string MutexName { get { return Constants.MUTEX_NAME; } }

        // the js file for p6 environment override
        public string PrimUtilsFileName => Constants.AppSpyFileName;

        // the js resource for p6 environment override
        public string PrimUtilsResourceName => Constants.AppSpy_ResourceName;

        // the js file for teamweb sites override
        public string TeamWebPrimUtilsFileName => Constants.TeamWebPrimUtilsFileName;

        // the resource string file for teamweb sites override
        public string TeamWebResourceStringsFA => Constants.TeamWebResourceStringsFA;

        /// <summary>
        /// Matches by case-insensitive suffix against the manifest resource names of the assembly
        /// that holds the object's runtime type. The first match wins. For example, "app_spy.js"
        /// matches a manifest name ending in ".App_Spy.js". It also matches any other name that
        /// merely ends with those characters. Returns null when nothing matches, and the caller
        /// owns and must dispose the returned stream.
        /// </summary>
        public Stream GetResourceStream(string name) {
            Stream stream = null;
            name = base.GetType().Assembly.GetManifestResourceNames().Where(x => x.ToLowerInvariant().EndsWith(name.ToLowerInvariant())).FirstOrDefault();
            stream = string.IsNullOrEmpty(name) ? null : base.GetType().Assembly.GetManifestResourceStream(name);
            return stream;
        }

        /// <summary>
        /// Looks up the resource_strings_fa.json resource by suffix. Returns null if the assembly
        /// does not embed it.
        /// </summary>
        public Stream GetPrimUtilsResourceStream() {
            return this.GetResourceStream(P6EPPMConfiguration.Constants.Resource_Strings_Fa_ResourceName);
        }

        public string GetWorkingFolderFullPath() {
            string path = Constants.WorkingFolder;

            // CommonApplicationData is usually C:\ProgramData, which gives
            // C:\ProgramData\Alvirex\P6EPPM.
            path = path.Replace("$ProgramData", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

            // GetFullPath normalises the result into an absolute path. It does not create the
            // folder.
            path = Path.GetFullPath(path);
            return path;
        }

        /// <summary>
        /// Returns a new array of three entries on each call, so callers may change it without
        /// affecting later calls.
        /// </summary>
        public ResourceOverrideModel[] GetOverrides() {
            var models = new ResourceOverrideModel[] {
                new ResourceOverrideModel { 
                    FileName = Constants.AppSpyFileName, // "app-spy.js"
                    ResourceName = Constants.AppSpy_ResourceName, // "app_spy.js"
                    ConfigSectionName = Constants.AppSpy_SectionName // "AppSPyPath"
                },
                new ResourceOverrideModel { 
                    FileName = Constants.TeamWebPrimUtilsFileName, // "TeamWeb.PrimUtils.js"
                    ResourceName = Constants.TeamWeb_PrimUtils_ResourceName, // "primutils.teamweb.js"
                    ConfigSectionName = Constants.TeamWeb_PrimUtils_SectionName // "TeamWebPrimUtilsPath"
                },
                new ResourceOverrideModel { 
                    FileName = Constants.TeamWebResourceStringsFA, // "TeamWeb_Resource_Strings_fa.json"
                    ResourceName = Constants.Resource_Strings_Fa_ResourceName, // "resource_strings_fa.json"
                    ConfigSectionName = Constants.TeamWebResourceStrings_SectionName // "TeamWebResourceStringsFaPath"
                }
            };
            return models;
        }
    }
}
