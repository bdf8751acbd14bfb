/*
 * Base row for the translation tables: it carries a change status, a row number, a CRM id and a
 * deselection flag, and can keep a shallow copy of itself as its original.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    public class DataRow
    {
        protected DataRow _original;
        public RowStatus Status { get; private set; }
        public int RowNumber { get; set; }
       public Guid CrmId { get; set; }
        public bool DeSelected { get; set; }
        public DataRow()
        {
           Status=RowStatus.Normal;
        }
        public void SetStatus(RowStatus status)
        {
            Status = status;
        }
        public virtual string GetUniqueId()
        {

            // Each call yields a new GUID, so base rows never match one another or any key already
            // stored in a table's index.
            return Guid.NewGuid().ToString();
        }


        public void Clone()
        {

            _original = MemberwiseClone() as DataRow;
        }
      
    }
}
