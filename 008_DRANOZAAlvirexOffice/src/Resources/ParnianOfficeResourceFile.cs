// Strongly typed access to Resources/ParnianOfficeResourceFile.resx.
using System.Resources;

namespace DRANOZA.Alvirex.Office.Resources
{
    public class ParnianOfficeResourceFile
    {
        public static readonly ResourceManager ResourceManager = new ResourceManager("DRANOZA.Alvirex.Office.Resources.ParnianOfficeResourceFile", typeof(ParnianOfficeResourceFile).Assembly);

        public static string SAGA_OFFICE_APPLICATION => ResourceManager.GetString("SAGA_OFFICE_APPLICATION");
        public static string SAGA_OFFICE => ResourceManager.GetString("SAGA_OFFICE");
        public static string SAGA_PARNIAN => ResourceManager.GetString("SAGA_PARNIAN");
        public static string SAGA_PARNIAN_ADDIN_REGISTERATION_DISPLAYNAME => ResourceManager.GetString("SAGA_PARNIAN_ADDIN_REGISTERATION_DISPLAYNAME");
        public static string SAGA_PARNIAN_ADDIN_REGISTERATION_DESCRIPTION => ResourceManager.GetString("SAGA_PARNIAN_ADDIN_REGISTERATION_DESCRIPTION");
        public static string INSTALL_PRIMARY_CAPTION => ResourceManager.GetString("INSTALL_PRIMARY_CAPTION");
        public static string INSTALL_PRIMARY_INPROGRESS => ResourceManager.GetString("INSTALL_PRIMARY_INPROGRESS");
        public static string INSTALL_PRIMARY_SUCCESS => ResourceManager.GetString("INSTALL_PRIMARY_SUCCESS");
        public static string INSTALL_PRIMARY_WARN => ResourceManager.GetString("INSTALL_PRIMARY_WARN");
        public static string INSTALL_PRIMARY_FAIL => ResourceManager.GetString("INSTALL_PRIMARY_FAIL");
        public static string SAGA_APPLY_SETTINGS_DIALOGE_CAPTION => ResourceManager.GetString("SAGA_APPLY_SETTINGS_DIALOGE_CAPTION");
        public static string SAGA_APPLY_SETTINGS_DIALOGE_DEESCRIPTION => ResourceManager.GetString("SAGA_APPLY_SETTINGS_DIALOGE_DEESCRIPTION");
        public static string SAGA_APPLY_SETTINGS_SUCCESS => ResourceManager.GetString("SAGA_APPLY_SETTINGS_SUCCESS");
        public static string SAGA_APPLY_SETTINGS_FAILED => ResourceManager.GetString("SAGA_APPLY_SETTINGS_FAILED");
        public static string APPLY_OFFICE_SETTINGS_CAPTION => ResourceManager.GetString("APPLY_OFFICE_SETTINGS_CAPTION");
        public static string APPLY_OFFICE_SETTINGS_DESCRIPTION => ResourceManager.GetString("APPLY_OFFICE_SETTINGS_DESCRIPTION");
        public static string SAGA_APPLY_OFFICE_SETTINGS_DISPLAYNAME => ResourceManager.GetString("SAGA_APPLY_OFFICE_SETTINGS_DISPLAYNAME");
        public static string SAGA_APPLY_OFFICE_SETTINGS_DESCRIPTION => ResourceManager.GetString("SAGA_APPLY_OFFICE_SETTINGS_DESCRIPTION");
        public static string SAGA_CHECK_LICENSE_FOR_MODULE_DISPLAYNAME => ResourceManager.GetString("SAGA_CHECK_LICENSE_FOR_MODULE_DISPLAYNAME");
        public static string SAGA_CHECK_LICENSE_FOR_MODULE_DESCRIPTION => ResourceManager.GetString("SAGA_CHECK_LICENSE_FOR_MODULE_DESCRIPTION");
        public static string SAGA_CHECK_LICENSE_CAPTION => ResourceManager.GetString("SAGA_CHECK_LICENSE_CAPTION");
        public static string SAGA_CHECK_LICENSE_DESCRIPTION => ResourceManager.GetString("SAGA_CHECK_LICENSE_DESCRIPTION");
        public static string SAGA_ENABLE_WINDOWS_MODULE => ResourceManager.GetString("SAGA_ENABLE_WINDOWS_MODULE");
        public static string SAGA_WINDOWS_PERSIAN_DATE => ResourceManager.GetString("SAGA_WINDOWS_PERSIAN_DATE");
        public static string PRIMAVERA_DIAGNOSTICS_SAGA => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_SAGA");
        public static string PRIMAVERA_DIAGNOSTICS_SAGA_DESCRIPTION => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_SAGA_DESCRIPTION");
        public static string PRIMAVERA_DIAGNOSTICS_INSTALLATION_SAGA => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_INSTALLATION_SAGA");
        public static string PRIMAVERA_DIAGNOSTICS_INSTALLATION_SAGA_DESCRIPTION => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_INSTALLATION_SAGA_DESCRIPTION");
        public static string PRIMAVERA_DIAGNOSTICS_SAGA_LICENSE => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_SAGA_LICENSE");
        public static string PRIMAVERA_DIAGNOSTICS_SAGA_LICENSE_DESCRIPTION => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_SAGA_LICENSE_DESCRIPTION");
        public static string PRIMAVERA_DIAGNOSTICS_MODULE_SAGA => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_MODULE_SAGA");
        public static string PRIMAVERA_DIAGNOSTICS_MODULE_SAGA_DESCRIPTIOM => ResourceManager.GetString("PRIMAVERA_DIAGNOSTICS_MODULE_SAGA_DESCRIPTIOM");
        public static string MNU_PRIMAVERA => ResourceManager.GetString("MNU_PRIMAVERA");
    }
}
