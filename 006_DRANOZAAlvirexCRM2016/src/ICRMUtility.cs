/*
 * Declares checks for whether the CRM server and two extra files are installed, plus lookups of
 * its install and web-site paths.
 */
using Microsoft.Win32;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface ICRMUtility
    {
        bool IsCRMInstalled();
        string GetCRMInstallationPath();
        string GetCRMWebSitePath();
        bool IsDateFileInstalled();
        bool IsTableFileInstalled();
    }
}
