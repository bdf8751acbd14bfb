/*
 * Installs the BeldeTo assembly into the GAC and then enables the SharePoint module, and
 * verification checks both results again. Commit signals each failure by throwing, catches the
 * exception, logs its message and returns false, so a failed GAC install means DoEnable is never
 * reached. Verification first requires a DLL in the GAC folder whose file version matches the
 * loaded assembly and a positive IsInGac answer. Only after both does it read the module status.
 * Each failed check is reported through Unhealthy, and a thrown exception through ErrorHealth.
 */
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using System;
using System.Linq;
using System.Reflection;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// نصب کننده ماژول SharePoint
    /// </summary>
    class EnableModuleSaga : Installation.Saga.InstallationSagaBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static ILogger log = GNExtensions.GetLogger(typeof(EnableModuleSaga));


        /// <summary>
        /// These are the localized display texts, taken in the constructor from the shared
        /// ContextResources instance.
        /// </summary>
        protected SharePointModuleResources Resources;


        /// <summary>
        /// سازنده پیش فرض
        /// </summary>
        /// <param name="options"></param>
        public EnableModuleSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context) {
            Resources = ContextResources<SharePointModuleResources, ISharePointModuleContext>.Instance;
            Name = "EnableSharePointModule";
            DisplayName = Resources.EnableParnianModuleSagaDisplayName;
            Description = Resources.EnableParnianModuleSagaDescription;
        }


        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var result = false;
            try
            {
                var assembly = SharePoint2016ParnianModule.BELDETO_ASSEMBLY.Assembly;
                // A false return from InstallAssemblyInGac aborts commit before the module is
                // touched.
                if (!Context.Utils.InstallAssemblyInGac(assembly, true))
                    throw new System.InvalidProgramException(String.Format("Failed to install 'beldeto' assembly in GAC.: {0}", assembly.FullName));

                log.InfoFormat("BeldeTo assembly successfully installed in GAC. :{0}", assembly.FullName);

                var m = this.Context.DomainServices.ParnianModule;
                if (!m.DoEnable())
                {
                    throw new System.InvalidOperationException(String.Format("Failed to Enable SharePoint Module."));
                }

                result = true;
                log.InfoFormat("SharePoint Module Successfully Enabled.");

            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while trying to enable module. Error: {0}", exp.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the full paths of every DLL in the recursive tree under the GAC folder named
        /// after assemblyName, or an empty array when that folder is missing. For example, on Mono
        /// with no GacRoot and a core library at /usr/lib/mono/4.5/mscorlib.dll, going up two
        /// levels gives /usr/lib, so the searched folder is /usr/lib/mono/gac/&lt;assemblyName&gt;.
        /// </summary>
        public string[] GetAllAssemblyFilesInGac(string assemblyName)
        {
            // MSIL assemblies of the .NET 4 Global Assembly Cache are located at %windir%\Microsoft.NET\assembly\GAC_MSIL
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Microsoft.NET\\assembly\\GAC_MSIL", assemblyName);
            // Without %windir% (Mono), the cache gacutil keeps: <gacutil -root or Mono's lib>/mono/gac/<name>.
            if (Environment.GetFolderPath(Environment.SpecialFolder.Windows).Length == 0)
                path = System.IO.Path.Combine(DRANOZA.Alvirex.Library.GAC.AssemblyCache.GacRoot ?? System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location), "..", "..")), "mono", "gac", assemblyName);

            // Note that there can be multiple versions of the given assembly in the GAC
            return System.IO.Directory.Exists(path) ? System.IO.Directory.GetFiles(path, "*.dll", System.IO.SearchOption.AllDirectories) : new string[0];
        }
        
        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var result = false;
            try
            {
                var beldeto = SharePoint2016ParnianModule.BELDETO_ASSEMBLY.Assembly;
                // Version info is read for each GAC copy so the match below can require the same
                // OriginalFilename and FileVersion as the assembly loaded here. A GAC copy of any
                // other version does not count.
                var files =  GetAllAssemblyFilesInGac(beldeto.GetName().Name).Select(x => System.Diagnostics.FileVersionInfo.GetVersionInfo(x)).ToList();
                var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(beldeto.Location);
                var foundInGac = files.FirstOrDefault(x => x.OriginalFilename == version.OriginalFilename && x.FileVersion == version.FileVersion);
                result = Context.Utils.IsInGac(beldeto) && foundInGac != null;
                if (!result)
                {
                    Unhealthy(String.Format("BuleRider assembly not found in GAC. AssemblyName:{0}", beldeto.GetName()));
                }

                if (result)
                {
                    log.InfoFormat("BeldeTo module successfully found in GAC. FileName:'{0}', Vesrion:'{1}'", foundInGac.FileName, foundInGac.FileVersion);
                    var m = Context.DomainServices.ParnianModule;
                    // The status is read again before IsActive is checked.
                    m.ReadStatus(true);
                    result = result && m.IsActive;
                    if (!result){
                        Unhealthy(String.Format("SharePoint module is not active. PersianCalendar in SharePoint is not available when this modue is not active. Please consider activating this module."));
                    }
                }

                if (result) Healthy("SharePoint module is Ok");
            }
            catch (Exception exp)
            {
                // The log gets the innermost exception's message, while ErrorHealth receives the
                // outer message together with the exception itself.
                log.ErrorFormat("An error occured while trying to verify 'ParnianModule': {0}", exp.GetBaseException().Message);
                ErrorHealth(String.Format("An error occured while trying to CheckHealth of SharePioint module: '{0}' ", exp.Message), exp);
            }
            return result;
        }


    }
}
