/*
 * Verifies, installs or uninstalls SQL components; each call takes an optional options callback
 * that defaults to null.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public interface ISqlComponentHelper
    {
        bool VerifySqlComponents(Action<InstallationOptions> configure = null);
        bool Install(Action<InstallationOptions> configure = null);
        bool Uninstall(Action<InstallationOptions> configure = null);
    }
}
