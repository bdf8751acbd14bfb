using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    /// <summary>
    /// This class provides facility to manipulate CRM readable XML ExceL files
    /// </summary>
    public class InformationXmlWorksheet : ExcelXmlWorksheet
    {
        #region Constructors
        /// <summary>
        /// Receive basic xml parsed worksheet instance and converts it
        /// into richer one!
        /// </summary>
        /// <param name="_base"></param>
        internal InformationXmlWorksheet(ExcelXmlWorksheet _base)
            : base(_base.XmlNode, _base.NamespaceManager, _base.GetRows(false),_base.ParentFile)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns 'OrganizationId' value cell
        /// </summary>
        public ExcelXmlSheetCell OrganizationIdCell
        {
            // The value sits in the second cell of the first row. Null is returned, not thrown,
            // when the sheet has no rows or that row has under two cells.
            get { return this.Rows.Count > 0 && this.Rows[0].Cells.Count > 1 ? this.Rows[0].Cells[1] : null; }
        }
        /// <summary>
        /// Returns 'SolutionName' value cell
        /// </summary>
        public ExcelXmlSheetCell SolutionNameCell
        {
            // Solution name is read from the fifth row (index 4), second cell; null if the sheet
            // is shorter.
            get { return this.Rows.Count > 4 && this.Rows[4].Cells.Count > 1 ? this.Rows[4].Cells[1] : null; }
        }
        /// <summary>
        /// Returns 'BaseLanguageId' value cell
        /// </summary>
        public ExcelXmlSheetCell BaseLanguageIdCell
        {
            // Base language is read from the fourth row (index 3), second cell; null if the sheet
            // is shorter.
            get { return this.Rows.Count > 3 && this.Rows[3].Cells.Count > 1 ? this.Rows[3].Cells[1] : null; }
        }
        #endregion
    }

}
