/*
 * Shows local HTML pages in a WinForms WebBrowser and exposes them to a module as a clickable
 * view. Initialize extracts the HTML resources of this assembly and of the module's assembly, then
 * loads default.htm. Every navigation first blanks the browser, then pumps the message loop until
 * the page completes or a timeout passes. Each completed load runs BindElements, which localizes
 * elements, hooks their clicks and raises ElementBind. The m_bDocumentComplete flag is reset on
 * navigation and set on completion, which lets Initialize avoid binding twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Library;
using System.Resources;

namespace DRANOZA.Alvirex.Office
{
    public partial class WebBrowserForm : Form, IWebBrowserView
    {
        /// <summary>
        /// Timeouts measured in whole seconds; the ELEMENT_ constants below are element ids looked
        /// up with GetElementByID.
        /// </summary>
        private ILogger logger = GNExtensions.GetLogger(typeof(WebBrowserForm));
        private const int DEFUALT_TIMEOUT = 3;
        public const string ELEMENT_TITLE = "Default";
        public const string ELEMENT_DISPLAYNAME = "DisplayName";
        public const string ELEMENT_DESCRIPTION = "Description";
        public const string ELEMENT_ENABLE = "Enable";
        public const string ELEMENT_SETTINGS = "Settings";
        public const string ELEMENT_DIAGNOSTICS = "Diagnostics";
        public const string ELEMENT_LICENSEMANAGEMENT = "LicenceManagement";
        public const string ELEMENT_HELP = "Help";
        public const string ELEMENT_VERSION = "Version";
        public const string ELEMENT_LICENSEWARNINGIMG = "LicenseWarningImg";
        public const string ELEMENT_ENABLEWARNINGIMG = "EnabledWarningImg";
        public const string ELEMENT_VERSIONWARNINGIMG = "VersionWarningImg";
        IHTMLResourceManager m_HTMLResourceManager;
        private bool m_bDocumentComplete;
        private string m_HTMLRootPath;
        private string m_HTMLModulePath;
        private IParnianModule m_Module;
        ResourceManager _rm;
        /// <summary>
        /// Browser_DocumentCompleted is subscribed here in addition to the designer's handler, so
        /// BindElements runs after every completed load.
        /// </summary>
        public WebBrowserForm()
        {
            InitializeComponent();
            Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(Browser_DocumentCompleted);
            Browser.Navigated += new WebBrowserNavigatedEventHandler(Browser_Navigated);
        }
        /// <summary>
        /// Builds the ResourceManager lazily on first use, from the HTMLStrings resources in this
        /// form's namespace and assembly. ResourceManager.GetString returns null for an unknown
        /// key, and any exception yields an empty string, so callers test with IsNullOrEmpty.
        /// </summary>
        string GetResourceString(string key)
        {
            if (_rm == null)
            {
                Type type = typeof(WebBrowserForm);
                _rm = new ResourceManager(type.Namespace + ".HTMLStrings", type.Assembly);
            }
            try
            {
                return _rm.GetString(key);
            }
            catch { }
            return "";
        }
        void BindElements()
        {
            string method = typeof(WebBrowserForm).Name + ".BindElements";
            bool OP_Result = false;
            try
            {

                // Walks every element in the document, not only top-level ones.
                foreach (HtmlElement elem in Browser.Document.All)
                {
                    // An element whose Resource attribute names a key gets its InnerHtml replaced
                    // by the localized text; if the key yields nothing, the page's own markup
                    // stays.
                    if (!String.IsNullOrEmpty(elem.GetAttribute("Resource")))
                    {
                        try
                        {
                            String value = GetResourceString(elem.GetAttribute("Resource"));
                            if (!String.IsNullOrEmpty(value)) elem.InnerHtml = value;
                        }
                        catch { }
                    }
                    if (!string.IsNullOrEmpty(elem.Id))
                    {
                        // Removing the handler before adding it keeps one subscription per
                        // element, even though binding repeats on every DocumentCompleted and on
                        // Refresh.
                        elem.Click -= elem_Click;
                        elem.Click += elem_Click;
                        if (ElementBind != null)
                        {
                            // ElementBind is raised once per element with an id, with the element
                            // as sender and null event arguments.
                            ElementBind(elem, null);
                        }
                    }
                }
            }
            catch (Exception exp)
            {

                logger.ReturnsWithError(method, "Error :{0}", exp.Message);
            }
            logger.Returns(OP_Result, method);
        }

        /// <summary>
        /// Forwards clicks from any bound element to the host's ElementClicked subscribers.
        /// </summary>
        void elem_Click(object sender, HtmlElementEventArgs e)
        {
            if (ElementClicked != null)
            {
                ElementClicked(sender, e);
            }
        }
        #region IWebBrowserView Members

        /// <summary>
        /// A null module argument makes the form search the startup folder with FindModule.
        /// Extraction failures of the module assembly are only logged as warnings, so loading still
        /// proceeds from the form's own root path.
        /// </summary>
        public bool Initialize(IParnianModule module)
        {
            string method = typeof(WebBrowserForm).Name + ".Initialize";
            bool OP_Result = false;
            try
            {
                m_HTMLResourceManager = GlobalInsance.Default.LibraryServices.HTMLResourceManager;
                logger.Debug(method, "Extracting Resources...");
                OP_Result = m_HTMLResourceManager.Extract(this.GetType().Assembly);
                m_HTMLRootPath = m_HTMLResourceManager.GetDefaultRootPath(this.GetType().Assembly);
                if (module != null)
                    Module = module;
                else
                    Module = FindModule();
                #region IF Module Resource string are placed to HTMLResouce
                try
                {
                    if (Module != null)
                    {
                        OP_Result = m_HTMLResourceManager.Extract(Module.GetType().Assembly);
                        HTMLModulePath = m_HTMLResourceManager.GetDefaultRootPath(Module.GetType().Assembly);
                    }
                }
                catch (Exception exp)
                {
                    logger.Warning(method, "Cannot extract module dll!");
                }
                #endregion
                // Success is judged by whether the DisplayName element exists, not by the
                // navigation result. A missing element throws into the catch, which logs the error
                // and returns false.
                string filename = GetFullPath(m_HTMLRootPath, "default.htm");
                OP_Result = NavigateTo(filename);
                logger.Debug(method, "A:{0} , B:{1}", OP_Result, GetElementByID(ELEMENT_DISPLAYNAME) != null);

                #region
                OP_Result = (GetElementByID(ELEMENT_DISPLAYNAME) != null);
                if (!OP_Result)
                    throw new Exception("Cannot navigate to default page");
                #endregion
                // NavigateTo pumps messages with DoEvents, so DocumentCompleted may already have
                // fired and bound the elements. In that case the flag is true and binding is
                // skipped here.
                if (OP_Result && (!m_bDocumentComplete))
                    BindElements();
            }
            catch (Exception exp)
            {

                logger.ReturnsWithError(method, "Error :{0}", exp.Message);
            }
            logger.Returns(OP_Result, method);
            return OP_Result;
        }
        /// <summary>
        /// Returns the first WelveVex*.dll, in any subfolder, that defines the module type, or null
        /// if none does.
        /// </summary>
        IParnianModule FindModule()
        {
            string method = typeof(WebBrowserForm).Name + ".FindModule";
            String path = Application.StartupPath;
            #region Find Possible List of Modules
            String[] f = Directory.GetFiles(path, "WelveVex*.dll", System.IO.SearchOption.AllDirectories);
            foreach (String file in f)
            {
                Assembly mod = null;
                try
                {
                    // Skips files whose name ends in 32 or 64; for example, WelveVex64.dll is
                    // never loaded.
                    if (!(Path.GetFileNameWithoutExtension(file).EndsWith("32") || Path.GetFileNameWithoutExtension(file).EndsWith("64")))
                    {
                        mod = Assembly.LoadFrom(Path.GetFullPath(file));
                        logger.Debug(method, "Assembly {0} loaded from {1}", mod, file);
                    }
                }
                catch (Exception exp)
                {
                    // Load failures that mention a newer runtime are skipped silently; other
                    // failures are logged, and the search moves on to the next file.
                    if (!exp.Message.Contains("runtime newer than the currently loaded runtime"))
                    {
                        String msg = string.Format("An error occured while trying to load:\r\n '{0}' \r\n Message:{1}", file, exp.Message);
                        logger.ReturnsWithError(method, "Error :{0}", msg);
                    }
                }
                #region Try to create instance of module (Current Assembly)
                if (mod!=null)
                {
                    try
                    {
                        // The first assembly defining this exact type name wins, and later files
                        // are not examined.
                        Type t = mod.GetType("WelveVex.Parnian.Modules.ParnianModule");
                        if (t != null)
                        {
                            logger.Debug(method, "Type {0} is Instantiating ...", t);
                            return (IParnianModule)Activator.CreateInstance(t);
                        }
                    }
                    catch (Exception exp)
                    {

                        logger.ReturnsWithError(method, "Error :{0}", exp.Message);
                    }
                }
                #endregion
            }
            #endregion
            return null;
        }
        /// <summary>
        /// Returns null when either part is null or empty, which NavigateTo treats as a request for
        /// the root Default.htm.
        /// </summary>
        public string GetFullPath(string path, string url)
        {
            if (!(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(url)))
                return string.Format(Path.Combine(path, url));
            return null;

        }
        /// <summary>
        /// Pumps the message loop until the browser reports Complete or the elapsed whole seconds
        /// reach TimeOut. With TimeOut 3, it stops once 3000 ms have passed. Events such as
        /// DocumentCompleted can fire during this loop.
        /// </summary>
        private bool WaitForComplete(int TimeOut)
        {

            Stopwatch chrono = new Stopwatch();
            chrono.Start();
            Application.DoEvents();
            while ((Browser.ReadyState != WebBrowserReadyState.Complete) && ((chrono.ElapsedMilliseconds / 1000) < TimeOut))
                Application.DoEvents();


            return Browser.ReadyState == WebBrowserReadyState.Complete;
        }
        private bool _Navigate(string url, int TimeOut = DEFUALT_TIMEOUT)
        {
            // The flag is cleared before navigating so that it reflects only this load.
            m_bDocumentComplete = false;
            Browser.Navigate(url);
            return WaitForComplete(TimeOut);

        }
        public bool NavigateTo(string url)
        {
            return NavigateTo(url, DEFUALT_TIMEOUT);
        }
        public bool NavigateTo(string url, int WaitTimeOut)
        {
            string method = typeof(WebBrowserForm).Name + ".NavigateTo";
            bool OP_Result = true;
            try
            {
                _Navigate("about:blank");
                if (url != "about:blank")
                {
                    if (String.IsNullOrEmpty(url))
                        url = string.Format(Path.Combine(m_HTMLRootPath, "Default.htm"));
                    logger.Start(method, "Navigating to {0}", url);
                    OP_Result = File.Exists(url);
                    if (OP_Result)
                    {
                        OP_Result = _Navigate("file:///" + url, WaitTimeOut);
                        // The result is replaced by IsValidView, so a load that outlasts the
                        // timeout still counts as success once a non-blank document is present.
                        OP_Result = IsValidView;
                        if (OP_Result)
                            logger.Debug(method, "Document Loaded. Title={0}", Browser.Document.Title);
                    }
                    else
                    {
                        throw new FileNotFoundException("File Not Found.", url);
                    }

                }
                else
                    OP_Result = true;
            }
            catch (Exception exp)
            {

                logger.ReturnsWithError(method, exp.Message);
            }
            logger.Returns(OP_Result, method);
            return OP_Result;
        }
        /// <summary>
        /// True only when a document is loaded and its URL is something other than about:blank.
        /// </summary>
        public bool IsValidView
        {
            get
            {
                bool OP_Result = (Browser.Document != null) && (Browser.Document.Url.ToString() != "about:blank");
                return OP_Result;
            }
        }

        /// <summary>
        /// A positive value shows the form modelessly, keeps pumping messages for that many whole
        /// seconds, then closes it; for example, 2 shows it for about two seconds. Zero or a
        /// negative value shows it as a modal dialog instead.
        /// </summary>
        public void ShowView(int ShowSeconds)
        {
            if (ShowSeconds > 0)
            {
                Show();
                Stopwatch chrono = new Stopwatch();
                chrono.Start();
                while ((chrono.ElapsedMilliseconds / 1000) < ShowSeconds)
                    Application.DoEvents();
                this.Close();
            }
            else
                this.ShowDialog();
        }
        public HtmlElement GetElementByID(string Id)
        {
            return Browser.Document.GetElementById(Id);
        }
        public Uri Url
        {
            get { return Browser.Url; }
        }

        #endregion

        #region IWebBrowserView Members


        public Form GetWindowsForm()
        {
            return this;
        }
        public event HtmlElementEventHandler ElementClicked;
        public event HtmlElementEventHandler ElementBind;

        public IParnianModule Module
        {
            get { return m_Module; }
            set { m_Module = value; }
        }



        public string HTMLModulePath
        {
            get { return m_HTMLModulePath; }
            set { m_HTMLModulePath = value; }
        }
        /// <summary>
        /// Marks the document as incomplete as soon as a new navigation lands, until
        /// DocumentCompleted sets the flag again.
        /// </summary>
        private void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {

            logger.Debug("Browser", "Starts loading document.");
            m_bDocumentComplete = false;
        }

        /// <summary>
        /// Sets the flag before binding; Initialize reads it to tell whether binding has already
        /// happened.
        /// </summary>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            logger.Debug("Browser", "Finished loading document.");
            m_bDocumentComplete = true;
            BindElements();
        }

        #endregion
        #region IOfficeModuleView
        /// <summary>
        /// The inner text toggles between two words, one of which contains the other. The first
        /// branch therefore requires the shorter word and excludes the longer one. The label flips
        /// only if the module's IsActive state actually changed.
        /// </summary>
        private void Enable_Click(object sender, EventArgs e)
        {
            if (GetElementByID(ELEMENT_ENABLE).OuterHtml.Contains("فعال") && !GetElementByID(ELEMENT_ENABLE).OuterHtml.Contains("غیرفعال"))
            {
                Module.Enable();
                if (Module.IsActive)
                    GetElementByID(ELEMENT_ENABLE).InnerText = "غیرفعال";
            }
            else if (GetElementByID(ELEMENT_ENABLE).OuterHtml.Contains("غیرفعال"))
            {
                Module.Disable();
                if (!Module.IsActive)
                    GetElementByID(ELEMENT_ENABLE).InnerText = "فعال";
            }

        }

        private void Settings_Click(object sender, EventArgs e)
        {
            Module.Settings();
        }

        private void Diagnostics_Click(object sender, EventArgs e)
        {
            Module.Diagnostics();
        }

        private void LicenseManagement_Click(object sender, EventArgs e)
        {
            Module.LicenceManagement();
        }

        /// <summary>
        /// When HTMLModulePath was never set, GetFullPath returns null and NavigateTo shows the
        /// root Default.htm instead.
        /// </summary>
        private void Help_Click(object sender, EventArgs e)
        {
            string filename = GetFullPath(m_HTMLModulePath, "ModuleHelp.htm");
            NavigateTo(filename);
        }
        #endregion

        #region Main Help Form - Navigation
        private void PicBHome_Click(object sender, EventArgs e)
        {
            string filename = GetFullPath(m_HTMLRootPath, "Default.htm");
            NavigateTo(filename);
        }

        private void picBAboutUs_Click(object sender, EventArgs e)
        {
            string filename = GetFullPath(m_HTMLRootPath, "AboutUs.htm");
            NavigateTo(filename);
        }

        private void picBHelp_Click(object sender, EventArgs e)
        {
            string filename = GetFullPath(m_HTMLRootPath, "Help.htm");
            NavigateTo(filename);
        }
        #endregion

        #region IHTMLView Member
        /// <summary>
        /// Hides Form.Refresh; it rebinds the current document's elements without reloading the
        /// page.
        /// </summary>
        public new void Refresh()
        {
            BindElements();
        }

        public HtmlElementCollection All
        {
            get { return Browser.Document.All; }
        }

        /// <summary>
        /// With no root, All selects every element in the document and otherwise only the body's
        /// direct children. With a root, it selects that root's descendants or its children. A
        /// visitor returning false stops the walk at once.
        /// </summary>
        public void Accept(IElementVisiotor visitor, object context = null, bool All = true, HtmlElement root = null)
        {
            if (Browser.Document == null)
                return;
            HtmlElementCollection coll=null;
            if (root == null)
            {
                if (All)
                {
                    coll = Browser.Document.All;
                }
                else
                    coll = Browser.Document.Body.Children;
            }
            else
            {
                if (All)
                    coll = root.All;
                else
                    coll = root.Children;
            }
            if (coll == null)
                return;
            foreach (HtmlElement elem in coll)
            {
                if (!visitor.Visit(elem, context))
                    return;

            }

        }

        /// <summary>
        /// Loads about:blank, so NavigateTo performs only its initial blank navigation and returns
        /// true.
        /// </summary>
        public void Clear()
        {
            NavigateTo("about:blank");
        }


        public string DocumentText
        {
            get { return Browser.DocumentText; }
            // Blocks for up to 3 seconds while the new markup loads, so elements can be queried
            // right after assignment.
            set {
                Browser.DocumentText = value;
                WaitForComplete(3);
            }
        }

        /// <summary>
        /// Explicit interface property that maps to the form's own Visible.
        /// </summary>
        bool IWebBrowserView.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        #endregion

        private void Browser_DocumentCompleted_1(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

        }
    }
}
