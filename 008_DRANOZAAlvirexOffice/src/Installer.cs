using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.IO;

using DRANOZA;
using System.Diagnostics;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex;
using System.Runtime.CompilerServices;
using DRANOZA.Alvirex.Library;
using System.Reflection;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.Office
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        private DRANOZA.ILogger logger;
        private System.ComponentModel.IContainer components = null;

        

        public Installer()
            : base()
        {
            this.InitializeComponent();
        }
        
       
        public override void Install(IDictionary stateSaver)
        {
            string __CMN_NAME__ = this.GetType().Name + ".Install";
            bool __RET__ = false;

            try
            {
                GNLibInstance<GNLib20, IGNLibInstance>.Initialize(false, x =>
                {
                    x.Parnian().EnableParnianLog = false;
                    x.Parnian().EnableParnianNativeLog = false;
                });
                logger = GNExtensions.GetLogger(typeof(Installer));


                var installpath = Path.GetDirectoryName(this.GetType().Assembly.Location);
                GNLibInstance<GNLib20, IGNLibInstance>.Extensions.GetParnianLibrary().NativeServices.Initialize(true, true, NativeLogLevel.Debug,false, installpath);
                ParnianOfficeContext.Instance.ApplicationServices.ExecuteDefaultInstallationSaga();
                 
                         
                __RET__ = true;
            
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("An error occured: {0}",ex), "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                throw;
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            string __CMN_NAME__ = this.GetType().Name + ".Uninstall";
            bool __RET__ = false;


            try
            {
            }
            catch (System.Exception ex)
            {
                if (logger != null)
                    logger.ReturnsWithError(__CMN_NAME__, "{0}", ex.Message);
            }
            if (logger != null)
                logger.Returns(__RET__, __CMN_NAME__);

		    
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

        }

        #endregion
    }
}
