/*
 * Wraps an Excel XML workbook whose first worksheet holds translation strings: a header row, then
 * one row per entry with File, Table, Key, En, Fa and Prs columns. Init checks the workbook's
 * shape, rewrites the header labels and rebuilds the lookup index. Rows are then found through two
 * lazily built caches, one keyed by file, table and key and one keyed by English text. Find and
 * AddTranslationRow append rows one at a time through the XML object model, while the RawAddRows
 * methods splice many rows in as text and reload the whole document.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    using DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks;
    using DRANOZA.Alvirex.ServiceContext;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;

    public class ExcelTranslationFile : ExcelXmlFile
    {
        /// <summary>
        /// Reads and writes the flag on the first worksheet, so it has no state of its own here.
        /// </summary>
        public bool ByPassIndexing
        {
            get { return TranslationSheet.ByPassIndexing; }
            set { TranslationSheet.ByPassIndexing = value; }
        }

        /// <summary>
        /// Maps "file!table!key" to its row; when duplicate keys occur, the first row wins because
        /// AddRowToIndex skips keys it already has.
        /// </summary>
        private Dictionary<string, SPTranslationRow> _index;
        /// <summary>
        /// Maps English text to its row. It is built on first use and is not updated when Find or
        /// AddTranslationRow append rows.
        /// </summary>
        private Dictionary<string, SPTranslationRow> _dictionary;

        public ExcelTranslationFile()
        {
            // Starts from the blank workbook in the resources; the empty index set next is rebuilt
            // by GetIndex on its next call, because it has no entries.
            Load(ContextResources<LocalizationResources, ILocalzationServiceContext>.Instance.BlankExcelWorksheetContent);
            _index = new Dictionary<string, SPTranslationRow>();
        }

        private void AddRowToIndex(SPTranslationRow row)
        {
            var key = row.GetKey();
            if (!_index.ContainsKey(key))
                _index.Add(key, row);
        }

        /// <summary>
        /// Scans the data rows and keeps only those whose En and Fa are both present and differ. A
        /// later row with the same English text replaces an earlier one. Pass refresh true to pick
        /// up rows added since the last build.
        /// </summary>
        public Dictionary<string, SPTranslationRow> GetDictionary(bool refresh = false)
        {
            if (_dictionary == null || refresh)
            {
                _dictionary = new Dictionary<string, SPTranslationRow>();
                foreach (var translationRow in TranslationRows)
                {
                    var en = translationRow.EnCell == null ? null : translationRow.EnCell.Value;
                    var fa = translationRow.FaCell == null ? null : translationRow.FaCell.Value;
                    if (en != null && fa != null && en != fa)
                    {
                        _dictionary[en] = translationRow;
                    }
                }
            }
            return _dictionary;
        }

        public Dictionary<string, SPTranslationRow> GetIndex(bool refresh = false)
        {
            // An empty index is treated like a missing one, so a workbook with no data rows is
            // rescanned on every call.
            if (_index == null || refresh || _index.Count < 1)
            {
                _index = new Dictionary<string, SPTranslationRow>();
                foreach (var translationRow in TranslationRows)
                    AddRowToIndex(translationRow);
            }
            return _index;
        }

        /// <summary>
        /// Requires at least one sheet whose first row has five or more cells, otherwise it throws
        /// InvalidOperationException. It then relabels the header and rebuilds the index from the
        /// rows.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            if (Worksheets.Count < 1)
            {
                throw new InvalidOperationException("Invalid 'Excel Workbook', Workbooks should have at least one worksheet.");
            }


            var sheet = Worksheets[0];
            if (sheet.Rows.Count < 1) throw new InvalidOperationException("Invalid 'Excel Workbook'. The first sheet should at least has one row.");
            var row = sheet.Rows[0];
            if (row.Cells.Count < 5) throw new InvalidOperationException("Invalid 'Excel Workbook'. The first row on the first sheet should have at least has 5 cells.");
            // A header without the Prs column gets an empty sixth cell for the label below.
            ExcelXmlSheetRow.Normalize(row.XmlNode, SPTranslationRow.PrsCellIndex + 1);
            row.Cells[SPTranslationRow.FileCellIndex].Value="File";
            row.Cells[SPTranslationRow.TableCellIndex].Value = "Table";
            row.Cells[SPTranslationRow.NameCellIndex].Value = "Key";
            row.Cells[SPTranslationRow.EnCellIndex].Value = "En";
            row.Cells[SPTranslationRow.FaCellIndex].Value = "Fa";
            row.Cells[SPTranslationRow.PrsCellIndex].Value = "Prs";

            // Rebuilds the index from the current rows, because the cached entries may refer to
            // rows of a previously loaded document.
            GetIndex(true);
        }

        public ExcelXmlWorksheet TranslationSheet
        {
            get { return Worksheets[0]; }
        }

        private static string TranslationWorksheetName = "Strings";

        /// <summary>
        /// Skips the header row and wraps every other row in a new SPTranslationRow each time it is
        /// read, so each access builds a new list.
        /// </summary>
        public List<SPTranslationRow> TranslationRows
        {
            get { return TranslationSheet.Rows.Skip(1).Select(x => new SPTranslationRow(x)).ToList(); }
        }

        /// <summary>
        /// Finds or appends the row for the file, table and key, then overwrites all three text
        /// cells; a null argument becomes an empty string.
        /// </summary>
        public void AddTranslationRow(string fileId, string table, string key, string en = null, string fa = null, string prs = null)
        {
            SPTranslationRow row = Find(fileId, table, key, true);

            row.EnCell.Value = en ?? "";
            row.FaCell.Value = fa ?? "";
            row.PrsCell.Value = prs ?? "";
        }

        /// <summary>
        /// Looks the text up in the English-keyed cache and returns null when it is absent. A null
        /// argument throws from TryGetValue.
        /// </summary>
        public SPTranslationRow Find(string EnValue)
        {
            SPTranslationRow row = null;
            var dictionary = GetDictionary(false);
            return dictionary.TryGetValue(EnValue, out row) ? row : null;
        }

        /// <summary>
        /// Looks up the joined key, for example "f1!Core!Title". When it is missing and add is
        /// true, a new row is appended with those three cells and indexed; otherwise the result is
        /// null.
        /// </summary>
        public SPTranslationRow Find(string fileId, string table, string key, bool add = false)
        {
            SPTranslationRow row = null;
            if (!GetIndex(false).TryGetValue(SPTranslationRow.GetUniqueKey(fileId, table, key), out row) && add)
            {
                row = new SPTranslationRow(TranslationSheet.AppendRow());
                row.FileCell.Value = fileId;
                row.TableCell.Value = table;
                row.NameCell.Value = key;
                AddRowToIndex(row);
            }
            return row;
        }

        /// <summary>
        /// Appends one scratch row whose File cell holds a fresh GUID and whose other cells hold
        /// the placeholders {1} to {5}. Its serialized XML becomes a format template, and one copy
        /// per entry replaces it in the document text.
        /// </summary>
        public void RawAddRows(LocalizationEntry[] rows)
        {
            var row2 = new SPTranslationRow(TranslationSheet.AppendRow());

            var g1 = Guid.NewGuid().ToString();

            row2.FileCell.Value = g1;
            row2.TableCell.Value = "{1}";
            row2.NameCell.Value = "{2}";
            row2.EnCell.Value = "{3}";
            row2.FaCell.Value = "{4}";
            row2.PrsCell.Value = "{5}";

            // The GUID's position in the serialized document marks the scratch row, and the row's
            // start and end tags are found around it.
            var xmldoc = XmlDocument.InnerXml;
            var i = xmldoc.IndexOf(g1);
            // The scratch row's start tag is the last one before the GUID.
            var s = xmldoc.LastIndexOf("<Row", i);
            var e = xmldoc.IndexOf("</Row>", i) + "</Row>".Length;
            var rowStr = xmldoc.Substring(s, e - s).Replace(g1, "{0}");
            var firstPart = xmldoc.Substring(0, s);
            var lastPart = xmldoc.Substring(e, xmldoc.Length - e);

            var sb = new StringBuilder();
            foreach (var row in rows)
            {
                // Each value is XML-escaped and null becomes empty; the values are passed as
                // format arguments, so braces inside them are not parsed.
                sb.Append(string.Format(rowStr,
                    row.File == null ? "" : System.Security.SecurityElement.Escape(row.File),
                    row.Table == null ? "" : System.Security.SecurityElement.Escape(row.Table),
                    row.Name == null ? "" : System.Security.SecurityElement.Escape(row.Name),
                    row.English == null ? "" : System.Security.SecurityElement.Escape(row.English),
                    row.FarsiTranslation == null ? "" : System.Security.SecurityElement.Escape(row.FarsiTranslation),
                    row.Dari == null ? "" : System.Security.SecurityElement.Escape(row.Dari)
                    ));
            }

            // With an empty array, the scratch row is dropped and no row is added. The rebuilt
            // text is then loaded as the new document.
            xmldoc = firstPart + sb.ToString() + lastPart;
            Load(xmldoc);
        }


        /// <summary>
        /// Same scratch-row template as RawAddRows, but the rows are streamed to a file and read
        /// back instead of being built in memory.
        /// </summary>
        public void RawAddRows2(LocalizationEntry[] rows)
        {
            var row2 = new SPTranslationRow(TranslationSheet.AppendRow());

            var g1 = Guid.NewGuid().ToString();

            row2.FileCell.Value = g1;
            row2.TableCell.Value = "{1}";
            row2.NameCell.Value = "{2}";
            row2.EnCell.Value = "{3}";
            row2.FaCell.Value = "{4}";
            row2.PrsCell.Value = "{5}";

            var xmldoc = XmlDocument.InnerXml;
            var i = xmldoc.IndexOf(g1);
            // Takes the first "<Row " found from 120 characters before the GUID onward as the
            // scratch row's start.
            var s = xmldoc.IndexOf("<Row ", i - 120);
            var e = xmldoc.IndexOf("</Row>", i) + "</Row>".Length;
            var rowStr = xmldoc.Substring(s, e - s).Replace(g1, "{0}");
            var firstPart = xmldoc.Substring(0, s);
            var lastPart = xmldoc.Substring(e, xmldoc.Length - e);

            // The relative path resolves against the current working directory; the file is
            // deleted once it has been read back.
            var tempfile = "TEMPFILE.XML";
            var sw = new StreamWriter(tempfile);
            sw.Write(firstPart);
            foreach (var row in rows)
            {
                sw.Write(rowStr,
                    row.File == null ? "" : System.Security.SecurityElement.Escape(row.File),
                    row.Table == null ? "" : System.Security.SecurityElement.Escape(row.Table),
                    row.Name == null ? "" : System.Security.SecurityElement.Escape(row.Name),
                    row.English == null ? "" : System.Security.SecurityElement.Escape(row.English),
                    row.FarsiTranslation == null ? "" : System.Security.SecurityElement.Escape(row.FarsiTranslation),
                    row.Dari == null ? "" : System.Security.SecurityElement.Escape(row.Dari)
                    );
            }
            sw.Write(lastPart);
            sw.Flush();
            sw.Close();
            xmldoc = File.ReadAllText(tempfile);
            File.Delete(tempfile);
            Load(xmldoc);
        }

        /// <summary>
        /// Returns one line per row with fewer than five cells, using the row's zero-based position
        /// in the list; the result is empty when every row passes.
        /// </summary>
        public string ValidateEx()
        {
            StringBuilder sb = new StringBuilder();
            var rows = TranslationSheet.GetRows(true);
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.Cells.Count < 5)
                {
                    sb.AppendLine(string.Format("Error on row [{0}] : CellCount should be greater than 4, it is:{1} ", i, row.Cells.Count));
                }
            }
            return sb.ToString();
        }
    }
}
