/*
 * Row change states; Normal, the first member, is the default value.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    public enum RowStatus
    {
        Normal,
        Modified,
        Deleted,
        Added
    }
}
