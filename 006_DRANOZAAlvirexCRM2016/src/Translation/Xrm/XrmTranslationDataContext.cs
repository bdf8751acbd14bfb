/*
 * Supplies localized-label data from a CRM organization through the ITranslationDataContext
 * contract. Initalize must run before the other members, since only it creates the service.
 * LocalizedLabels then builds its table once on first access, and Save calls that table's Save.
 */
using DRANOZA.Alvirex.CRM2016.Translation.Data;
using Microsoft.Xrm.Sdk;

namespace DRANOZA.Alvirex.CRM2016.Translation.Xrm
{
    class XrmTranslationDataContext : ITranslationDataContext
    {
        public static string Url = "http://crm.example/org";
        private LangPackOrganizationServices _service;
        private LocalizedLabelTable _labels;

        public void Initalize(string url, string organizationName, string userName, string passWord)
        {
            _service = new LangPackOrganizationServices(url, organizationName, userName, passWord);
        }
        public bool IsConnected()
        {
            return _service.IsConnected();
        }

        public LocalizedLabelTable LocalizedLabels
        {
            get
            {
                // Built only once: later calls reuse the same table, so a service change made
                // after the first access is not picked up.
                if (_labels == null)
                {
                    _labels = new LocalizedLabelTable(new XrmDataAdaptor(_service.TryGetService(true, true)));
                }
                return _labels;
            }
        }

        public void Save()
        {
            LocalizedLabels.Save();
        }

        public bool IsRepository
        {
            get { return true; }
        }
    }
}
