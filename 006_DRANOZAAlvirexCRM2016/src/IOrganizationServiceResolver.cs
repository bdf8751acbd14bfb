/*
 * Resolves the organization name; the refresh and ask flags both default to false.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    public interface IOrganizationServiceResolver
    {
        string GetOrganizationName(bool refresh = false, bool ask = false);
    }
}
