/*
 * Serves as a host-application module for Office add-ins: it turns checkbox states on HTML pages
 * into root-config flags, add-in registrations for a range of Office programs and a licence or
 * dongle check, and it builds tray-icon menus whose clicks open those pages. GetBrowser binds the
 * shared web-browser form to this module and a page controller and caches it in m_BrowserForm, and
 * NavigateToSettings always forces a fresh bind. RegisterAddins, Installer_Install and
 * Installer_Uninstal all walk the OfficeApplicationNames values from Word up to All. Each page
 * value is read from an element's "checked" or "value" attribute, so element ids on the pages must
 * match the ID_ constants and the enum names.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DRANOZA.Alvirex.Asynch;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Office;

namespace DRANOZA.Alvirex.Modules
{
    public class ParnianModule : BaseParnianModule, IParnianModuleEx
    {
        /// <summary>
        /// Element ids looked up on the HTML pages. ApplySettings also uses ID_ShowSplash and
        /// ID_SendLog as root-config keys, so renaming either one changes both the page binding and
        /// the stored key. ID_PROJECT is also the name of a tray menu item and a case in
        /// OfficeMenuItemClick.
        /// </summary>
        public const string ID_PROJECT = "Project";
        public const string ID_AllUsers = "AllUsers";
        public const string ID_RegisterAddin = "RegisterAddin";
        public const string ID_CheckDongle = "CheckDongle";
        public const string ID_ServerIP = "DongleServerIP";
        public const string ID_CheckNetworkDongle = "CheckNetworkDongle";
        public const string ID_ApplySettings = "ApplySettings";
        public const string ID_ShowSplash = "ShowSplash";
        public const string ID_SendLog = "SendLogs";

        /// <summary>
        /// Names of tray menu items. MNU_Settings is looked up, not created, in SetupTrayIconMenu.
        /// MNU_OfficeModuleMenu is checked before the Office submenu is built, which keeps a second
        /// copy from being added.
        /// </summary>
        public const string MNU_OfficeModuleMenu = "OfficeModule";
        public const string MNU_Settings = "mnuSettings";


        /// <summary>
        /// Created when the type is initialized. The constructor is public, so other instances can
        /// still be made.
        /// </summary>
        public static ParnianModule Instance = new ParnianModule();
        /// <summary>
        /// Set and reused by GetBrowser, and replaced whenever GetBrowser decides to rebind.
        /// </summary>
        private WebBrowserForm2 m_BrowserForm;
        private ILogger logger = GNExtensions.GetLogger(typeof(ParnianModule));

        /// <summary>
        /// Fills the identity fields inherited from BaseParnianModule, which describe this module
        /// to the host, and gives it the native-module type with no mock module.
        /// </summary>
        public ParnianModule()
        {
            _Name = "Office2010";
            _DisplayName = "تقویم شمسی برای آفیس";
            _ModuleType = ParnianModuleType.NativeModule;
            _MockModule = "";
            _NativeModule = "DRANOZA.Parnian.Office32.dll";
            _Targets = "PM.exe;";
        }

        #region WebBrowserNavigation

        private bool m_SilentMode;


        public bool SilentMode
        {
            get { return (this.m_SilentMode); }
            set { this.m_SilentMode = value; }
        }

        /// <summary>
        /// Reads two checkboxes from the given page and writes each one to root config. The
        /// attribute is lower-cased and compared with "true", so "True" stores true and any other
        /// text, including "", stores false. When an element is missing, its key is not written and
        /// keeps its earlier value.
        /// </summary>
        public void ApplySettings(WebBrowserControl browser)
        {
            HtmlElement element;
            element = browser.GetElementByID(ID_ShowSplash);
            if (null != element)
            {
                GlobalInsance.Default.NativeLibraryServices.RootConfigWriteBoolean(ID_ShowSplash, element.GetAttribute("checked").ToLower() == "true");
            }

            element = browser.GetElementByID(ID_SendLog);
            if (null != element)
            {
                GlobalInsance.Default.NativeLibraryServices.RootConfigWriteBoolean(ID_SendLog, element.GetAttribute("checked").ToLower() == "true");
            }

        }

        /// <summary>
        /// Rebinds when there is no cached form, when refresh is asked for, when the browser
        /// belongs to another module, or when its controller is a different object from the one
        /// passed in. A null controller leaves the browser's current controller in place. Each
        /// rebind attaches the three event handlers again.
        /// </summary>
        private WebBrowserControl GetBrowser(bool refresh = false, IBrowserController controller = null)
        {
            if ((m_BrowserForm == null) || refresh || (m_BrowserForm.Browser.Module != this) || m_BrowserForm.Browser.Controller != controller)
            {
                this.m_BrowserForm = GlobalInsance.Default.WebBrowserForm;
                // The HTML strings resource is looked up by the namespace of
                // OfficeManagedComHelper plus ".HTMLStrings", inside the assembly that holds this
                // module.
                m_BrowserForm.Browser.HTMLResourceManager = new System.Resources.ResourceManager(typeof(OfficeManagedComHelper).Namespace + ".HTMLStrings", this.GetType().Assembly);
                if (controller != null)
                    m_BrowserForm.Browser.Controller = controller;
                m_BrowserForm.Browser.Initialize(this, null);
                m_BrowserForm.Browser.ElementBind += ElementBind;
                m_BrowserForm.Browser.ElementClicked += Browser_ElementClicked;
                m_BrowserForm.Browser.DocumentCompleted += Browser_DocumentCompleted;

            }

            return m_BrowserForm.Browser;
        }


        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }


        void Browser_ElementClicked(object sender, HtmlElementEventArgs e)
        {
        }



        #endregion

        /// <summary>
        /// Forces a rebind with a newly created SettingPageController, so the settings page gets
        /// its own controller even if the form was last bound to another page. ShowSeconds goes
        /// unchanged to ShowView.
        /// </summary>
        public void NavigateToSettings(bool ShowView, int ShowSeconds = 0)
        {
            WebBrowserControl browser = this.GetBrowser(true, new Office.SettingPageController());

            browser.NavigateTo("Settings.htm");
            browser.ShowView(ShowSeconds);
        }

        /// <summary>
        /// Registers the add-in for each ticked program and unregisters it for each unticked one,
        /// shows an overall message unless Silent is set, and returns the outcome. In silent mode a
        /// failed registration does not change result; only an exception makes it false.
        /// </summary>
        public bool RegisterAddins(WebBrowserControl browser, bool Silent)
        {
            string MethodName = this.GetType().Name + ".ApplySettings";
            bool result = true;

            try
            {
                OfficeHelper helper = new OfficeHelper();
                // Stays true when the AllUsers element is missing, so the add-ins are then handled
                // for the current user only.
                bool currentUserOnly = true;



                logger.Start(MethodName);

                HtmlElement element;

                // The all-users checkbox is read from the inherited Browser, while the program
                // checkboxes below come from the browser argument.
                element = base.Browser.GetElementByID(ID_AllUsers);
                if (element != null)
                {
                    currentUserOnly = !(element.GetAttribute("checked").ToLower() == "true");
                    if (!currentUserOnly)
                        logger.Debug(MethodName, "Settings will be applied to all users");
                    else
                        logger.Debug(MethodName, "Settings will be applied to current user.");
                }
                else
                    logger.Warning(MethodName, "Cannot find AllUsers control.");

                // The loop covers every enum value from Word up to All but not
                // All itself, so the enum order decides which programs are handled. Each
                // element id must match the enum name exactly.
                for (OfficeApplicationNames app = OfficeApplicationNames.Word; app < OfficeApplicationNames.All; app++)
                {
                    element = browser.GetElementByID(app.ToString());
                    // Debug.Assert only acts in debug builds. In a release build a missing element
                    // falls through to the warning branch.
                    System.Diagnostics.Debug.Assert(element != null);

                    if (element != null)
                    {
                        if (element.GetAttribute("checked").ToLower() == "true")
                        {
                            logger.Debug(MethodName, "Trying to register addin for {0}, CurrentUserOnly:{1}", app.ToString(), currentUserOnly);
                            bool isRegistered = helper.RegisterParnianAddin(app, currentUserOnly);

                            if (!isRegistered)
                            {

                                // A failure sets result to false and shows an error only when not
                                // silent. In silent mode it is ignored apart from the log.
                                if (!Silent)
                                {
                                    result = false;
                                    MessageBox.Show(
                                    browser.GetWindowsForm(), string.Format(Office.Properties.Resources.ERR_ADDINFAILED, app.ToString()), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                                }
                            }
                        }
                        else // try unregister
                        {
                            logger.Debug(MethodName, "Trying to unregister addin for {0}, CurrentUserOnly:{1}", app.ToString(), currentUserOnly);
                            // Success is judged by checking registration in both scopes, not by
                            // this return value. An add-in still registered for either the current
                            // user or all users counts as a failure.
                            bool UnRegistered = helper.UnregisterParnianAddin(app, currentUserOnly);

                            bool isRegistered = helper.IsParnianAddinRegistered(app, true) || helper.IsParnianAddinRegistered(app, false);
                            if (isRegistered)
                            {

                                if (!Silent)
                                {
                                    result = false;
                                    MessageBox.Show(
                                    browser.GetWindowsForm(), string.Format(Office.Properties.Resources.ERR_ADDINFAILED, app.ToString()), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

                                    result = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        logger.Warning(MethodName, "Failed to find HtmlElement for {0}", app.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so later programs are not processed, and the caller
                // sees false.
                logger.ReturnsWithError(MethodName, "{0}", ex.Message);
                result = false;
            }

            // Both the success message and the failure message ask Yes or No. Yes closes the
            // page's form, and No leaves it open.
            if (!Silent)
            {
                if (result)
                {
                    DialogResult res = MessageBox.Show(
                       browser.GetWindowsForm(), Office.Properties.Resources.MSG_SUCCEEDED, string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

                    if (res == System.Windows.Forms.DialogResult.Yes)
                        browser.GetWindowsForm().Close();
                }
                else
                {

                    DialogResult res = MessageBox.Show(
                       browser.GetWindowsForm(), Office.Properties.Resources.MSG_FAILED, string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

                    if (res == System.Windows.Forms.DialogResult.Yes)
                        browser.GetWindowsForm().Close();
                }
            }
            // Runs in silent mode as well, and refreshes the inherited Browser rather than the
            // browser argument.
            this.Browser.Refresh();
            logger.Returns(result, MethodName);
            return result;
        }

        /// <summary>
        /// Picks a licence module name from the host executable, passes the dongle settings from
        /// the page to the native library, asks it to check the licence, and shows the result in a
        /// message box. Any exception is logged and the method returns false.
        /// </summary>
        public bool CheckLicense()
        {
            string MethodName = this.GetType().Name + ".CheckLicense";
            logger.Start(MethodName);
            bool IsLicenseOk = false;

            try
            {
                string license = "OFFICE";

                // MainModule is the executable of the current process, so the result depends on
                // which program has loaded this module.
                FileVersionInfo fv = Process.GetCurrentProcess().MainModule.FileVersionInfo;
                // For example, a winproj executable with FileMajorPart 14 gives "PROJECT2010", and
                // 12 gives "PROJECT2007". 15 and every other major version give "PROJECT2013". Any
                // other host keeps "OFFICE".
                if (fv.FileName.ToLower().Contains("winproj"))
                {
                    if (fv.FileMajorPart == 12)
                        license = "PROJECT2007";
                    else if (fv.FileMajorPart == 14)
                        license = "PROJECT2010";
                    else if (fv.FileMajorPart == 15)
                        license = "PROJECT2013";                    
                    else
                        license = "PROJECT2013";
                }

                // Checked after the winproj test, so an internal name containing "parnian"
                // replaces whatever was chosen above with "PROJECT2010".
                if (fv.InternalName.ToLower().Contains("parnian"))
                {
                    license = "PROJECT2010";
                }

                HtmlElement element = base.Browser.GetElementByID(ID_ServerIP);
                HtmlElement el1 = base.Browser.GetElementByID(ID_CheckNetworkDongle);
                
                // Stays empty when the server IP element is missing. A missing network checkbox
                // leaves NetworkDongle false and is logged.
                string ServerIP = "";

                bool NetworkDongle = false;

                if (element != null)
                {
                    ServerIP = element.GetAttribute("value");
                }

                if (el1 != null)
                {
                    NetworkDongle = el1.GetAttribute("checked").ToLower() == "true";
                }
                else
                {
                    logger.Warning(MethodName, "Element with ID:{0} not found", ID_CheckNetworkDongle);
                }

                logger.Talk(MethodName, "Checking Dongle: ModuleName:{0}, UseNetwork:{1}, ServerIP:{2}", license, NetworkDongle, ServerIP);

                // The server IP and network flag are stored on the native services and also passed
                // to CheckLicense as arguments.
                GlobalInsance.Default.NativeLibraryServices.DongleServerIP = ServerIP;
                GlobalInsance.Default.NativeLibraryServices.NetworkDongle = NetworkDongle;
                IsLicenseOk = GlobalInsance.Default.NativeLibraryServices.CheckLicense(license, "", false, true, NetworkDongle, ServerIP, true);



                string lastErrorMessage = GlobalInsance.Default.NativeLibraryServices.LastErrorMessage;
                string strMessage;
                // A message box appears in both outcomes, so this method needs an interactive
                // desktop.
                if (IsLicenseOk)
                {
                    strMessage = Office.Properties.Resources.MSG_LICENSE_SUCCEED;
                    MessageBox.Show(strMessage);
                }
                else
                {
                    strMessage = Office.Properties.Resources.MSG_LICENSE_FAILED;
                    MessageBox.Show(strMessage);
                }
            }
            catch (Exception ex)
            {
                logger.Error(MethodName, "{0}", ex.Message);
            }

            logger.Returns(IsLicenseOk, MethodName);
            return IsLicenseOk;
        }


        /// <summary>
        /// Finds a setup folder and runs every file in it whose full path contains "setup.exe",
        /// waiting for each process to exit before starting the next. If the base directory has
        /// subfolders, the last one whose path contains "Parnian7" is used. If it has none, the
        /// base directory itself is used.
        /// </summary>
        private void InstallOffice2010()
        {
            string libFolder = AppDomain.CurrentDomain.BaseDirectory;
            string[] dirs = Directory.GetDirectories(libFolder);
            string[] files = null;
            string install16Folder = null;

            if (dirs.Length != 0)
            {
                foreach (var item in dirs)
                {
                    if (item.Contains("Parnian7"))
                    {
                        files = Directory.GetFiles(item);
                        install16Folder = item;
                    }
                }
            }
            else
            {
                files = Directory.GetFiles(libFolder);
                install16Folder = libFolder;
            }

            // files stays null when subfolders exist but none of them matches, and then nothing is
            // started.
            if (files != null && files.Length != 0)
            {
                foreach (var item in files)
                {
                    if (item.Contains("setup.exe"))
                    {
                        System.Diagnostics.Process p = new System.Diagnostics.Process();
                        p.StartInfo.WorkingDirectory = install16Folder;

                        p.StartInfo.FileName = item;
                        p.Start();

                        p.WaitForExit();
                    }
                }
            }
        }

        /// <summary>
        /// A failed native library check always makes the result false. Otherwise the result
        /// reflects the folder permission result, and in silent mode that is overwritten by the
        /// registration for the last program in the loop.
        /// </summary>
        public bool Installer_Install(bool SilentMode = false, bool AllUsers = true)
        {
            string MethodName = this.GetType().Name + ".Installer_Install";
            bool result = false;
            bool nativeLibraryOk = false;
            try
            {
                logger.Start(MethodName, "SilentMode:{0}, AllUsers:{1}", SilentMode, AllUsers);

                // Uses the process's current directory, which need not be the application base
                // directory used by InstallOffice2010.
                GlobalInsance.Default.NativeLibraryServices.ForceRegisterNativeLibraryInFolder(Environment.CurrentDirectory);
                nativeLibraryOk = GlobalInsance.Default.NativeLibraryServices.IsNativeLibraryOk(logIfNotOk: true, DeepCheck: false);

                // The folder is CommonApplicationData\Parnian7. Its permission result becomes the
                // starting value of result.
                string commonAppDatapath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Parnian7");                
                result = GlobalInsance.Default.LibraryServices.GetUtility().SetFullControlFolderPermissionForAllBuiltinUsers(commonAppDatapath, true);                
                if (!result)
                    logger.Warning(MethodName, "Cannot set secturity permission for Parnian.cfg");


                // Silent mode registers every program in the enum range without asking, passing
                // !AllUsers where RegisterAddins passes currentUserOnly. Otherwise the settings
                // page is opened, and result keeps the permission outcome.
                if (SilentMode)
                {
                    OfficeHelper helper = new OfficeHelper();
                    for (OfficeApplicationNames app = OfficeApplicationNames.Word; app < OfficeApplicationNames.All; app++)
                    {
                        logger.Debug(MethodName, "Registering Addin for Office Application:{0}", app.ToString());
                        // Overwritten on each pass, so after the loop result reflects only the
                        // last program handled.
                        result = helper.RegisterParnianAddin(app, !AllUsers);
                        if (result)
                            logger.Debug(MethodName, "Addin successfully registered for {0}", app.ToString());
                        else
                            logger.Debug(MethodName, "Failed to register addin for {0}", app.ToString());
                    }
                }
                else
                {
                    NavigateToSettings(true);
                }
            }
            catch (Exception ex)
            {
                logger.Error(MethodName, "An error occured:{0}", ex.Message);
            }
            // Also applies after an exception, so a native library that passed its check with a
            // false permission result still returns false.
            result = result && nativeLibraryOk;

            logger.Returns(result, MethodName);
            return result;
        }


        /// <summary>
        /// Unregisters the add-in for every program from Word up to All, passing false where
        /// RegisterAddins passes currentUserOnly. A failure for one program is logged and the loop
        /// goes on, but an exception ends it.
        /// </summary>
        public bool Installer_Uninstal()
        {
            string MethodName = this.GetType().Name + ".Installer_Uninstal";
            bool result = false;
            try
            {
                logger.Start(MethodName);

                OfficeHelper helper = new OfficeHelper();
                for (OfficeApplicationNames app = OfficeApplicationNames.Word; app < OfficeApplicationNames.All; app++)
                {
                    logger.Talk(MethodName, "Unregistering Addin for Office Application:{0}", app.ToString());
                    if (helper.UnregisterParnianAddin(app, false))
                        logger.Talk(MethodName, "Addin successfully unregistered for {0}", app.ToString());
                    else
                        logger.Talk(MethodName, "Failed to unregister addin for {0}", app.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.Error(MethodName, "An error occured:{0}", ex.Message);
            }

            logger.Returns(result, MethodName);
            return result;
        }


        /// <summary>
        /// Chooses a page by the clicked item's Name. The case-sensitive strings must match the
        /// names set in SetupTrayIconMenu, and a name with no case does nothing. The log always
        /// reports true.
        /// </summary>
        private void OfficeMenuItemClick(object sender, EventArgs e)
        {
            string MethodName = this.GetType().Name + ".OfficeMenuItemClick";
            try
            {
                logger.Start(MethodName);
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                if (item != null)
                {
                    switch (item.Name)
                    {
                        case "OutLook":
                            NavigateTo("Outlook.htm");
                            break;

                        case ID_PROJECT:
                            NavigateTo("Project.htm");
                            break;

                        case "Word":
                            NavigateTo("Word.htm");
                            break;
                        case "Excel":
                            NavigateTo("Excel.htm");
                            break;
                        case "Access":
                            NavigateTo("Access.htm");
                            break;
                        case "InfoPath":
                            NavigateTo("InfoPath.htm");
                            break;
                        case "PowerPoint":
                            NavigateTo("PowerPoint.htm");
                            break;

                        // The PRIMAVERA tray item built in SetupTrayIconMenu uses its own click
                        // lambda, so this case is reached only by an item named exactly
                        // "Primavera".
                        case "Primavera":
                            NavigateTo("Primavera.htm");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(MethodName, "An error occured:{0}", ex.Message);
            }

            logger.Returns(true, MethodName);
        }

        /// <summary>
        /// Adds the Primavera item, hooks the existing settings item and builds the Office submenu
        /// once. If app is null, the first access to app.TrayIcon throws inside the try, and the
        /// method returns false.
        /// </summary>
        private bool SetupTrayIconMenu(IParnianApplication app)
        {
            string MethodName = this.GetType().Name + ".SetupTrayIconMenu";
            bool result = true;
            ContextMenuStrip menu = null;
            if (app != null)
                menu = app.GetContextMenu();
            try
            {
                logger.Start(MethodName);

                ToolStripMenuItem mnu1 = new ToolStripMenuItem();
                mnu1.Text = ParnianOfficeResources.Instance.PRIMAVERA_MNU;
                mnu1.Name = "PRIMAVERA";
                mnu1.Image = Office.Properties.Resources.Primavera32x32;
                mnu1.ImageScaling = ToolStripItemImageScaling.None;
                mnu1.ImageTransparentColor = Color.Teal;
                // The Primavera page opens through NavigateTo with the arguments true and 0, not
                // through OfficeMenuItemClick.
                mnu1.Click += (x, y) => { SyncInvoke.Invoke(() => { NavigateTo("primavera.htm", true, 0); }); };
                app.TrayIcon.AddModuleMenuItem(this, mnu1);

                //Settings
                if (app.TrayIcon.GetMenuItem(MNU_Settings) != null)
                {
                    ToolStripMenuItem itm = app.TrayIcon.GetMenuItem(MNU_Settings);
                    itm.Click += (x, y) => { SyncInvoke.Invoke(() => { NavigateToSettings(true); }); };
                }


                // The submenu is built only when no item named MNU_OfficeModuleMenu exists yet.
                // Each child's Name must match a case in OfficeMenuItemClick.
                if (app.TrayIcon.GetMenuItem(MNU_OfficeModuleMenu) == null)
                {
                    ToolStripMenuItem mnu = new ToolStripMenuItem();
                    mnu.Text = Office.Properties.Resources.MNU_Office_Module;
                    mnu.Name = MNU_OfficeModuleMenu;
                    //OutLook
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = "OutLook";
                    mnu1.Text = Office.Properties.Resources.MNU_Office_Outlook;
                    mnu1.Image = Office.Properties.Resources.OutLookIcon32x32;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu1.ImageTransparentColor = Color.Teal;                    
                    mnu.DropDownItems.Add(mnu1);
                    //Project
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = ID_PROJECT;
                    mnu1.Text = Office.Properties.Resources.MNU_Office_Project;
                    mnu1.Image = Office.Properties.Resources.MSP2010_32x32;
                    mnu1.ImageTransparentColor = Color.Teal;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu.DropDownItems.Add(mnu1);
                    //Word
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = "Word";
                    mnu1.Text = Office.Properties.Resources.MNU_Office_Word;
                    mnu1.Image = Office.Properties.Resources.Word32x32;
                    mnu1.ImageTransparentColor = Color.Teal;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu.DropDownItems.Add(mnu1);
                    //Excel
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = "Excel";
                    mnu1.Text = Office.Properties.Resources.MNU_Office_Excel;
                    mnu1.Image = Office.Properties.Resources.Excel2010_32x32;
                    mnu1.ImageTransparentColor = Color.Teal;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu.DropDownItems.Add(mnu1);
                    //Access
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = "Access";
                    mnu1.Text = Office.Properties.Resources.MNU_Office_Access;
                    mnu1.Image = Office.Properties.Resources.Access32x32;
                    mnu1.ImageTransparentColor = Color.Teal;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu.DropDownItems.Add(mnu1);
                    //InfoPath
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = "InfoPath";
                    mnu1.Text = Office.Properties.Resources.MNU_Office_InfoPath;
                    mnu1.Image = Office.Properties.Resources.InfoPath32x32;
                    mnu1.ImageTransparentColor = Color.Teal;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu.DropDownItems.Add(mnu1);
                    //PowerPoint
                    mnu1 = new ToolStripMenuItem();
                    mnu1.Click += OfficeMenuItemClick;
                    mnu1.Name = "PowerPoint";
                    mnu1.Text = Office.Properties.Resources.MNU_Office_PowerPoint;
                    mnu1.Image = Office.Properties.Resources.PowerPnt32x32;
                    mnu1.ImageTransparentColor = Color.Teal;
                    mnu1.ImageScaling = ToolStripItemImageScaling.None;
                    mnu.DropDownItems.Add(mnu1);
                    app.TrayIcon.AddModuleMenuItem(this, mnu);
                }
            }
            catch (Exception ex)
            {
                logger.Error(MethodName, "An error occured:{0}", ex.Message);
                result = false;
            }

            logger.Returns(result, MethodName);
            return result;
        }

        /// <summary>
        /// SetupTrayIconMenu catches its own exceptions, and its bool is not checked here, so menu
        /// failures show only in the log and this method still returns true.
        /// </summary>
        public override bool InitializeInParnianApplication(IParnianApplication app)
        {
            string MethodName = this.GetType().Name + ".InitializeParnianApplication";
            bool result = false;
            try
            {
                logger.Start(MethodName);

                SetupTrayIconMenu(app);

                result = true;
            }
            catch (Exception ex)
            {
                logger.Error(MethodName, "An error occured:{0}", ex.Message);
                result = false;
            }

            logger.Returns(result, MethodName);
            return result;
        }

        /// <summary>
        /// Returns true without removing the tray menu items that InitializeInParnianApplication
        /// added.
        /// </summary>
        public override bool FinalizeInParnianApplication(IParnianApplication app)
        {


            return true;
        }

        private IParnianModuleExplorer explorer;

        /// <summary>
        /// Every read fetches the shared explorer again, calls DownloadLatestVersion and reloads
        /// Modules.xml from this assembly's default HTML root path, so each access repeats that
        /// work.
        /// </summary>
        public IParnianModuleExplorer Explorer
        {
            get
            {
                this.explorer = GlobalInsance.Default.LibraryServices.ModuleExplorer;
                IHTMLResourceManager hrm = GlobalInsance.Default.LibraryServices.HTMLResourceManager;
                string dir = hrm.GetDefaultRootPath(this.GetType().Assembly);
                string modulesConfigFilePath = string.Format(System.IO.Path.Combine(dir, "Modules.xml"));
                this.explorer.DownloadLatestVersion();
                this.explorer.Load(modulesConfigFilePath);
                return this.explorer;
            }
        }


        /// <summary>
        /// Maps a page URL to its controller by file name, compared in lower case. For example,
        /// "C:\pages\Settings.HTM" gives "settings.htm" and so the shared
        /// SettingPageController.Instance. A null or empty URL, or one with no file name, gives ""
        /// and falls through to the base class.
        /// </summary>
        public override IBrowserController GetController(string url)
        {

            IBrowserController ctrl = null;
            string fileName = string.IsNullOrEmpty(System.IO.Path.GetFileName(url)) ? "" : System.IO.Path.GetFileName(url);

            switch (fileName.ToLowerInvariant())
            {
                case "settings.htm":
                    ctrl = Office.SettingPageController.Instance;
                    break;
                case ParnianOfficeResources.Constants.PrimaveraControlName:
                    ctrl = ParnianOfficeContext.Instance.Resolve<IBrowserController>(ParnianOfficeResources.Constants.PrimaveraControlName);
                    break;
            }

            // A case that matched but resolved to null also falls back to the base controller.
            return ctrl ?? base.GetController(url);
        }

    }
}
