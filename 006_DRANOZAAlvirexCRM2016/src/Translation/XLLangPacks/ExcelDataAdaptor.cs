using DRANOZA.Alvirex.CRM2016.Translation.Data;
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    /// <summary>
    /// Maps the 'Localized Labels' rows of a translation workbook to and from LocalizedLableRow
    /// items: Fill reads every label row, Update writes the selected changes back into the sheet.
    /// </summary>
    internal class ExcelDataAdaptor : IDataAdaptor<LocalizedLableRow>
    {
        private readonly ExcelXmlFile _xl;

        public ExcelDataAdaptor(ExcelXmlFile xl)
        {
            _xl = xl;
        }

        public void Fill(DataTable<LocalizedLableRow> table)
        {
            var labels = _xl.LocalizedLabels.Labels;
            int total = labels.Count, n = 0;
            foreach (var label in labels)
            {
                n++;
                LocalizedLableRow row = new LocalizedLableRow();
                row.EntityName = label.EntityName;
                row.ObjectId = label.ObjectId;
                row.ObjectColumnName = label.ObjectColumnName;
                row.En = label.En;
                row.Fa = label.Fa;
                row.Ar = label.Ar;
                if (table.Filter != null)
                {
                    if (table.Filter.OnlyNotTranslated && row.IsTranslated)
                        continue;
                    string keyword = table.Filter.Keyword;
                    if (!string.IsNullOrWhiteSpace(keyword)
                        && !Contains(row.En, keyword) && !Contains(row.Fa, keyword) && !Contains(row.EntityName, keyword))
                        continue;
                }
                table.InternalAdd(row);
                table.ReportProgress((n * 100) / total, row);
            }
        }

        private static bool Contains(string text, string keyword)
        {
            return text != null && text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void Update(DataTable<LocalizedLableRow> table)
        {
            var labels = _xl.LocalizedLabels;
            var changes = table.SelectedChanges;
            int total = changes.Count, n = 0;
            foreach (var row in changes)
            {
                try
                {
                    switch (row.Status)
                    {
                        case RowStatus.Modified:
                        case RowStatus.Added:
                            var label = labels.GetByKey(row.ObjectId, row.EntityName, row.ObjectColumnName);
                            if (label == null)
                            {
                                label = labels.AppendLabel();
                                label.EntityNameCell.Value = row.EntityName;
                                label.ObjectIdCell.Value = row.ObjectId;
                                label.ObjectColumnNameCell.Value = row.ObjectColumnName;
                            }
                            label.En = row.En;
                            label.Fa = row.Fa;
                            label.Ar = row.Ar;
                            break;
                        case RowStatus.Deleted:
                            throw new NotSupportedException("Deleting translation entries is not supported.");
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    if (!table.ReportError(row, e))
                        throw new Exception($"An error occured while trying to update this 'DataRow': '{row}', Err:{e}");
                }
                n++;
                table.ReportProgress((n * 100) / total, row);
            }
        }
    }
}
