/*
 * Keeps an in-memory list of rows that an adaptor fills, plus a dictionary from each row's unique
 * key to the row for lookups. Data loads lazily on the first read of Rows or GetData. After
 * loading, each row snapshots itself and the index is rebuilt. Insert adds or replaces rows and
 * marks them Added or Modified, and Changes and SelectedChanges list those rows. Save passes the
 * whole table to the adaptor's Update. Progress and error callbacks let a caller follow or stop
 * long work, and both report methods answer true when no callback is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
   /// <summary>
   /// T must derive from DataRow so the table can read status, set row numbers and ask each row for
   /// its key.
   /// </summary>
   internal class DataTable<T> where T:DataRow
    {
        /// <summary>
        /// Null until the first load; GetData treats null as not yet loaded.
        /// </summary>
        protected List<T> _data;
        protected IDataAdaptor<T> _adaptor;
        /// <summary>
        /// Built by Reindex and kept in step by Insert; GetByIdString returns null while it is
        /// still null.
        /// </summary>
        Dictionary<string, T> _dictionary;
        public DataTable(IDataAdaptor<T> adaptor)
        {
            _data = null;
            _adaptor = adaptor;
        }
        /// <summary>
        /// Requires _data to be loaded; when two rows share a key, the later row in the list wins.
        /// </summary>
        public virtual void Reindex()
        {

            _dictionary = new Dictionary<string, T>();
            foreach (T item in _data)
            {
                string key = item.GetUniqueId();
                if (_dictionary.ContainsKey(key))
                {
                    _dictionary[key] = item;
                }
                else
                {
                    _dictionary.Add(key, item);
                }
            }
        }

        /// <summary>
        /// Loads on first use, or again when refresh is true, discarding the previous list and any
        /// unsaved statuses.
        /// </summary>
        public List<T> GetData(bool refresh=false)
        {
            if (_data == null || refresh)
            {
                // InternalAdd appends to _data, so the list must exist before the adaptor fills
                // through this table.
                _data = new List<T>();
                _adaptor.Fill(this);
                // Each row stores a copy of its loaded state so the values as loaded stay
                // available after edits.
                foreach (T item in _data)
                    item.Clone();
                Reindex();
            }
            return _data;
        }

        /// <summary>
        /// Reading Rows triggers the load on first access.
        /// </summary>
        public List<T> Rows {
            get
            {
                return GetData();
            }
        }

        /// <summary>
        /// Every row whose status is not Normal, kept in list order.
        /// </summary>
        public List<T> Changes
        {
            get
            {
                return this.Rows.Where(x => x.Status != RowStatus.Normal).ToList();
            }
        }
        /// <summary>
        /// Changes without the rows the user deselected.
        /// </summary>
        public List<T> SelectedChanges
        {
            get
            {
                return this.Changes.Where(x => !x.DeSelected ).ToList();
            }
        }
        /// <summary>
        /// Requires _data to exist. Rows are numbered from the current count, so the first row in
        /// an empty list gets 0 and the next gets 1.
        /// </summary>
        public void InternalAdd(T item)
        {
            item.SetStatus(RowStatus.Normal);
            item.RowNumber = this._data.Count;
            _data.Add(item);
        }

        /// <summary>
        /// Builds the index through Reindex when it is missing or when refresh is true, so it has
        /// the same precondition that data is loaded.
        /// </summary>
        private Dictionary<string, T> GetDictionary(bool refresh = false)
        {
            if (_dictionary == null || refresh)
            {
                _dictionary = new Dictionary<string, T>();
                Reindex();
            }
            return _dictionary;
        }
        Dictionary<string, T> Dictionary
        {
            get
            {
                return GetDictionary();
            }
        }

        /// <summary>
        /// Adds a row or replaces the row with the same key. With force true the lookup is skipped:
        /// the row is always marked Added, and any existing row with that key stays in the list
        /// while the index points to the new one.
        /// </summary>
        public void Insert(T item, bool force = false)
        {
            //Check if row exists
            GetData();
            GetDictionary();
            var key = item.GetUniqueId();
            T foundItem = null;
            // The key goes in as a single part, so GetUniqueId returns it unchanged.
            if(!force)
                foundItem = this.GetByIdString(key);
            //Remove the row 
            if (foundItem != null)
            {
                _data.Remove(foundItem);
            }
            // InternalAdd resets the status to Normal, so the real status has to be set after it.
            InternalAdd(item);
            item.SetStatus(foundItem != null ? RowStatus.Modified : RowStatus.Added);

            // Keeps the index pointing at the new row under its key.
            if (Dictionary.ContainsKey(key))
            {
                Dictionary[key] = item;
                return;
            }
            Dictionary.Add(key, item);

        }

        public void Save()
        {
            _adaptor.Update(this);
        }

        /// <summary>
        /// Joins the parts into one key and looks it up in the index. Returns null when the index
        /// has not been built yet or when no row matches.
        /// </summary>
        public T GetByIdString(params string[] items)
        {
            var key = GetUniqueId(items);
            if (_dictionary != null && _dictionary.ContainsKey(key))
                return _dictionary[key];
            return null;
        }
        /// <summary>
        /// Concatenates with no separator, so ("ab","c") and ("a","bc") both give "abc", and no
        /// parts give an empty string.
        /// </summary>
        public string GetUniqueId(params string[] items)
        {
            string key = string.Empty;
            foreach(string item in items)
            {
                key += item;
            }
            return key;
        }


        Func<int, DataRow, bool> _progressCallBack;
        /// <summary>
        /// Returns the callback's answer, or true when no callback is set.
        /// </summary>
        public bool ReportProgress(int value, DataRow row, bool isUpdateProcess=false)
        {
            if (ProgressCallBack != null)
                return ProgressCallBack(value, row);
            return true;
        }
        Func<DataRow, Exception, bool> _errorCallBack;
        /// <summary>
        /// Returns the callback's answer, or true when no callback is set.
        /// </summary>
        public bool ReportError(DataRow row, Exception err)
        {
            if (ErroreCallBack != null)
                return ErroreCallBack(row, err);
            return true;
        }

        public Func<int, DataRow, bool> ProgressCallBack { get => _progressCallBack; set => _progressCallBack = value; }
        public Func<DataRow, Exception, bool> ErroreCallBack { get => _errorCallBack; set => _errorCallBack = value; }

        FillOptions _filter;
     /// <summary>
     /// Fill settings held for the adaptor; this class only stores them.
     /// </summary>
     public FillOptions Filter { get => _filter; set => _filter= value; }
    }
}
