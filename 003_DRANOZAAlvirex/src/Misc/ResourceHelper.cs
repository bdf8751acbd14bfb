/*
 * Wraps each manifest resource of an assembly in a ResourceManagerEx and returns them as a list,
 * using the constructor's assembly unless another is passed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace DRANOZA.Alvirex.Misc
{
    internal class ResourceHelper : IResourceHelper
    {
        private Assembly _assembly;

        public ResourceHelper(Assembly assembly)
        {
            _assembly = assembly;
        }

        #region IResourceHelper Members

        public System.Collections.Generic.List<IResourceManager> GetManifests()
        {
            return GetManifests(_assembly);
        }

        public System.Collections.Generic.List<IResourceManager> GetManifests(Assembly assembly)
        {
            // Yields an empty list when the assembly has no manifest resources.
            return assembly.GetManifestResourceNames().Select(x => new ResourceManagerEx(assembly, x)).OfType<IResourceManager>().ToList();
        }
        #endregion
    }
}
