/*
 * Hosts a WinForms WebBrowser and drives local HTML pages that are extracted from assemblies.
 * Initialize extracts the HTML of this assembly and of a module (either given or found by scanning
 * DLLs) into a root folder and a module folder. NavigateTo resolves a page name against those
 * folders and loads it as a file URL, pumping messages until the browser is ready. Each finished
 * top-level page runs Browser_DocumentCompleted, which picks a controller from the module by page
 * path, raises DocumentCompleted and then calls BindElements. Binding creates components from
 * elements with a Component attribute, fills Resource elements from a string table, maps Id
 * elements onto WebControl objects, wires clicks to ElementClicked, and repoints img, link and a
 * references to files in the module or root folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Library.Controls
{

    public class WebBrowserControl : UserControl, IWebBrowserControl
    {
        #region Fields
        #region Constants
        /// <summary>
        /// The DocumentText setter passes this to WaitForComplete, which compares it with elapsed
        /// milliseconds.
        /// </summary>
        const int DEFUALT_TIMEOUT = 3;
        #endregion

        #region Attribues
        #endregion

        #region Class Members
        #endregion

        #region Intance Members
        /// <summary>
        /// Set in Initialize from the global library services; it extracts embedded HTML from an
        /// assembly and reports that assembly's default root folder.
        /// </summary>
        private IHTMLResourceManager m_HTMLResourceManager;
        ILogger logger = Logger.GetLogger(typeof(WebBrowserForm));
        /// <summary>
        /// Cleared when a navigation starts or the browser reports Navigated; set only when
        /// DocumentCompleted fires for the main page.
        /// </summary>
        private bool m_bDocumentComplete;
        /// <summary>
        /// Folder holding this assembly's extracted HTML; lookups try it after the module folder.
        /// </summary>
        private string m_HTMLRootPath;
        /// <summary>
        /// Folder holding the module's extracted HTML; NavigateTo and FixMissingFileReference
        /// search it first.
        /// </summary>
        private string m_HTMLModulePath;
        private IParnianModule m_Module;
        /// <summary>
        /// Created lazily by GetResourceString when no manager has been assigned through
        /// HTMLResourceManager.
        /// </summary>
        private System.Resources.ResourceManager _rm = null;
        /// <summary>
        /// Keyed by element Id; a refresh bind only detaches the elements, so the objects and their
        /// ids survive page reloads until Initialize replaces the list.
        /// </summary>
        private List<WebControl> m_controls;
        /// <summary>
        /// Elements already turned into components, so the nested BindElements calls made from
        /// BindComponents don't create a second controller for the same element.
        /// </summary>
        private List<HtmlElement> m_componentElements = new List<HtmlElement>();

        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// The browser handlers are attached once, here; Initialize clears only the public events,
        /// not these handlers.
        /// </summary>
        public WebBrowserControl()
        {
            InitializeComponent();
            m_controls = new List<WebControl>();
            Components = new List<IBrowserComponent>();
            Browser.DocumentCompleted += Browser_DocumentCompleted;
            Browser.Navigated += Browser_Navigated;
        }
        #endregion


        #region Events
        /// <summary>
        /// Raised by elem_Click for every wired element; Initialize removes all subscribers.
        /// </summary>
        public event HtmlElementEventHandler ElementClicked;
        /// <summary>
        /// Raised with null event args for each element that has an Id; after the handler runs, the
        /// element's descendants that have an Id get click wiring, so a handler may insert
        /// clickable markup.
        /// </summary>
        public event HtmlElementEventHandler ElementBind;
        /// <summary>
        /// Raised before BindElements, so subscribers see the page before components, resources and
        /// controls are bound.
        /// </summary>
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;
        #endregion

        #region Public Properties
        #region Controls Properties
        /// <summary>
        /// Replaced on each completed page when a module is set, using the module's controller for
        /// that page path.
        /// </summary>
        public IBrowserController Controller
        {
            get;
            set;
        }

        /// <summary>
        /// Replaced by an empty list whenever BindElements runs with refresh set.
        /// </summary>
        public List<IBrowserComponent> Components
        {
            get;
            private set;
        }

        public System.Resources.ResourceManager HTMLResourceManager
        {
            get
            {
                return _rm;
            }
            set
            {
                _rm = value;
            }
        }

        /// <summary>
        /// Returns "" if the lookup throws; a missing key gives whatever GetString returns. Callers
        /// treat null and empty alike and leave the element unchanged.
        /// </summary>
        private string GetResourceString(string key)
        {
            if (_rm == null)
            {
                _rm = new System.Resources.ResourceManager(typeof(DRANOZA.Alvirex.Resources.HTMLStrings).Namespace + ".HTMLStrings", GetType().Assembly);
            }
            string value;
            try
            {
                value = _rm.GetString(key);
            }
            catch
            {
                value = "";
            }
            return value;
        }
        private string FixMissingFileReference(string fileName)
        {
            string value = "";
            try
            {
                string name = Path.GetFileName(fileName);
                string finalPath;
                if (!string.IsNullOrEmpty(m_HTMLModulePath) && Directory.Exists(m_HTMLModulePath))
                {
                    finalPath = Path.Combine(m_HTMLModulePath, name);
                    if (File.Exists(finalPath))
                    {
                        value = "file:///" + finalPath;
                        return value;
                    }
                }
                if (!string.IsNullOrEmpty(m_HTMLRootPath) && Directory.Exists(m_HTMLRootPath))
                {
                    finalPath = Path.Combine(m_HTMLRootPath, name);
                    if (File.Exists(finalPath))
                    {
                        value = "file:///" + finalPath;
                        return value;
                    }
                }
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// The original value isn't tested, so any image or link whose file name exists in either
        /// folder is pointed at that copy; an empty result leaves the attribute as it was.
        /// </summary>
        private void FixMissingRefrences(HtmlElement elem)
        {
            switch (elem.TagName.ToLower())
            {
                case "img":
                    string attr = elem.GetAttribute("src");
                    attr = FixMissingFileReference(attr);
                    if (!string.IsNullOrEmpty(attr)) elem.SetAttribute("src", attr);
                    break;
                case "link":
                case "a":
                    string attr2 = elem.GetAttribute("href");
                    attr2 = FixMissingFileReference(attr2);
                    if (!string.IsNullOrEmpty(attr2))
                    {
                        elem.SetAttribute("href", attr2);
                    }
                    break;
            }
        }

        /// <summary>
        /// The factory comes from the global context. Controllers it returns as null are skipped,
        /// and the cast to IBrowserComponent throws if a controller doesn't implement it. Each new
        /// component first gets its element and is initialized, then the element's subtree is bound
        /// without resetting the lists.
        /// </summary>
        public void BindComponents(HtmlElementCollection all) 
        {
            var cFactory = GlobalContextNet20.Current.Resolve<IControllerFactory>();
            foreach (HtmlElement elem in all)
            {
                if (!string.IsNullOrEmpty(elem.GetAttribute("Component")) && !m_componentElements.Any(x => x == elem))
                {
                    var c = cFactory.GetController(elem.GetAttribute("Component"));
                    if(c!=null ) {
                        Components.Add((IBrowserComponent)c);
                        m_componentElements.Add(elem);
                        c.Element = elem;
                        c.InitializeComponent(this, elem);
                        this.BindElements(false, elem);
                    }
                }
               
            }
        }
        /// <summary>
        /// With refresh set, the component lists are reset and every WebControl is detached before
        /// rebinding. Errors are logged, not thrown. Success is logged as true once any element has
        /// been processed, even if a later step fails.
        /// </summary>
        public void BindElements(bool refresh=true, HtmlElement element=null)
        {
            string mName = typeof(WebBrowserForm).Name + ".BindElements";
            bool Succes = false;
            HtmlElementCollection all;
            try
            {
                // With no element the whole document is scanned for components. A null document
                // throws here, and the catch below logs it.
                all = element==null?Browser.Document.All:element.All;
                if(refresh) {
                    Components = new List<IBrowserComponent>();
                    m_componentElements = new List<HtmlElement>();
                    m_controls.ForEach(x=>x.SetElement(null));
                }
                BindComponents(all);
                // This loop always covers the whole document, even in the nested call from
                // BindComponents, so Resource, Id and click handling run again for every element;
                // the remove-then-add pairs keep handlers from doubling.
                foreach (HtmlElement item in Browser.Document.All )
                {
                    if (!string.IsNullOrEmpty(item.GetAttribute("Resource")))
                    {
                        try
                        {
                            string str = GetResourceString(item.GetAttribute("Resource"));
                            // Resource strings replace the element's markup; empty or missing
                            // strings keep the existing markup.
                            if (!string.IsNullOrEmpty(str)) item.InnerHtml = str;
                        }
                        catch
                        {
                        }
                    }


                    #region ElementBind Handling
                    if (!string.IsNullOrEmpty(item.Id))
                    {

                        // With add set the lookup never returns null, so the second call returns
                        // the same instance and attaches the element to it.
                        if (GetOrAddControlById(item.Id, true) != null)
                        {
                            GetOrAddControlById(item.Id).SetElement(item);
                        }

                        // Any non-empty NoEvent attribute stops click wiring on this element.
                        if (string.IsNullOrEmpty(item.GetAttribute("NoEvent")))
                        {
                            // Removing first keeps repeated binding from stacking the same
                            // handler.
                            item.Click -= elem_Click;
                            item.Click += elem_Click;
                        }
                        if (ElementBind != null)
                        {
                            int cnt = item.All.Count;
                            ElementBind(item,(HtmlElementEventArgs)null);
                            // Descendants are wired only when ElementBind has subscribers, and
                            // their NoEvent attributes aren't checked.
                            foreach (HtmlElement item2 in item.All)
                            {

                                if (!string.IsNullOrEmpty(item2.Id))
                                {
                                    item2.Click -= elem_Click;
                                    item2.Click += elem_Click;
                                }
                            }
                        }

                    }
                    #endregion

                    Succes = true;
                }

                // References are fixed last, so markup inserted from resource strings or by
                // ElementBind handlers is covered too.
                foreach (HtmlElement item in Browser.Document.All)
                {
                    FixMissingRefrences(item);
                }
           
            }
            catch (Exception ex)
            {
                logger.ReturnsWithError(mName, "Error :{0}", ex.Message);
            }

            logger.Returns(Succes, mName);
        }


        /// <summary>
        /// Forwards the element as sender; args that aren't HtmlElementEventArgs arrive as null.
        /// </summary>
        private void elem_Click(object sender, EventArgs e)
        {
            if (ElementClicked != null)
            {
                ElementClicked(sender, e as HtmlElementEventArgs);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A null controller keeps the current one. Both public events lose all subscribers and
        /// WebControls is replaced. The return value is the root Extract result, or the module
        /// Extract result when a module is present. Module failures are only logged as warnings.
        /// </summary>
        public bool Initialize(IParnianModule module, IBrowserController controller=null)
        {
            string mName = typeof(WebBrowserForm).Name + ".Initialize";
            bool Succes = false;

            Controller = controller ?? Controller;
            m_controls = new List<WebControl>();
            try
            {
                if(ElementBind != null ){
                    foreach (Delegate s in ElementBind.GetInvocationList()) {
                        ElementBind -= (HtmlElementEventHandler)s;
                    }
                }

                if(ElementClicked != null) {
                    foreach(Delegate s in ElementClicked.GetInvocationList()) {
                        ElementClicked -= (HtmlElementEventHandler)s;
                    }
                }
                

                m_HTMLResourceManager = GlobalInsance.Default.LibraryServices.HTMLResourceManager; 
                logger.Debug(mName, "Extracting Resources...");
                Succes = m_HTMLResourceManager.Extract(this.GetType().Assembly);
                m_HTMLRootPath = m_HTMLResourceManager.GetDefaultRootPath(this.GetType().Assembly);

                // A module passed in wins; otherwise the startup folder is scanned for one.
                if (module != null) Module = module;
                else Module = FindModule();

                try
                {
                    if (Module != null)
                    {
                        Succes = m_HTMLResourceManager.Extract(Module.GetType().Assembly);
                        HTMLModulePath = m_HTMLResourceManager.GetDefaultRootPath(Module.GetType().Assembly);
                        // Throws when the control isn't on a form; the inner catch logs a warning,
                        // but HTMLModulePath is already set by then.
                        GetWindowsForm().Text = string.Format(DRANOZA.Alvirex.Resources.Common.ParnianFormCaption, Module.DisplayName);
                    }
                }
                catch (Exception)
                {
                    logger.Warning(mName, "Cannot extract module dll!");
                }
            }
            catch (Exception ex)
            {
                logger.ReturnsWithError(mName, "Error :{0}", ex.Message);
            }

            logger.Returns(Succes, mName);
            return Succes;
        }


        /// <summary>
        /// Searches the startup folder and its subfolders for matching DLLs, skipping names ending
        /// in 32 or 64. The first assembly that contains the module type is instantiated. Load
        /// errors are logged unless the message mentions a newer runtime, and then the search
        /// continues; null means none was found.
        /// </summary>
        private IParnianModule FindModule()
        {
            string mName = typeof(WebBrowserForm).Name + ".FindModule";
            string startPath = System.Windows.Forms.Application.StartupPath;
            string[] files = System.IO.Directory.GetFiles(startPath, "WelveVex*.dll", System.IO.SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                System.Reflection.Assembly _assembly = null;
                try
                {
                    // Compares the name without extension, so a file like "Name64.dll" is never
                    // loaded.
                    if (!(System.IO.Path.GetFileNameWithoutExtension(file).EndsWith("32") || System.IO.Path.GetFileNameWithoutExtension(file).EndsWith("64")))
                    {
                        _assembly = System.Reflection.Assembly.LoadFrom(System.IO.Path.GetFullPath(file));
                        logger.Debug(mName, "Assembly {0} loaded from {1}", _assembly, file);
                    }
                }
                catch (Exception err)
                {
                    if (!err.Message.Contains("runtime newer than the currently loaded runtime"))
                    {
                        string message = string.Format("An error occured while trying to load:\r\n '{0}' \r\n Message:{1}", file, err.Message);
                        logger.ReturnsWithError(mName, "Error :{0}", message);
                    }
                }

                if (_assembly != null)
                {
                    try
                    {
                        Type t = _assembly.GetType("WelveVex.Parnian.Modules.ParnianModule");
                        if (t != null)
                        {
                            logger.Debug(mName, "Type {0} is Instantiating ...", t);
                            // Needs a public parameterless constructor; a failure here is caught
                            // below and the next file is tried.
                            return (IParnianModule)Activator.CreateInstance(t);
                        }
                    }
                    catch (Exception err)
                    {
                        logger.ReturnsWithError(mName, "Error :{0}", err.Message);
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns null when either part is empty. NavigateTo then falls back to Default.htm, so
        /// Help_Click with no module folder loads the default page.
        /// </summary>
        public string GetFullPath(string path, string url)
        {
            if (!(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(url))) return string.Format(Path.Combine(path, url));
            else return null;
        }

        /// <summary>
        /// Busy-waits while pumping the message loop, so DocumentCompleted handlers and user input
        /// can run during the wait. Returns whether the browser reached Complete, not whether the
        /// intended page loaded.
        /// </summary>
        private bool WaitForComplete(int TimeOut)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            // This pump runs before the first check, so pending messages are handled even with a
            // zero timeout.
            Application.DoEvents();
            while (Browser.ReadyState != WebBrowserReadyState.Complete && sw.ElapsedMilliseconds < TimeOut)
            {
                Application.DoEvents();
            }

            return Browser.ReadyState == WebBrowserReadyState.Complete;
        }

        /// <summary>
        /// Used by Url when the browser hasn't yet reported a URL.
        /// </summary>
        string m_lastUrl;
        private bool _Navigate(string url, int TimeOut = 300)
        {
            m_bDocumentComplete = false;
            m_lastUrl = url;
            Browser.Navigate(url);
            return WaitForComplete(TimeOut);
        }

        /// <summary>
        /// Uses a 100 ms wait.
        /// </summary>
        public bool NavigateTo(string url)
        {
            return NavigateTo(url, 100);
        }

        /// <summary>
        /// The browser is blanked first, which DocumentCompleted ignores. The page name is resolved
        /// as given, then against the module folder, then the root folder. The result comes from
        /// IsValidView, not from the wait. A missing file throws FileNotFoundException, which the
        /// catch logs, and false is returned.
        /// </summary>
        public bool NavigateTo(string url, int WaitTimeOut)
        {
            string mName = typeof(WebBrowserForm).Name + ".NavigateTo";
            bool Success = true;
            try
            {
                _Navigate("about:blank", 300);
                if (url != "about:blank")
                {
                    if (
                        string.IsNullOrEmpty(url)
                    )
                        url = "Default.htm";
                    // A relative name is first tested against the process working directory.
                    if (!File.Exists(url))
                    {
                        string tmp = "";
                        try
                        {
                            if (!string.IsNullOrEmpty(m_HTMLModulePath)) tmp = Path.Combine(m_HTMLModulePath, url);
                        }
                        catch
                        {
                        }
                        if (File.Exists(tmp)) url = tmp;
                        else
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(m_HTMLRootPath)) tmp = Path.Combine(m_HTMLRootPath, url);
                            }
                            catch
                            {
                            }
                            // The root candidate is taken even if it doesn't exist. With
                            // "Help.htm" absent from the module folder and a root of C:\html, url
                            // becomes C:\html\Help.htm.
                            url = tmp;
                        }
                    }



                    logger.Start(mName, "Navigating to {0}", url);

                    Success = File.Exists(url);
                    if (Success)
                    {
                        Success = _Navigate("file:///" + url, WaitTimeOut);
                        Success = IsValidView;
                        if (Success)
                            logger.Debug(mName, "Document Loaded. Title={0}", Browser.Document.Title);
                    }
                    else
                    {
                        throw new FileNotFoundException("File Not Found.", url);
                    }
                }
                else Success = true;
            }
            catch (Exception ex)
            {
                logger.ReturnsWithError(mName, ex.Message);
            }
            

            logger.Returns(Success, mName);
            return Success;
        }
        /// <summary>
        /// False with no document or while the blank page is shown.
        /// </summary>
        public bool IsValidView
        {
            get
            {
                bool IsValid = Browser.Document != null && Browser.Document.Url.ToString() != "about:blank";
                return IsValid;
            }
        }
        /// <summary>
        /// A positive value shows the form modeless for that many seconds while pumping messages,
        /// then hides it. Zero shows it modally, and a negative value shows it modeless and returns
        /// at once.
        /// </summary>
        public void ShowView(int ShowSeconds)
        {
            // Url is null before any navigation, in which case the default page is loaded.
            if (this.Url == null || string.IsNullOrEmpty(this.Url.AbsolutePath))
            {
                NavigateTo("default.htm");
            }
            if (ShowSeconds > 0)
            {
                GetWindowsForm().Show();
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Integer division on milliseconds: with 2 the loop runs until 2000 ms have
                // elapsed.
                while (sw.ElapsedMilliseconds / 1000 < ShowSeconds)
                {
                    Application.DoEvents();
                }
                GetWindowsForm().Hide();
            }
            else
            {
                if (ShowSeconds == 0) GetWindowsForm().ShowDialog(); else GetWindowsForm().Show();
            }
        }

        /// <summary>
        /// Throws when no document is loaded.
        /// </summary>
        public HtmlElement GetElementByID(string Id)
        {
            return Browser.Document.GetElementById(Id);
        }

        /// <summary>
        /// Falls back to the last requested URL when it parses as absolute; a relative or missing
        /// URL gives null.
        /// </summary>
        public Uri Url
        {
            get
            {
                Uri last;
                return Browser.Url ?? (Uri.TryCreate(m_lastUrl ?? "", UriKind.Absolute, out last) ? last : null);

            }
        }
        /// <summary>
        /// Null when the control isn't hosted on a form; callers here don't check.
        /// </summary>
        public Form GetWindowsForm()
        {
            return this.FindForm();
        }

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
        #endregion

        #endregion

        #region Event Handlers
        void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            logger.Debug("Browser", "Starts loading document.");
            m_bDocumentComplete = false;
        }
        /// <summary>
        /// Completions for the blank page and for frames whose path differs from the browser's URL
        /// are ignored, so this runs once per top-level page. The order is: choose the controller,
        /// raise the event, bind elements, then initialize controls. When the module yields no
        /// controller, the module initializes the controls itself.
        /// </summary>
        void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (e.Url.AbsoluteUri == "about:blank" || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                return;
            logger.Debug("Browser", "Finished loading document.");
            m_bDocumentComplete = true;

            // The lowercased page path is the controller key, so paths that differ only in letter
            // case map to the same controller.
            if (Module != null) Controller = Module.GetController(e.Url == null || e.Url.AbsolutePath == null ? "" : e.Url.AbsolutePath.ToLowerInvariant());
            if (DocumentCompleted != null)
                DocumentCompleted(sender, e);
            BindElements();
            if (Controller != null)
            {
                Controller.InitializeControls(this);
                Controller.DocumentCompleted();
            }
            else if (Module != null)
            {
                Module.InitializeControls();
            }
        }
        #endregion


        void Enable_Click(object sender, EventArgs e)
        {
        }
        void Settings_Click(object sender, EventArgs e)
        {
            Module.Settings();
        }
        void Diagnostics_Click(object sender, EventArgs e)
        {
            Module.Diagnostics();
        }
        void LicenseManagement_Click(object sender, EventArgs e)
        {
            Module.LicenceManagement();
        }
        /// <summary>
        /// Opens the module's help page; without a module folder it resolves to Default.htm.
        /// </summary>
        void Help_Click(object sender, EventArgs e)
        {
            string file = GetFullPath(m_HTMLModulePath, "ModuleHelp.htm");
            NavigateTo(file);
        }
        void PicBHome_Click(object sender, EventArgs e)
        {
            string file = GetFullPath(m_HTMLRootPath, "Default.htm");
            NavigateTo(file);
        }

        void picBAboutUs_Click(object sender, EventArgs e)
        {
            string file = GetFullPath(m_HTMLRootPath, "AboutUs.htm");
            NavigateTo(file);
        }
        void picBHelp_Click(object sender, EventArgs e)
        {
            string file = GetFullPath(m_HTMLRootPath, "Help.htm");
            NavigateTo(file);
        }
        #region IWebBrowserControl Members


        /// <summary>
        /// Rebinds the page instead of repainting; the base Refresh isn't called.
        /// </summary>
        public override void Refresh()
        {
            BindElements();
        }

        public HtmlElementCollection All
        {
            get { return Browser.Document.All; }
        }

        /// <summary>
        /// Visiting stops as soon as Visit returns false. With All set every descendant is visited;
        /// otherwise only direct children of the body, or of root when one is given.
        /// </summary>
        public void Accept(IElementVisiotor visitor, object context = null, bool All = true, HtmlElement root = null)
        {

            if (Browser.Document == null) return;
            HtmlElementCollection elements = null;
            if (root == null)
            {
                if (All)
                {
                    elements = Browser.Document.All;
                }
                else elements = Browser.Document.Body.Children;
            }
            else
            {
                if (All) elements = root.All;
                else elements = root.Children;
            }

            if (elements == null) return;
            foreach (HtmlElement elim in elements)
            {
                if (!visitor.Visit(elim, context)) return;
            }
        }
        #endregion

        #region IWebBrowserControl Members


        /// <summary>
        /// NavigateTo only blanks the browser for this URL and reports true.
        /// </summary>
        public void Clear()
        {
            NavigateTo("about:blank");
        }

        #endregion

        #region IWebBrowserControl Members




        /// <summary>
        /// The setter waits briefly for the new text to finish loading.
        /// </summary>
        public string DocumentText
        {
            get
            {
                return Browser.DocumentText;
            }
            set
            {
                Browser.DocumentText = value;
                WaitForComplete(DEFUALT_TIMEOUT);
            }
        }

        #endregion

        #region IWebBrowserControl Members


        public List<WebControl> WebControls
        {
            get { return m_controls; }
        }

        /// <summary>
        /// A non-negative index is appended to the key, so ("row", 2) looks up "row_2". With add
        /// false a missing id returns null.
        /// </summary>
        public WebControl GetOrAddControlById(string id, bool add=true, int index=-1)
        {
            WebControl c =null;
            if (m_controls == null)
                m_controls = new List<WebControl>();
            id = index < 0 ? id : string.Format("{0}_{1}", id, index);
            c = m_controls.Where(x => x.Id == id).FirstOrDefault();
            if(c==null && add ) {
                c = new WebControl(id);
                m_controls.Add(c);
            }
            return c;
        }

        /// <summary>
        /// Returns "" when reading the title throws, such as with no document.
        /// </summary>
        public string PageTile
        {
            get
            {
                string title = "";
                try { title = Browser.Document.Title; }
                catch { }
                return title;
            }
        }

        #endregion       

        #region Component Designer generated code

        ///<summary> 
        /// Required designer variable.
        ///</summary> 
        private System.ComponentModel.IContainer components = null;

        ///<summary> 
        /// Clean up any resources being used.
        ///</summary> 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // Browser
            // 
            this.Browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Browser.Location = new System.Drawing.Point(0, 0);
            this.Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.Browser.Name = "Browser";
            this.Browser.Size = new System.Drawing.Size(150, 150);
            this.Browser.TabIndex = 0;
            // 
            // WebBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Browser);
            this.Name = "WebBrowserControl";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Created in InitializeComponent; the constructor attaches its handlers, so it must exist
        /// before that.
        /// </summary>
        public WebBrowser Browser;

        /// <summary>
        /// Maps the interface property onto Control.Visible.
        /// </summary>
        bool IWebBrowserControl.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }
        #endregion



    }
}
