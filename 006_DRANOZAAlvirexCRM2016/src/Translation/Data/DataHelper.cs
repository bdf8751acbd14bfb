/*
 * Returns a translation data context that reads from and writes to the given Excel XML file by
 * wrapping it in an ExcelDataContext.
 */
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;

namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    class DataHelper
    {
        public static ITranslationDataContext GetDataContext(ExcelXmlFile xl)
        {
           return new Translation.XLLangPacks.ExcelDataContext(xl);
          
        }
    }
}
