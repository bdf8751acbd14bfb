/*
 * A data row holding one label's Persian, English and Arabic text, identified by an object id and
 * a column name. The three language setters store a value only when it is non-blank and different,
 * and then mark the row Modified through the base class's SetStatus. Id, EntityName, ObjectId,
 * ObjectColumnName and ModifiedOn are plain setters that do not change the status. IsTranslated
 * depends only on the Persian text.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    internal class LocalizedLableRow : DataRow
    {
        int _id;
        string _fa;
        string _en;
        string _ar;
        string _entityname;
        string _objectid;
        string _objectcolumnname;
        DateTime _modifiedOn;

        private void modifies()
        {
            SetStatus(RowStatus.Modified);
        }
        public int Id { get => _id; set => _id = value; }

        public string EntityName { get => _entityname; set => _entityname = value; }

        public string ObjectId { get => _objectid; set => _objectid = value; }

        public string ObjectColumnName { get => _objectcolumnname; set => _objectcolumnname = value; }

        public string Fa
        {
            get
            {
                return _fa ;
            }
            set
            {
                // Null or whitespace values are ignored, so these setters can never clear a
                // language. Assigning the same text again leaves the status unchanged.
                if (string.IsNullOrWhiteSpace(value) == false && value != _fa)
                {
                    _fa = value;
                    modifies();
                }
            }
        }
        public string Ar
        {
            get
            {
                return _ar;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) == false && value != _ar)
                {
                    _ar = value;
                    modifies();
                }
            }
        }
        public string En
        {
            get
            {
                return _en;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) == false && value != _en)
                {
                    _en = value;
                    modifies();
                }
            }
        }
        public DateTime ModifiedOn { get => _modifiedOn; set => _modifiedOn = value; }

        private bool IsPersian(String str)
        {
            // Part of Persian unicode range
            // See http://unicode.org/charts/PDF/U0600.pdf
            if (str != null)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    // Finding one character between U+0627 and U+06CC is enough to return true,
                    // even if the rest of the string is Latin.
                    if (str[i] >= 0x0627 && str[i] <= 0x06CC)
                        return true;
                }
            }
            return false;
        }
       
        public bool IsTranslated
        {
            get
            {
                // En and Ar play no part here; a row with only English or Arabic text reports
                // false.
                return IsPersian(Fa);
            }
        }
        public LocalizedLableRow()
        {
            _id = -1;  
        }
        public override string GetUniqueId()
        {
            // A null part counts as empty, and there is no separator, so "ab"+"c" and "a"+"bc"
            // give the same key "abc".
            return (ObjectId == null ? "" : ObjectId) + (ObjectColumnName == null ? "" : ObjectColumnName);
        }
        public override string ToString()
        {
            return string.Format("{0}", ObjectId);
        }
        public LocalizedLableRow Original
        {
            get
            {
                // The as cast returns null when _original is not a LocalizedLableRow.
                return _original as LocalizedLableRow;
            }
        }
    }
}
