/*
 * Presents one Excel XML file as a translation data context, holding one label table that reads
 * through an adaptor over that file.
 */
using DRANOZA.Alvirex.CRM2016.Translation.Data;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    class ExcelDataContext : ITranslationDataContext
    {
        ExcelXmlFile _xl;
        LocalizedLabelTable _lales;
        public ExcelDataContext(ExcelXmlFile xl)
        {
            _xl = xl;
            // The label table is built once here, so every LocalizedLabels call shares its state
            // until Save.
            _lales = new LocalizedLabelTable(new ExcelDataAdaptor(xl));
        }

        public LocalizedLabelTable LocalizedLabels
        {
            get { return _lales; }
        }

        public DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks.ExcelXmlFile Xl
        {
            get { return _xl; }
        }

        public void Save()
        {
            LocalizedLabels.Save();
        }

        public override string ToString()
        {
            // The context is shown by the file name of its workbook.
            return string.Format("{0}", _xl.FileName);
        }

        public bool IsRepository
        {
            get
            {
                return false;
            }
        }
    }
}
