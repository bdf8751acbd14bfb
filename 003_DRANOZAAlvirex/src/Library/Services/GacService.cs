/*
 * Installs, checks and removes assemblies in the global assembly cache by delegating to GACHelper,
 * with an optional verified install.
 */
using System.Reflection;

using DRANOZA.Alvirex.Library.GAC;


namespace DRANOZA.Alvirex.Library.Services
{
    public class GacService : IGacService
    {
        public GacService()
        {
        }

        #region IGacService Members

        /// <summary>
        /// With verify, the assembly is loaded to read its name, and any installed copy is removed
        /// first. After GACHelper.Install, the result is replaced by a fresh IsInstalled check. Any
        /// exception, including a load failure, yields false.
        /// </summary>
        public bool Install(string AssemblyFilePath, bool verify = false)
        {
            bool retval = false;
            try
            {
                 
                if (verify)
                {
                    AssemblyName assemblyName = Assembly.LoadFrom(AssemblyFilePath).GetName() ;
                    if (IsInstalled(assemblyName))
                        Uninstall(assemblyName);
                }
                retval = GACHelper.Install(AssemblyFilePath, "Parnian", "Parnian");
                if (verify)
                {
                    retval = IsInstalled(Assembly.LoadFrom(AssemblyFilePath).GetName());
                }
               
            }
            catch
            {
                retval = false;
            }
            return retval;
        }

        public bool IsInstalled(AssemblyName assemblyName)
        {
            return GACHelper.IsInGac(assemblyName, true);
        }

        public bool Uninstall(AssemblyName assemblyName)
        {
            return GACHelper.UnInstall(assemblyName, "Parnian", "Parnian");
        }

        /// <summary>
        /// Ignores what Install returns and reports the outcome by querying the cache for the
        /// assembly's name.
        /// </summary>
        public bool Install(Assembly assembly)
        {
            Install(assembly.Location,false);
            return this.IsInstalled(assembly.GetName());
        }

         
        #endregion
    }
}
