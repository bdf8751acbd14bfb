/*
 * Declares an adaptor class holding a nested Utility class whose static OpenFile accepts a file
 * name and has an empty body.
 */
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.Data;
using DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.CRM2016.Translation.XMLLangPacks
{
    public class XMLLangPackAdaptor
    {
        public class Utility
        {
            public static void OpenFile(string fileName)
            {
            }
        }
    }
}
