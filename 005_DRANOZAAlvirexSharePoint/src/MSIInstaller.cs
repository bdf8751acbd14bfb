/*
 * Runs product setup as an installer action. After the base install step it moves the working
 * directory to the assembly's folder. It then initializes the library with logging on and native
 * library initialization set to Ignore. Next it asks the SharePoint module services to run the
 * default installation saga, with options supplied by the options form. If preliminary fixups call
 * for a restart and the user agrees, an exception aborts setup. Uninstall does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.ServiceContext;

using DRANOZA.Alvirex.SharePoint.Installation;
using DRANOZA.Alvirex.SharePoint.Resources;


namespace DRANOZA.Alvirex.SharePoint
{
    [RunInstaller(true)]
    public partial class MSIInstaller : Installer
    {
        public MSIInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            ILogger log = null;

            try
            {
                // Setting the working directory to the assembly folder makes relative paths used
                // during setup resolve next to the installed files.
                Environment.CurrentDirectory = Path.GetDirectoryName(this.GetType().Assembly.Location);
                GNLibInstance.Initialize(false, x =>
                {
                    x.Parnian().EnableParnianLog = true;
                    // Setup logging goes to its own log file name, set before any logger is
                    // requested.
                    x.LogFileName = "DRANOZA.Parnian.Crm2016.Install.log";

                    x.Parnian().NativeLibraryInitialization =
                        ParnianModuleConfiguration.NativeLibraryInitializationOptions.Ignore;
                });

                log = GNLibInstance.GetLogger(GetType());


                var moduleContext = GNLibInstance.Context.GetContext<IParnianModuleContext>();
                var moduleUtils = SharePointModuleContext.Instance.Utils;
                var moduleApplicationServices = SharePointModuleContext.Instance.ApplicationServices;
                // This check runs before the saga. Answering Yes throws and aborts setup;
                // answering No carries on with installation.
                if (moduleApplicationServices.ShouldRestartDueToPriliminrayFixups())
                {
                    // RightAlign together with RtlReading lays the message out right to left.
                    var restartChoice = MessageBox.Show(ResourceFile.MSG_RESTART_SETUP, "Restart Required",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                                        MessageBoxDefaultButton.Button1,
                                       MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

                    if (restartChoice == DialogResult.Yes)
                        throw new Exception("Restart Required");
                }
                // The callback lets the options form fill in the saga's settings before it runs.
                var result = moduleApplicationServices.ExcecuteDefaultInstallationSaga(x =>
                    {
                        InstallationOptionsForm.Instance.Configure(x);
                    });
            }
            catch (Exception)
            {
                if (Environment.UserInteractive)
                { 
                }

                // Any failure is rethrown, so the installer framework treats the install as
                // failed.
                throw;
            }


        }

        public override void Uninstall(IDictionary savedState)
        {

        }
    }
}
