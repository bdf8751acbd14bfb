/*
 * Carries the outcome of a diagnostic check (installed version, whether the licence was checked,
 * licence remarks), with a shared static Default instance.
 */
using System;

namespace DRANOZA.Alvirex.Office
{
    public class PrimaveraDiagnosticContext
    {
        public String InstalledVersion { get; set; }
        public bool LicenseChecked { get; set; }
        public String LicenseRemarks { get; set; }
        public PrimaveraDiagnosticContext()
        {
            
        }
        public static PrimaveraDiagnosticContext Default = new PrimaveraDiagnosticContext();
    }
}
