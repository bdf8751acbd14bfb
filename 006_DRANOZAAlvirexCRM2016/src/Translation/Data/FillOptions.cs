/*
 * Holds fill settings that DataTable exposes through Filter: a flag for rows not yet translated
 * and a keyword.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    public class FillOptions
    {
        private bool _onlyNotTranslated;
        public bool OnlyNotTranslated { get => _onlyNotTranslated; set => _onlyNotTranslated= value; }

        private string _keyword;

        public string Keyword { get => _keyword; set => _keyword = value; }
    }
}
