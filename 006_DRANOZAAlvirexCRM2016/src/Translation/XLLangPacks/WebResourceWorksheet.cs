/*
 * Presents an Excel XML worksheet of web resource labels as rows and as grouped resources. Rows
 * after the first two are data rows: cell 0 holds the name, cell 1 the object id, cell 2 the
 * display name, and further columns are found by language code through GetColumnNumber.
 * GetWebResources groups consecutive rows sharing an object id into one WebResource. A WebResource
 * stores a multi-line text as one line per row for a given language, adding or deleting rows
 * through the parent sheet. OnBeforeSave deletes rows that fail validation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    public class WebResourceWorksheet : ExcelXmlWorksheet
    {
        /// <summary>
        /// Wraps an already loaded worksheet by passing its node, namespace manager, rows and
        /// parent file to the base constructor.
        /// </summary>
        internal WebResourceWorksheet(ExcelXmlWorksheet _base) : base(_base.XmlNode, _base.NamespaceManager, _base.GetRows(false), _base.ParentFile)
        {
            HeaderRow = 1;
        }

        public override string GetKey(ExcelXmlSheetRow row)
        {
            // The object id in the second cell is the row key; rows without one get a fresh GUID,
            // so two such rows never share a key.
            return row.Cells.Count > 1 && row.Cells[1] != null ? row.Cells[1].Value : Guid.NewGuid().ToString();
        }

      

        public override void OnBeforeSave()
        {
            // WebResources builds a new list on each access, so deleting rows inside this loop
            // does not disturb the list being enumerated.
            foreach (var r in WebResources)
            {
                if (!r.IsValid)
                    DeleteRow(r);
            }
        }
        public WebResource GetByFileName(String name)
        {
            // Case-insensitive match on the file-name part of each resource's Name; the first
            // group in sheet order wins, and a null name argument throws.
            return GetWebResources(false).Where(x => x.FileName.ToLowerInvariant() == name.ToLowerInvariant()).FirstOrDefault();
        }
        public List<WebResourceRow> WebResources
        {
            get
            {
                // The first two rows are not treated as resources; each remaining row is wrapped
                // anew on every call.
                return this.Rows.Skip(2).Select(x => new WebResourceRow( x as ExcelXmlSheetRow,this)).ToList();
            } 
        }


        public WebResource AddWebResource(String id)
        {
            // Appends one blank row and writes id into its object id cell; the other cells are
            // left for the caller.
            var res = this.AppendRow(); 
            var NewCell = new WebResourceRow(res, this);
            NewCell.ObjectIdCell.Value = id;

            return new WebResource(NewCell);
        }

        public List<WebResource> GetWebResources(bool refersh = false)
        {
            List<WebResource> Res = new List<WebResource>(); 
            var resWebRrow = WebResources;
            WebResource ResWebRrow = null;
            // Each row is compared only with the group started just before it, so ids A, A, B, A
            // yield three resources A, B, A. Rows without a second cell are skipped, and each row
            // with a null id starts its own group.
            foreach (var r in resWebRrow)
            {
                if (r.ObjectIdCell != null)
                {
                    if(ResWebRrow ==null || !ResWebRrow.IsSame(r))
                    {
                        ResWebRrow = new WebResource(r);
                        Res.Add(ResWebRrow);
                    }
                }
            }
            return Res;
        }

        public WebResourceRow AppendLabel()
        {
            // Appends a row to the sheet and returns it wrapped as a WebResourceRow over the same
            // XML node.
            var Row = AppendRow();
            return new WebResourceRow(Row.XmlNode, m_NamespaceManager, this);
        }

        public WebResourceRow GetByKey(String key, String entityName, String columnName)
        {
            throw new NotFiniteNumberException() ;
   
        }
        public override bool Validate(bool Throw)
        {
            // Checks, in order, more than one row, a 1033 column, a 1065 column, then base
            // validation; with Throw true the first failing check throws, otherwise false is
            // returned.
            bool Res = true;
            Res = Res && Rows.Count > 1;
            if (!Res && Throw)
            {
                throw new InvalidProgramException($"We expect more than one columns in 'Localized Labels' sheet.'");
            }
            Res = Res && GetColumnNumber( "1033") != null;
            if (!Res && Throw)
            {
                throw new InvalidProgramException($"Invalid 'Localized Labels' sheet. There is no '1033' column. We expect to have one column for english language (1033).");
            }
            Res = Res && GetColumnNumber( "1065") != null;
            if (!Res && Throw)
            {
                throw new InvalidProgramException($"Invalid 'Localized Labels' sheet. There is no '1065' column. We expect to have one column for english language (1065).");
            }
            return Res && base.Validate(Throw);
        }

        /// <summary>
        /// A group of rows sharing one object id, anchored on the first row seen; Name, Id and
        /// DisplayName are read from that first row.
        /// </summary>
        public class WebResource {
            List<WebResourceRow> m_rows = default(List<WebResourceRow>);
            WebResourceRow m_firstRow = default(WebResourceRow);

            public WebResourceWorksheet Parent
            {
                get { return FirstRow.Parent; }
            }
            public WebResourceRow FirstRow
            {
                get { return m_firstRow; }
            }
            public WebResource(WebResourceRow row) {
                m_firstRow = row;
            }

            public void AddRow( WebResourceRow row) {
                m_rows.Add(row);
            }
            public string[] Split(String text)
            {
                // Lines are split only on CRLF, so text using bare LF stays on one row.
                return text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            }
            public bool IsSame(WebResourceRow r) {
                // A row with a null id never matches, even when this resource's Id is null.
                return r.ObjectIdCell!=null && r.ObjectIdCell.Value!=null && r.ObjectIdCell.Value == this.Id;
            }

            public List<WebResourceRow> Rows { get {
           
                    return GetRows(false);
                }
            }
            public List<WebResourceRow> GetRows(bool refresh)
            {
                // Collects every data row in the sheet whose id equals the first row's id,
                // wherever it sits, and caches the list until refresh is requested.
                if (m_rows == null || refresh)
                {
                    var id = FirstRow.ObjectIdCell.Value;
                    var parent = this.Parent;
                    this.m_rows = Parent.WebResources.Where(x => x.ObjectIdCell!=null && x.ObjectIdCell.Value!=null && x.ObjectIdCell.Value == id).Select(x => new WebResourceRow(x, parent)).ToList();
                }
                return m_rows;
            }


            /// <summary>
            /// The text is split into lines, one line per row, as GetContent joins them. Three lines
            /// on a single row insert two rows. With 4 rows and 2 lines, rows 3 and 4 are cleared
            /// and deleted.
            /// </summary>
            public void  SetContent(String content, String langCode)
            {
                var Values = Split(content);
                var rows = GetRows(false);
                // Missing rows are created with Parent.InsertRow(FirstRow) and appended to the
                // cached list.
                while (rows.Count < Values.Length)
                    rows.Add(new WebResourceRow(this.Parent.InsertRow(FirstRow), this.Parent));

                for (int i = 0; i < rows.Count; i++)
                {
                    var r = rows[i];
                    // Each row gets the first row's name, id and display name so later grouping by
                    // id finds it.
                    r.NameCell.Value = FirstRow.NameCell.Value;
                     r.ObjectIdCell.Value = FirstRow.ObjectIdCell.Value;
                    r.DisplayNameCell.Value = FirstRow.DisplayNameCell.Value;
                    r.GetLabelCell(langCode).Value = i < Values.Length ? Values[i] : "";
                    if(!(i<Values.Length))
                    Parent.DeleteRow(r);
                }

                // Rebuilds the cache from the sheet so inserted and deleted rows are reflected.
                GetRows(true);
            }
            public string GetContent(String langCode)
            {
                var text = "";
                // Rows are refreshed first, and CRLF follows every non-null label, so the text
                // ends with CRLF: labels a and b give "a\r\nb\r\n", which Split turns into a, b
                // and an empty third line.
                foreach (var r in GetRows(true))
                {
                    if (r.GetLabelCell(langCode) != null && r.GetLabelCell(langCode).Value != null)
                    {
                        text += r.GetLabelCell(langCode).Value + "\r\n";
                    }
                }
                return text;
            }
         


            public string FileName
            {
              // Empty string when Name is blank; otherwise the part after the last path separator.
              get { return String.IsNullOrWhiteSpace(this.Name) ? string.Empty : Path.GetFileName(this.Name); }
            }

            public string Name {
                get {
                    return   FirstRow.NameCell == null? null: FirstRow.NameCell.Value;
                }
                set {
                    // Updates only rows in the list cached by GetRows.
                    foreach (var r in this.m_rows)
                    {
                        r.NameCell.Value = value;
                    }
                }
            }


            public string Id
            {
                get
                {
                    return FirstRow.ObjectIdCell == null ? null : FirstRow.ObjectIdCell.Value;
                }
                set
                {
                    foreach (var r in this.m_rows)
                    {
                        r.ObjectIdCell.Value = value;
                    }
                }
            }


            public string DisplayName
            {
                get
                {
                    return FirstRow.DisplayNameCell == null ? null: FirstRow.DisplayNameCell.Value;
                }
                set
                {
                    foreach (var r in this.m_rows)
                    {
                        r.DisplayNameCell.Value = value;
                    }
                }
            }

          
        }


        /// <summary>
        /// Fixed-position accessors over a sheet row; the first three cells carry name, id and
        /// display name, and each returns null when the row is shorter.
        /// </summary>
        public  class WebResourceRow : ExcelXmlSheetRow
        {
            public WebResourceWorksheet Parent {
                get { return this.m_Parent as WebResourceWorksheet; }
            }
           
       
            internal WebResourceRow(XmlNode node, XmlNamespaceManager namespaceManager, ExcelXmlWorksheet parent) : base(node, namespaceManager, parent)
            {
         
            }

            internal WebResourceRow(ExcelXmlSheetRow row, WebResourceWorksheet parent):base(row,parent)
            {
            }
            public ExcelXmlSheetCell NameCell { get { return Cells.Count > 0 ? Cells[0] : null; } }
            public ExcelXmlSheetCell ObjectIdCell { get { return Cells.Count > 1 ? Cells[1] : null; } }
            public ExcelXmlSheetCell DisplayNameCell { get { return Cells.Count > 2 ? Cells[2] : null; } }

            public ExcelXmlSheetCell GetLabelCell(string languageCode)
            {
                // Null when the sheet has no column for the language code.
                var no = m_Parent.GetColumnNumber(languageCode);
                return no != null ? Cells[no.Value] : null;
            }
          
            public override bool Validate(bool refresh = false)
            {
                bool Res = true;

                // Sheets with fewer than four rows accept every row. Otherwise rows with an index
                // below 2 pass, any other row passes only when its id parses as a GUID, and a row
                // without an id value fails.
                if (Parent.Rows.Count >= 4)
                {
                    if (RowIndex < 2 && RowIndex!=null)
                    {
                        Res = Res && true;
                    }
                    else if (ObjectIdCell != null && ObjectIdCell.Value != null)
                    {
                        Guid guid;
                        Res = Res && Guid.TryParse(ObjectIdCell.Value, out guid);
                    }
                    else
                    {
                        Res = false;
                    }
                }
              
                return Res;
            }


            

        }
    }
}
