/*
 * Declares two system-wide settings records for the office module, each tied to a configuration
 * key and built on SimpleConfiguration, whose ResetToDefaults override sets the starting flag
 * values. The installer record also carries a list of selected office application helpers, kept in
 * a plain field and passed in and out through a setter and getter pair.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;


namespace DRANOZA.Alvirex.Office
{
    #region Popup Installer Window Configuratioon
    [ConfigurationItem("OfficeModule.Installer", ConfigurationAppliesTo.SystemWide)]
    public class ParnianOfficeInstallationConfig : SimpleConfiguration<ParnianOfficeInstallationConfig>
    {
        /// <summary>
        /// Stays null until SetSelectedOfficeApplication is called; the getter returns that same
        /// list object, so changes made through either reference are shared.
        /// </summary>
        private List<IOfficeApplicationHelper> _SelectedList;
        public bool PersianFonts { get; set; }
        public bool WidowsService { get; set; }
        public bool PersianKeyboard { get; set; }
        public bool Office { get; set; }
        public bool StartUp { get; set; }
        public bool WindowsPersianCalendar { get; set; }
        /// <summary>
        /// Every installer flag starts enabled except PersianFonts, which starts off.
        /// </summary>
        public override void ResetToDefaults()
        {
            PersianFonts = false;
            PersianKeyboard = true;
            WidowsService = true;
            StartUp = true;
            Office = true;
            WindowsPersianCalendar = true;
        }
        public void SetSelectedOfficeApplication(List<IOfficeApplicationHelper> selection)
        {
            _SelectedList = selection;
        }
        public List<IOfficeApplicationHelper> GetSelectedOfficeApplications()
        {
            return _SelectedList;
        }
    }
    #endregion
    [ConfigurationItem("OfficeModule.ApplyService.Installer", ConfigurationAppliesTo.SystemWide)]
    class ParnianGeneralConfiguration : SimpleConfiguration<ParnianGeneralConfiguration>
    {
        public bool WindowsPersianDate { get; set; }
        public bool WindowsService { get; set; }
        public bool StartUp { get; set; }

        public override void ResetToDefaults()
        {
            WindowsPersianDate = true;
            WindowsService = true;
        }

    }
}
