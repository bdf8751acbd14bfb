/*
 * Wraps an existing worksheet as a display-strings sheet, reusing its XML node, namespace manager,
 * rows and parent file. Strings treats every row after the first as a typed row, where the first
 * two cells hold the entity name and key. Label cells are found by asking the parent sheet for the
 * column number of a language code. The language properties read and write that cell, returning
 * null or ignoring the write when the sheet has no such column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    public class DisplayStringsXmlWorksheet:ExcelXmlWorksheet
    {
        internal DisplayStringsXmlWorksheet(ExcelXmlWorksheet _base)
            : base(_base.XmlNode, _base.NamespaceManager, _base.GetRows(false), _base.ParentFile)
        {

        }

        public List<DisplayStringXmlWorksheetRow> Strings
        {
            get
            {
                // Skip(1) leaves out the header row, and each get builds a new list of new
                // wrappers over the same XML nodes.
                return (from x in Rows.Skip(1)
                        select new DisplayStringXmlWorksheetRow(x.XmlNode, m_NamespaceManager, this)).ToList();
            }
        }

        public class DisplayStringXmlWorksheetRow : ExcelXmlSheetRow
        {
            internal DisplayStringXmlWorksheetRow(XmlNode node, XmlNamespaceManager namespaceManager,ExcelXmlWorksheet parent)
                : base(node, namespaceManager,parent)
            {

            }

            public ExcelXmlSheetCell EntityNameCell
            {
                get { return Cells.Count > 0 ? Cells[0] : null; }
            }

            public ExcelXmlSheetCell KeyCell
            {
                get { return Cells.Count > 1 ? Cells[1] : null; }
            }

            /// <summary>
            /// The column number comes from the parent sheet, so every row resolves a language code
            /// to the same column position.
            /// </summary>
            public ExcelXmlSheetCell GetLabelCell(string languageCode)
            {
                int? n = m_Parent.GetColumnNumber(languageCode);
                return n.HasValue ? Cells[n.Value] : null;
            }

            public string En
            {
                get { return GetLabelCell("1033") == null ? null : GetLabelCell("1033").Value; }
                // A write to a language with no matching column is dropped without error.
                set { ExcelXmlSheetCell c = GetLabelCell("1033"); if (c != null) c.Value = value; }
            }

            public string Fa
            {
                get { return GetLabelCell("1065") == null ? null : GetLabelCell("1065").Value; }
                set { ExcelXmlSheetCell c = GetLabelCell("1065"); if (c != null) c.Value = value; }
            }

            public string Ar
            {
                get { return GetLabelCell("1025") == null ? null : GetLabelCell("1025").Value; }
                set { ExcelXmlSheetCell c = GetLabelCell("1025"); if (c != null) c.Value = value; }
            }
        }
    }
}
