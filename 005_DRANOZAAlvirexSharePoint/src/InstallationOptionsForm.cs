/*
 * Shows a modal dialog that lets the user pick installation options, then writes the choices back
 * into the options object it was given. Configure loads the current flags into the checkboxes and
 * tries to parent the dialog to a running Windows Installer window. It blocks in ShowDialog until
 * the form closes, then derives the dependent deploy and build flags from the checkbox states.
 */
using DRANOZA.Alvirex.SharePoint.Installation;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.SharePoint
{
    public partial class InstallationOptionsForm : Form
    {
        public static InstallationOptionsForm Instance = new InstallationOptionsForm();

        public InstallationOptionsForm()
        {
            InitializeComponent();
        }
        public DRANOZA.Alvirex.SharePoint.Installation.InstallationOptions Configure(DRANOZA.Alvirex.SharePoint.Installation.InstallationOptions options)
        {
            this.chkPersianDate.Checked = options.InstallPersianDate;
            this.chkLangPack.Checked = options.InstallLangPack;
            this.chkBuild.Checked = options.InPlaceBuild;
            WindowWrapper ownedWindow = null;
            try
            {
                // Looks for an msiexec process whose main window title contains the expected text.
                // Any failure while enumerating processes is swallowed, and the dialog then opens
                // without an owner.
                var ownerProcess = Process.GetProcessesByName("msiexec").Where(i => i.MainWindowTitle != null && i.MainWindowTitle.Contains("Parnian")).FirstOrDefault();
                if (ownerProcess != null)
                {
                    ownedWindow = new WindowWrapper(ownerProcess.MainWindowHandle);
                }
            }
            catch { }

            if (ownedWindow != null)
                this.ShowDialog(ownedWindow);
            else
                this.ShowDialog();

            // These values are read however the dialog was closed, whether through OK or the
            // window's close box.
            options.InstallPersianDate = chkPersianDate.Checked;
            options.InstallLangPack = chkLangPack.Checked;
            options.InPlaceBuild = chkBuild.Checked;
            // The deploy flags follow the language pack choice. Every in-place build flag follows
            // chkBuild, which the form layout hides, so it keeps whatever value options carried
            // in.
            options.DeployAssemblies = options.InstallLangPack;
            options.DeployJs = options.InstallLangPack;
            options.DeployResx = options.InstallLangPack;
            options.InPlaceBuildOpions.BuildAssemblies = options.InPlaceBuild;
            options.InPlaceBuildOpions.BuildContntFiles = options.InPlaceBuild;
            options.InPlaceBuildOpions.BuildJsFiles = options.InPlaceBuild;
            options.InPlaceBuildOpions.BuildResxFiles = options.InPlaceBuild;
            options.InPlaceBuildOpions.ApplyUserTranslation = options.InPlaceBuild;
            // Returns the same instance it was passed, now modified.
            return options;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Adapts a raw window handle to IWin32Window so it can be passed to ShowDialog as the
        /// owner.
        /// </summary>
        private class WindowWrapper : IWin32Window
        {
            public WindowWrapper(System.IntPtr handle)
            {
                _hwnd = handle;
            }

            public System.IntPtr Handle
            {
                get { return _hwnd; }
            }

            private System.IntPtr _hwnd;
        }
    }
}
