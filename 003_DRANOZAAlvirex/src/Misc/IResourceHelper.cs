/*
 * Returns manifest resources as a list of IResourceManager entries.
 */
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Misc
{
    public interface IResourceHelper
    {
        List<IResourceManager> GetManifests();
    }
}
