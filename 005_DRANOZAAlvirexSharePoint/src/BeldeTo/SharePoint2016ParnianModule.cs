using System;
using System.IO;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.SharePoint.UI;

namespace DRANOZA.Alvirex.SharePoint.BeldeTo
{
    /// <summary>
    /// The SharePoint module as the native module manager knows it: its status (enabled, valid,
    /// licensed, active), enabling it, its licence form and its window with the settings page.
    /// </summary>
    public class SharePoint2016ParnianModule : IParnianModuleEx
    {
        public const string SETTINGS_PAGE = "settings.htm";
        public static SharePoint2016ParnianModule Instance = new SharePoint2016ParnianModule();
        /// <summary>A type of the BeldeTo assembly that runs inside SharePoint and is installed in the GAC.</summary>
        public static readonly Type BELDETO_ASSEMBLY = typeof(DRANOZA.Parnian.SharePoint.BeldeTo.SharePointBeldeTo);

        static ILogger log = GNExtensions.GetLogger(typeof(SharePoint2016ParnianModule));
        bool _isValid, _isLicensed, _isEnabled;

        static INativeLibraryService Native { get { return NativeLibraryService.Default; } }

        public string Name { get { return SharePointModuleUtility.Instance.IsSharePoint2019Installed() ? "SharePoint2019" : "SharePoint2016"; } }
        public string DisplayName { get { return "نسخه فارسی شیرپوینت"; } }
        public bool IsEnabled { get { return _isEnabled; } }
        public bool IsValid { get { return _isValid; } }
        public bool Islicensed { get { return _isLicensed; } }
        /// <summary>Active when enabled, valid and licensed.</summary>
        public bool IsActive { get { return _isEnabled && _isValid && _isLicensed; } }

        public Interop.AlvirexNativeLibrary.INativeAlvirexModuleDef GetModuleDef()
        {
            var manager = Native.GetModuleManager();
            return manager == null ? null : manager.AddModule(Name);
        }

        /// <summary>Reads the module's state from the native library.</summary>
        public void ReadStatus(bool reRead)
        {
            try
            {
                var def = GetModuleDef();
                _isValid = def != null && def.IsValid;
                _isLicensed = Native.CheckLicense(Name);
                _isEnabled = Native.RootConfigReadBoolean(Name + ".Enabled", false);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to read the module status: {0}", ex.Message);
                _isValid = _isLicensed = false;
            }
        }

        public void RecalculateStatus()
        {
            ReadStatus(true);
        }

        public bool DoEnable()
        {
            Native.RootConfigWriteBoolean(Name + ".Enabled", true);
            ReadStatus(true);
            return _isEnabled;
        }

        public bool DoDisable()
        {
            Native.RootConfigWriteBoolean(Name + ".Enabled", false);
            ReadStatus(true);
            return !_isEnabled;
        }

        public void Enable() { DoEnable(); }
        public void Disable() { DoDisable(); }
        public void Settings() { Launch(""); }
        public void Diagnostics() { }

        public void LicenceManagement()
        {
            using (var dialog = new LicenseManagementForm(this))
                dialog.ShowDialog();
            ReadStatus(true);
        }

        /// <summary>
        /// Create writes the machine-bound licence request to the file; otherwise the licence file
        /// is given to the native library, and the result is its licence check.
        /// </summary>
        internal bool LicenseCommand(bool create, string file)
        {
            if (create)
            {
                var request = string.Format("Module={0}\r\nCPUID={1}\r\nMachine={2}\r\n", Name, Native.GetCurrentMachineCPUID(1), Environment.MachineName);
                File.WriteAllText(file, request);
                return File.Exists(file);
            }
            var def = GetModuleDef();
            if (def != null && !string.IsNullOrEmpty(file)) { def.LicenseFile = file; def.Update(); }
            ReadStatus(true);
            return Islicensed;
        }

        public IBrowserController GetController(string path)
        {
            var fn = Path.GetFileName(path ?? "");
            return fn.ToLowerInvariant().Contains("settings.ht") ? new SettingsPageController() : null;
        }

        public void InitializeControls() { }

        /// <summary>Opens the module window on its settings page.</summary>
        public int Launch(string arg)
        {
            var form = GlobalInsance.Default.WebBrowserForm;
            var controller = GetController(SETTINGS_PAGE);
            form.Browser.Initialize(this, controller);
            form.Browser.NavigateTo(SETTINGS_PAGE);
            if (Application.MessageLoop) form.ShowDialog();
            else Application.Run(form);
            return 0;
        }

        public DiagnosticsItems DiagnosticItems { get { return new DiagnosticsItems(); } }
        public DiagnosticsItems InstallDiagnosticItems { get { return new DiagnosticsItems(); } }
        public DiagnosticsItems UninstallDiagnosticItems { get { return new DiagnosticsItems(); } }
    }
}
