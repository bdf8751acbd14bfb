/*
 * Names issues an installation can report: admin access required or organization connection
 * failed.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public enum KnownIssues
    {
        Admin_Access_Required,
        Organization_Connection_Failed
    }
}
