/*
 * Declares a context utility whose resource path lookup adds an optional nullable addPatch
 * argument, defaulting to null, beyond the service version.
 */
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.P6EPPM
{
    internal interface IP6EPPUtils : IContextUtility<IP6EPPMContext>, IUtilityExtension
    {
        string GetOverridingResourcePath(string fileName, string resourceName, bool overrideExisting, bool? addPatch = null);
    }
}
