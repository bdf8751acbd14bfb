/*
 * Views a worksheet row as one translation entry with fixed column positions. File, Table and Name
 * together form the entry's identity. GetUniqueKey joins them with "!" for index lookups, and
 * GetKey builds the same key from the row's own cells.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    using DRANOZA.Alvirex.SharePoint.Localization.XLLangPacks;
    using System;

    public class SPTranslationRow : ExcelXmlSheetRow
    {
        /// <summary>
        /// Column positions shared with ExcelTranslationFile, which writes its header labels at
        /// these indexes.
        /// </summary>
        public static int FileCellIndex = 0;
        public static int TableCellIndex = 1;
        public static int NameCellIndex = 2;
        public static int EnCellIndex = 3;
        public static int FaCellIndex = 4;
        public static int PrsCellIndex = 5;

        public SPTranslationRow(ExcelXmlSheetRow row)
            : base(row, row.ParentSheet)
        {

        }

        /// <summary>
        /// Returns null instead of throwing when the row is shorter than the index, so each named
        /// cell property can be null.
        /// </summary>
        public ExcelXmlSheetCell GetCell(int index)
        {
            return Cells.Count > index ? Cells[index] : null;
        }

        public ExcelXmlSheetCell FileCell
        {
            get
            {
                return GetCell(FileCellIndex);
            }
        }

        public ExcelXmlSheetCell NameCell
        {
            get
            {
                return GetCell(NameCellIndex);
            }
        }

        public ExcelXmlSheetCell EnCell
        {
            get
            {
                return GetCell(EnCellIndex);
            }
        }

        public ExcelXmlSheetCell FaCell
        {
            get
            {
                return GetCell(FaCellIndex);
            }
        }

        public ExcelXmlSheetCell PrsCell
        {
            get
            {
                return GetCell(PrsCellIndex);
            }
        }

        public ExcelXmlSheetCell TableCell
        {
            get
            {
                return GetCell(TableCellIndex);
            }
        }

        /// <summary>
        /// A missing identity cell is replaced by a fresh GUID, so the key cannot match any lookup
        /// or any other row. For example, a row with only the cells "a" and "b" gives "a!b!"
        /// followed by a new GUID.
        /// </summary>
        public override string GetKey()
        {
            var file = Cells.Count > 0 ? Cells[FileCellIndex].Value : System.Guid.NewGuid().ToString();
            var tableName = Cells.Count > TableCellIndex ? Cells[ TableCellIndex].Value : System.Guid.NewGuid().ToString();
            var key = Cells.Count > NameCellIndex ? Cells[NameCellIndex].Value : System.Guid.NewGuid().ToString();
            return GetUniqueKey(file, tableName, key);
        }

        public static string GetUniqueKey(string file, string table, string name)
        {
            return string.Format("{0}!{1}!{2}", file, table, name);
        }
    }
}
