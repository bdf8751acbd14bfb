/*
 * Adds two operations to a table of LocalizedLableRow. The first renders the pending changes as a
 * paged HTML table. The second merges another table's rows into this one. GetAsHtml reads Changes,
 * so it triggers a load and shows what Insert and Merge marked as Added or Modified.
 */
using System;
using System.Linq;
using System.Net;

namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    class LocalizedLabelTable : DataTable<LocalizedLableRow>
    {
        public LocalizedLabelTable(IDataAdaptor<LocalizedLableRow> adaptor) : base(adaptor)
        {
        }
        public string  GetAsHtml(int lentgh=100 , int pageNumber=0)
        {

            // Slot {0} takes the footer and slot {1} the row markup. The template must contain no
            // other braces, because string.Format would reject them.
            string tableTemplate = @"
                <table class='table table-striped'>
                    <th>
                        <tr>
                            <td style='width:5%' id='ID_SYNC_FLIP_SELCTION'><a>Select </a></td>
                            <td style='width:5%'>Status</td>
                            <td style='width:30%'>En </td>
                            <td style='width:30%'>Fa   </td>
                            <td style='width:30%'>Prev </td>
                        </tr>
                    </th>
                    <tfoot>
                        <tr clss='info'>
                        <td colspan='4'> {0} <td>
                        <tr>
                    </tfoot>

                    <tbody>
                        <tr>
                            <td colspan='5'>
                            <div style='overflow-y:auto;height:200px;display:block;'>
                                <table style='width:97%' class='table table-striped'>
                                    {1}
                                </table>
                            </div>
                            <td>
                        </tr>
                    </tbody>
                </table>                                       ";
            // The slots hold the row class ({0}), the status label ({1}), the En, Fa and previous
            // Fa texts ({2} to {4}) and the checked attribute ({5}).
            string row = @"
                <tr class='{0}'>
                    <td style='width:5%'><input aria-target='selector' type='checkbox' {5} /> </td>
                    <td style='width:5%'>{1}</td>
                    <td style='width:30%'>{2}</td>
                    <td style='width:30%'>{3}</td>
                    <td style='width:30%'>{4}</td>
                </tr>";
            var changedList = Changes;
            string rows = "";
            int count = 0;
            // Pages through Changes: with lentgh 100 and pageNumber 2, the first 200 changes are
            // skipped and up to 100 are taken.
            foreach(var item in changedList.Skip(lentgh*pageNumber).Take(lentgh).ToList())
            {
                // Modified maps to success/CHANGE and Added to danger/ADD. Any other status gets
                // no class and the label Delete.
                rows +=  string.Format(row,
                    item.Status == RowStatus.Modified ? "success" : item.Status == RowStatus.Added ? "danger" : "" ,
                    item.Status == RowStatus.Modified ? "CHANGE" : item.Status == RowStatus.Added ? "ADD" : "Delete",
                    WebUtility.HtmlEncode(item.En),
                    WebUtility.HtmlEncode(item.Fa),
                    (item.Original == null ? "": WebUtility.HtmlEncode(item.Original.Fa)),
                    item.DeSelected ? "" : "checked",
                    count
                    );
                count++;
                if (count >lentgh)
                    break;
            }
            // After this step, count indexes the last row shown. A full page of 100 on page 0
            // gives the range 1-100, and an empty list gives 1-0 of 0.
            count--;
            // The footer slots hold the range ({0}-{1}), the total number of changes ({2}), the
            // Modified count ({3}) and the Added count ({4}).
            string tfoot = "<a id='ID_SYNC_PREV'><</a>  {0}-{1} of {2} <a id='ID_SYNC_NEXT'>></a>  Modified:({3}), Added:({4})";
            string footer = string.Format(tfoot, lentgh*pageNumber +1 , lentgh * pageNumber + count + 1, changedList.Count,
                changedList.Where(x=>x.Status==RowStatus.Modified).Count(),changedList.Where(x=>x.Status==RowStatus.Added).Count(),changedList.Where(x=>x.Status==RowStatus.Deleted).Count());
            string output = string.Format(tableTemplate, footer, rows);
            return output;
        }

        /// <summary>
        /// Folds each source row into this table by unique id. Rows that are not found are inserted
        /// as Added.
        /// </summary>
        public void Merge(LocalizedLabelTable source)
        {
            foreach(var row in source.Rows)
            {
                // If this table has not been loaded, the lookup returns null and Insert loads it.
                // Insert then replaces an existing row with the same key outright, marked
                // Modified, instead of merging its fields.
                var target =this.GetByIdString( row.GetUniqueId());
                if (target != null)
                {
                    // Only non-blank source values overwrite, so an empty cell in the source keeps
                    // the target's text. The target's status is not changed here.
                    if (!string.IsNullOrWhiteSpace(row.En))
                        target.En = row.En;
                    if (!string.IsNullOrWhiteSpace(row.Fa))
                        target.Fa = row.Fa;
                    if (!string.IsNullOrWhiteSpace(row.Ar))
                        target.Ar = row.Ar;
                }
                else
                {
                    this.Insert(row);
                }
            }

           
            
        }
    }
}
