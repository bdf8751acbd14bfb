/*
 * Checks and extracts cached serviceability packages, and reports whether the cache is valid.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public interface IPackageCacheService
    {
        bool IsSeviceablityLatestExtracted();
        bool TryExtractLatestServiceablityPackages();
        bool IsValid();
    }
}
