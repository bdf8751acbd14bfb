/*
 * Internal adaptor with Fill and Update over a DataTable<T>, where T must derive from DataRow.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    internal interface IDataAdaptor <T> where T : DataRow
    {
        void Update(DataTable<T> table);
        void Fill(DataTable<T> table);                                                                                                                 
    }
}
