using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Setup custom action of the CRM module: runs the module's default installation saga
    /// (installutil, or GN_Alvirex_Crm2016.DOInstall).
    /// </summary>
    [RunInstaller(true)]
    public class MSIInstaller : Installer
    {
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            Environment.CurrentDirectory = Path.GetDirectoryName(this.GetType().Assembly.Location);
            var application = CrmModuleContext.Instance.ApplicationServices;
            // A restart is asked for only when the preliminary fixups were just applied.
            if (application.ShouldRestartDueToPriliminrayFixups() == true)
                throw new InstallException("Restart Required");
            if (!application.ExecuteDefaultInstallationSaga())
                throw new InstallException("The CRM module installation failed. Please review logs for more details.");
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            CrmModuleContext.Instance.ApplicationServices.ExecuteDefaultUninstallSaga();
        }
    }
}
