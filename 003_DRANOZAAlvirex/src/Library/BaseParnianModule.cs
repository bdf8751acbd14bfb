using System;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library.Controls;
using Interop.AlvirexNativeLibrary;

namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// Base of the module plug-ins: the module's state as the native library keeps it (valid,
    /// enabled, licensed), and its window, a WebBrowserControl in the shared WebBrowserForm2 whose
    /// page clicks and bindings come back to ElementClicked/ElementBind.
    /// </summary>
    public abstract class BaseParnianModule : IParnianModuleEx
    {
        protected string _Name = "";
        protected string _DisplayName = "";
        protected ParnianModuleType _ModuleType = ParnianModuleType.ManagedModule;
        protected string _MockModule = "";
        protected string _NativeModule = "";
        protected string _Targets = "";
        protected string _Requirements = "";
        protected string _Module = "";
        string _path;

        #region Description

        public virtual string Name { get { return _Name; } }
        public virtual string DisplayName { get { return _DisplayName; } }
        public virtual string Targets { get { return _Targets; } }
        public virtual string Requirements { get { return _Requirements; } }
        public virtual int ModuleType { get { return (int)_ModuleType; } }
        public virtual string NativeModule { get { return _NativeModule; } }
        public virtual string MockModule { get { return _MockModule; } }
        public virtual string Module { get { return _Module; } }

        public virtual string Path
        {
            get { return _path ?? (_path = System.IO.Path.GetDirectoryName(GetType().Assembly.Location)); }
            set { _path = value; }
        }

        #endregion

        #region Status (native module definition)

        public bool IsActive { get; protected set; }
        public bool IsEnabled { get; protected set; }
        public bool IsValid { get; protected set; }
        public bool Islicensed { get; protected set; }

        protected Services.INativeLibraryService NativeServices
        {
            get { return GlobalInsance.Default.NativeLibraryServices; }
        }

        string EnabledKey { get { return Name + ".Enabled"; } }

        public INativeAlvirexModuleDef GetModuleDef()
        {
            var manager = NativeServices.GetModuleManager();
            return manager == null ? null : manager.AddModule(Name);
        }

        /// <summary>Valid: the native library knows the module; active: valid, enabled and licensed.</summary>
        public virtual void ReadStatus(bool reRead)
        {
            var def = GetModuleDef();
            IsValid = def != null && def.IsValid;
            IsEnabled = NativeServices.RootConfigReadBoolean(EnabledKey, false);
            Islicensed = IsValid && NativeServices.CheckLicense(Name);
            IsActive = IsValid && IsEnabled && Islicensed;
        }

        public virtual bool DoEnable()
        {
            if (GetModuleDef() == null)
                return false;
            NativeServices.RootConfigWriteBoolean(EnabledKey, true);
            ReadStatus(true);
            return IsEnabled;
        }

        public virtual bool DoDisable()
        {
            NativeServices.RootConfigWriteBoolean(EnabledKey, false);
            ReadStatus(true);
            return !IsEnabled;
        }

        #endregion

        #region Actions

        public virtual void Enable()
        {
            DoEnable();
        }

        public virtual void Disable()
        {
            DoDisable();
        }

        public virtual void Settings()
        {
            NavigateTo("Settings.htm", true, 0);
        }

        public virtual void Diagnostics()
        {
            new ModuleBaseForm(this).Run(ModuleBaseForm.FormMode.Diagnostics, true);
        }

        public virtual void LicenceManagement()
        {
            new LicenseManagementForm(this).ShowDialog();
        }

        public virtual DiagnosticsItems DiagnosticItems { get { return new DiagnosticsItems(); } }
        public virtual DiagnosticsItems InstallDiagnosticItems { get { return new DiagnosticsItems(); } }
        public virtual DiagnosticsItems UninstallDiagnosticItems { get { return new DiagnosticsItems(); } }

        public virtual string ShowHelp()
        {
            return "";
        }

        /// <summary>Opens the module's home page (or the page given) in the module window and waits for it to close.</summary>
        public virtual int Launch(string arg)
        {
            NavigateTo(string.IsNullOrEmpty(arg) ? "Default.htm" : arg, true, 0);
            return 0;
        }

        public virtual bool InitializeInParnianApplication(IParnianApplication app)
        {
            return true;
        }

        public virtual bool FinalizeInParnianApplication(IParnianApplication app)
        {
            return true;
        }

        #endregion

        #region Page

        public WebBrowserControl Browser
        {
            get { return GlobalInsance.Default.WebBrowserForm.Browser; }
        }

        /// <summary>The controller of a page; null lets the module bind the page itself (InitializeControls).</summary>
        public virtual IBrowserController GetController(string path)
        {
            return null;
        }

        public virtual void InitializeControls()
        {
        }

        public virtual void ElementClicked(object sender, HtmlElementEventArgs e)
        {
        }

        public virtual void ElementBind(object sender, HtmlElementEventArgs e)
        {
        }

        /// <summary>Binds the shared browser to this module (pages, clicks, bindings) when it shows another one.</summary>
        protected WebBrowserControl GetBrowser()
        {
            var browser = Browser;
            if (browser.Module != this)
            {
                browser.Initialize(this, null);
                browser.ElementClicked += ElementClicked;
                browser.ElementBind += ElementBind;
            }
            return browser;
        }

        public bool NavigateTo(string url)
        {
            return GetBrowser().NavigateTo(url);
        }

        /// <summary>seconds: 0 shows the window modally, a negative value shows it modeless.</summary>
        public bool NavigateTo(string url, bool show, int seconds)
        {
            var browser = GetBrowser();
            bool result = browser.NavigateTo(url);
            if (show)
            {
                var form = browser.GetWindowsForm();
                if (seconds == 0) form.ShowDialog(); else form.Show();
            }
            return result;
        }

        #endregion
    }

    /// <summary>The module base under its "Alvirex" name.</summary>
    public abstract class BaseAlvirexModule : BaseParnianModule, IAlvirexModuleEx
    {
    }
}
