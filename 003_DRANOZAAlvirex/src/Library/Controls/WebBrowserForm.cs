/*
 * Hosts a WebBrowser that shows HTML pages unpacked from assembly resources and fills the default
 * page from a module object. Initialize unpacks this library's pages and the module's pages, takes
 * the given module or scans the startup folder for one, then loads default.htm and binds its
 * elements. Every navigation first loads about:blank, then pumps the message loop until the
 * browser reports Complete or the timeout runs out. Each finished load raises DocumentCompleted,
 * which rebinds the page, and the page's click handlers call into the module or load other local
 * pages. A second form wraps a WebBrowserControl and can hide instead of closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DRANOZA.Alvirex;

namespace DRANOZA.Alvirex.Library.Controls
{
	/// <summary>
	/// Implements IWebBrowserView over the docked Browser control; Initialize must run first so
	/// that the root path and Module are set before pages are bound or the toolbar buttons
	/// navigate.
	/// </summary>
	public class WebBrowserForm : Form, IWebBrowserView
	{
		// Constants
		//
		const int DEFUALT_TIMEOUT = 3;

		// Private Memebers
		//
		ILogger logger = Logger.GetLogger(typeof(WebBrowserForm));
		IHTMLResourceManager m_HTMLResourceManager;
		/// <summary>
		/// Cleared by _Navigate and Browser_Navigated and set by Browser_DocumentCompleted;
		/// Initialize reads it so that it binds only when the completed handler has not already
		/// done so.
		/// </summary>
		bool m_bDocumentComplete;
		/// <summary>
		/// Folder where this library's own resources were unpacked; the default, about and help
		/// pages and information.png are found under it.
		/// </summary>
		string m_HTMLRootPath;
		/// <summary>
		/// Folder where the module assembly's resources were unpacked; only Help_Click reads it, to
		/// find ModuleHelp.htm.
		/// </summary>
		string m_HTMLModulePath;
		IParnianModule m_Module;

		#region Constructors
		public WebBrowserForm()
		{
			InitializeComponent();
			
			// Hooked here so that every navigation, including those made during Initialize, clears
			// and then sets the completion flag.
			Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(Browser_DocumentCompleted);
			Browser.Navigated += new WebBrowserNavigatedEventHandler(Browser_Navigated);
		}
		#endregion


		#region Html Elements for Binding
		/// <summary>
		/// The default page must carry these ids for binding; ELEMENT_TITLE is compared with the
		/// document title, not with an element id.
		/// </summary>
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

		/// <summary>
		/// Returns without changes unless the loaded page's title matches ELEMENT_TITLE and a
		/// module is set, so help and about pages are left untouched. Each element is optional, and
		/// a missing id is skipped.
		/// </summary>
		void BindElements()
		{
			if (Browser.DocumentTitle == ELEMENT_TITLE && Module != null)
			{
				if (GetElementByID(ELEMENT_DISPLAYNAME) != null)
					GetElementByID(ELEMENT_DISPLAYNAME).InnerText = Module.DisplayName;

				if (GetElementByID(ELEMENT_DESCRIPTION) != null)
					GetElementByID(ELEMENT_DESCRIPTION).InnerText = Module.DisplayName+" ";

				if (GetElementByID(ELEMENT_ENABLE) != null)
				{
					// The label names the action to take, and Enable_Click reads it back: an
					// active module gets the text that Enable_Click treats as "disable", and an
					// inactive module gets the other text.
					if (Module.IsActive)
						GetElementByID(ELEMENT_ENABLE).InnerText = "غیرفعال";
					else if (!Module.IsActive)
						GetElementByID(ELEMENT_ENABLE).InnerText = "فعال";

					// Removing before adding keeps one handler on the element, so repeated binding
					// of the same page does not make one click run the action twice.
					GetElementByID(ELEMENT_ENABLE).Click -= new HtmlElementEventHandler(Enable_Click);
					GetElementByID(ELEMENT_ENABLE).Click += new HtmlElementEventHandler(Enable_Click);
				}


				if (GetElementByID(ELEMENT_SETTINGS) != null)
				{
					GetElementByID(ELEMENT_SETTINGS).Click -= new HtmlElementEventHandler(Settings_Click);
					GetElementByID(ELEMENT_SETTINGS).Click += new HtmlElementEventHandler(Settings_Click);
				}

				if (GetElementByID(ELEMENT_DIAGNOSTICS) != null)
				{
					GetElementByID(ELEMENT_DIAGNOSTICS).Click -= new HtmlElementEventHandler(Diagnostics_Click);
					GetElementByID(ELEMENT_DIAGNOSTICS).Click += new HtmlElementEventHandler(Diagnostics_Click);
				}

				if (GetElementByID(ELEMENT_LICENSEMANAGEMENT) != null)
				{
					GetElementByID(ELEMENT_LICENSEMANAGEMENT).Click -= new HtmlElementEventHandler(LicenseManagement_Click);
					GetElementByID(ELEMENT_LICENSEMANAGEMENT).Click += new HtmlElementEventHandler(LicenseManagement_Click);
				}

				if (GetElementByID(ELEMENT_HELP) != null)
				{
					GetElementByID(ELEMENT_HELP).Click -= new HtmlElementEventHandler(Help_Click);
					GetElementByID(ELEMENT_HELP).Click += new HtmlElementEventHandler(Help_Click);
				}

				if (GetElementByID(ELEMENT_VERSION) != null)
				{
					GetElementByID(ELEMENT_VERSION).InnerText = Module.GetType().Assembly.GetName().Version.ToString()+" ";
				}

				if (GetElementByID(ELEMENT_LICENSEWARNINGIMG) != null)
				{
					GetElementByID(ELEMENT_LICENSEWARNINGIMG).Style = "width:16px;background-repeat:no-repeat; background-image: url('file:///" + m_HTMLRootPath + "\\information.png' )";
					if (!Module.Islicensed)
					{
						GetElementByID(ELEMENT_LICENSEWARNINGIMG).SetAttribute("Title", "هنوز مجوز لازم برای استفاده از این برنامه، ارائه نشده است.");
					}
					else if (Module.Islicensed)
					{
						GetElementByID(ELEMENT_LICENSEWARNINGIMG).SetAttribute("Title", "مجوز استفاده از این برنامه به درستی ارائه شده است.");
					}
				}

				if (GetElementByID(ELEMENT_ENABLEWARNINGIMG) != null)
				{
					GetElementByID(ELEMENT_ENABLEWARNINGIMG).Style = "width:16px;background-repeat:no-repeat; background-image: url('file:///" + m_HTMLRootPath + "\\information.png' )";
					if (!Module.IsActive)
					{
						GetElementByID(ELEMENT_ENABLEWARNINGIMG).SetAttribute("Title", "برنامه فعال نیست. برای استفاده لازم است آن را فعال کنید.");
					}
					else if (Module.IsActive)
					{
						GetElementByID(ELEMENT_ENABLEWARNINGIMG).SetAttribute("Title", "برنامه فعال است. در صورت تمایل می توانید آن را غیر فعال کنید.");
					}
				}

				if (GetElementByID(ELEMENT_VERSIONWARNINGIMG) != null)
				{
					GetElementByID(ELEMENT_VERSIONWARNINGIMG).Style = "width:16px;background-repeat:no-repeat; background-image: url('file:///" + m_HTMLRootPath + "\\information.png' )";
					GetElementByID(ELEMENT_VERSIONWARNINGIMG).SetAttribute("Title", "نسخه جدیدتری برای این برنامه ارائه نشده است.");
				}
			}

		}
		#endregion

		#region Initialize
		/// <summary>
		/// Load Web browser 
		/// [1] Find path of application in launched directory
		/// [2] pass all files to webbrowser
		/// </summary>
		public bool Initialize(IParnianModule module)
		{
			string FUNCTION = typeof(WebBrowserForm).Name + ".Initialize";
			bool bSuccess = false;
			try
			{
				// Extract unpacks an assembly's HTML resources, and GetDefaultRootPath returns the
				// folder they went to.
				m_HTMLResourceManager = GlobalInsance.Default.LibraryServices.HTMLResourceManager;
				logger.Debug(FUNCTION, "Extracting Resources...");

				// Later assignments overwrite this result; only the final element check decides
				// what Initialize returns.
				bSuccess = m_HTMLResourceManager.Extract(this.GetType().Assembly);

				m_HTMLRootPath = m_HTMLResourceManager.GetDefaultRootPath(this.GetType().Assembly);

				// [1] Find module
				//
				if (module != null)
					Module = module;
				else
					Module = FindModule();

				// [2] Load module and Extract its resources.
				//
				try
				{
					// A failure here only logs a warning. HTMLModulePath then stays unset, and the
					// default page still loads.
					if (Module != null)
					{
						bSuccess = m_HTMLResourceManager.Extract(Module.GetType().Assembly);
						HTMLModulePath = m_HTMLResourceManager.GetDefaultRootPath(Module.GetType().Assembly);
					}
				}
				catch (Exception)
				{
					logger.Warning(FUNCTION, "Cannot extract module dll!");
				}

				// GetFullPath returns null if the root path is empty, and NavigateTo then falls
				// back to Default.htm under that root.
				string htmlPath = GetFullPath(m_HTMLRootPath, "default.htm");

				bSuccess = NavigateTo(htmlPath);
				logger.Debug(FUNCTION, "A:{0} , B:{1}", bSuccess, GetElementByID(ELEMENT_DISPLAYNAME) != null);

				// Ensure navigation has completed and all javascript codes has been executed.
				bSuccess = GetElementByID(ELEMENT_DISPLAYNAME)!=null;
				// The throw goes to the catch below, which logs the error, and the method returns
				// false.
				if (!bSuccess)
					throw new Exception("Cannot navigate to default page");

				// Binding runs here only when the DocumentCompleted handler has not already bound
				// the page.
				if(bSuccess && !m_bDocumentComplete)
					BindElements();
			}
			catch (Exception ex)
			{
				logger.ReturnsWithError(FUNCTION, "Error :{0}" , ex.Message);
			}

			logger.Returns(bSuccess  ,FUNCTION);
			return bSuccess;
		}

		/// <summary>
		/// Search for matching module
		/// </summary>
		private IParnianModule FindModule()
		{
			// Searches the startup folder and every subfolder for WelveVex*.dll. It loads each
			// match and returns a new instance of the first one that defines
			// WelveVex.Parnian.Modules.ParnianModule.
			string FUNCTION = typeof(WebBrowserForm).Name + ".FindModule";

			string path;

				path = System.Windows.Forms.Application.StartupPath;

			string[] dlls = System.IO.Directory.GetFiles(path, "WelveVex*.dll", System.IO.SearchOption.AllDirectories);
			for (int i = 0; i < dlls.Length; i++)
			{
				string dllname = dlls[i];
				Assembly assembly = null;
				try
				{
					// The test uses the file name without extension, so X64.dll is skipped but
					// X64a.dll is loaded.
					if (!System.IO.Path.GetFileNameWithoutExtension(dllname).EndsWith("32") && !System.IO.Path.GetFileNameWithoutExtension(dllname).EndsWith("64"))
					{
						assembly = Assembly.LoadFrom(System.IO.Path.GetFullPath(dllname));
						logger.Debug(FUNCTION, "Assembly {0} loaded from {1}", assembly, dllname);
					}
				}
				catch (Exception ex)
				{
					// Load errors that mention a newer runtime are skipped without logging; other
					// errors are logged, and the scan goes on.
					if (!ex.Message.Contains("runtime newer than the currently loaded runtime"))
					{
						string msg = string.Format("An error occured while trying to load:\r\n '{0}' \r\n Message:{1}", dllname, ex.Message);
						logger.ReturnsWithError(FUNCTION, "Error :{0}", msg);
					}
				}
				if (assembly != null)
				{
					Type type=null;
					try
					{
						type = assembly.GetType("WelveVex.Parnian.Modules.ParnianModule");
						if (type != null)
						{
							logger.Debug(FUNCTION, "Type {0} is Instantiating ...", type);
							// Needs a parameterless constructor. If the type does not implement
							// IParnianModule, the cast throws; the error is logged below and the
							// scan continues.
							return (IParnianModule)Activator.CreateInstance(type);
						}
					}
					catch (System.Exception ex)
					{
						logger.ReturnsWithError(FUNCTION, "Error :{0}", ex.Message);
					}
				}
			}

			// Null means no module was found. Initialize then only navigates, and BindElements
			// skips binding while Module is null.
			return null;

		}

		public string GetFullPath(string path, string url)
		{
			// Returns null if either part is null or empty. Otherwise it joins them; for example,
			// C:\App\Html and Help.htm give C:\App\Html\Help.htm.
			if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(url))
				return null;
			return string.Format(System.IO.Path.Combine(path, url));
		} 
		#endregion

		#region Navigation
		/// <summary>
		/// Wait for seconds specified  for navigation to complete.
		/// </summary>
		/// <param name="TimeOut"></param>
		/// <returns></returns>
		bool WaitForComplete(int TimeOut)
		{
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			// DoEvents lets the browser load on the UI thread while this method waits. It also
			// lets other UI events, such as clicks, run during the wait.
			Application.DoEvents();
			// Uses integer seconds: with a TimeOut of 3, the loop stops once 3000 ms have passed,
			// or sooner if loading completes.
			while (Browser.ReadyState != WebBrowserReadyState.Complete && (sw.ElapsedMilliseconds / 1000) < TimeOut)
				Application.DoEvents();

			return Browser.ReadyState == WebBrowserReadyState.Complete;
		}

		/// <summary>
		/// Set DoumentComplete to false.
		/// then Navigate.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="TimeOut"></param>
		/// <returns></returns>
		private bool _Navigate(String url , int TimeOut = DEFUALT_TIMEOUT)
		{
			// The flag is cleared first so that only a completion event from the new page can set
			// it again.
			m_bDocumentComplete = false;
			Browser.Navigate(url);
			return WaitForComplete(TimeOut);
		}

		public bool NavigateTo(string url)
		{
			return NavigateTo(url , DEFUALT_TIMEOUT);
		}

		public bool  NavigateTo(string url, int WaitTimeOut)
		{
			string FUNCTION = typeof(WebBrowserForm).Name + ".NavigateTo";
			bool bSuccess=true;

			try
			{
				// Loading about:blank first makes the later ReadyState check refer to the new
				// page, not the page shown before.
				_Navigate("about:blank" , DEFUALT_TIMEOUT);
				if (url != "about:blank")
				{
					// An empty url falls back to Default.htm in the root folder.
					if (string.IsNullOrEmpty(url))
						url = string.Format(System.IO.Path.Combine(m_HTMLRootPath, "Default.htm"));

					logger.Start(FUNCTION, "Navigating to {0}", url);
					bSuccess = System.IO.File.Exists(url);
					if (bSuccess)
					{
						bSuccess = _Navigate("file:///" + url, WaitTimeOut);
						// Success means the browser shows a document other than about:blank; the
						// result of the wait is discarded, so a load that timed out still counts
						// if the URL changed.
						bSuccess = IsValidView;
						if (bSuccess)
						{
							logger.Debug(FUNCTION, "Document Loaded. Title={0}", Browser.Document.Title);
						}
					}
					else
					{
						// Caught below and logged; bSuccess is already false, so the method
						// returns false.
						throw new System.IO.FileNotFoundException("File Not Found.", url);
					}
				}
				else
					bSuccess = true;

			}
			catch (System.Exception ex)
			{
				logger.ReturnsWithError(FUNCTION, ex.Message);
			}

			logger.Returns(bSuccess, FUNCTION);
			return bSuccess;
		}

		public bool IsValidView
		{
			get
			{
				bool res = Browser.Document != null && Browser.Document.Url.ToString() != "about:blank";
				return res;
			}
		}

		/// <summary>
		/// A positive ShowSeconds shows the form without blocking, pumps messages for that many
		/// whole seconds, then closes the form; zero or a negative value shows it as a modal
		/// dialog.
		/// </summary>
		public void ShowView(int ShowSeconds)
		{
			if (ShowSeconds > 0)
			{
				Show();
				System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
				sw.Start();
				while (sw.ElapsedMilliseconds / 1000 < ShowSeconds)
				{
					Application.DoEvents();
				}

				Close();
			}
			else
				this.ShowDialog();
		} 
		#endregion


		public HtmlElement GetElementByID(string Id)
		{
			// Needs a loaded document, because Browser.Document is dereferenced without a check.
			return Browser.Document.GetElementById(Id);
		}

		public Uri Url
		{
			get { return Browser.Url; }
		}

		public Form GetWindowsForm()
		{
			return this;
		}

		#region Properties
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
	
		#region Events
		
		void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			logger.Debug("Browser" , "Starts loading document.");
			m_bDocumentComplete = false;
		}

		/// <summary>
		/// Binds buttons to events
		/// </summary>
		void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			logger.Debug("Browser" , "Finished loading document.");
			m_bDocumentComplete = true;
			// Runs on every completed load; BindElements itself skips pages whose title does not
			// match.
			BindElements();
		}


		#region Html Events
		void Enable_Click(object sender, EventArgs e)
		{
			// The label's current text decides whether to disable or enable the module. The label
			// flips only if IsActive then changed as expected.
			if (!string.IsNullOrEmpty(GetElementByID(ELEMENT_ENABLE).OuterHtml))
			{
				if (GetElementByID(ELEMENT_ENABLE).OuterHtml.Contains("غیرفعال"))
				{
					Module.Disable();
					if (!Module.IsActive)
						GetElementByID(ELEMENT_ENABLE).InnerText = "فعال";
				}
				else
				{
					Module.Enable();
					if (Module.IsActive)
						GetElementByID(ELEMENT_ENABLE).InnerText = "غیرفعال";
				}
			}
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
		void Help_Click(object sender, EventArgs e)
		{
			// If the module's resources were never unpacked, GetFullPath returns null, and
			// NavigateTo shows the root Default.htm instead.
			string url = GetFullPath(m_HTMLModulePath , "ModuleHelp.htm");
			NavigateTo(url);
		}
		private void PicBHome_Click(object sender, EventArgs e)
		{
			string url = GetFullPath(m_HTMLRootPath, "Default.htm");
			NavigateTo(url);
		} 
		private void picBAboutUs_Click(object sender, EventArgs e)
		{
			string url = GetFullPath(m_HTMLRootPath, "AboutUs.htm");
			NavigateTo(url);
		}
		private void picBHelp_Click(object sender, EventArgs e)
		{
			string url = GetFullPath(m_HTMLRootPath, "Help.htm");
			NavigateTo(url);
		}
		#endregion

		#endregion

		#region IWebBrowserView Implementation
		public HtmlElementCollection All
		{
			get { return Browser.Document.All; }
		}

		/// <summary>
		/// Passes elements to the visitor in document order and stops at the first Visit that
		/// returns false. Without a root, All covers the whole document and otherwise only the
		/// body's direct children are visited; with a root, All covers its descendants and
		/// otherwise only its children.
		/// </summary>
		public void Accept(IElementVisiotor visitor, object context=null, bool All=true, HtmlElement root=null)
		{
			if (Browser.Document == null)
				return;
			HtmlElementCollection all;
			if (root == null)
			{
				if (All)
				{
					all = Browser.Document.All;
				}
				else
					all = Browser.Document.Body.Children;
			}
			else
			{
				if (All)
					all = root.All;
				else
					all = root.Children;
			}

			if (all == null)
				return;
			foreach (HtmlElement item in all)
			{
				if (!visitor.Visit(item, context))
					return;
			}
		}

		public void Clear()
		{
			NavigateTo("about:blank");
		}

		public string DocumentText
		{
			set
			{
				// The browser loads the string asynchronously, so the setter waits up to 3 seconds
				// for it to finish.
				Browser.DocumentText = value;
				WaitForComplete(3);
			}
			get { return Browser.DocumentText; }
		} 
		#endregion

		#region Designer
		private System.Windows.Forms.Panel topPanel;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.WebBrowser Browser;
		private System.Windows.Forms.PictureBox picBLogo;
		private System.Windows.Forms.PictureBox PicBHome;
		private System.Windows.Forms.Label lblCopyRight;
		private System.Windows.Forms.PictureBox picBHelp;
		private System.Windows.Forms.PictureBox picBAboutUs;
		private System.Windows.Forms.LinkLabel lnkModules;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a white top panel with the banner and a link, and a bottom panel whose Home,
		/// About and Help pictures load root pages. The browser fills the space between them, in a
		/// right-to-left layout.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserForm));
			this.topPanel = new System.Windows.Forms.Panel();
			this.picBLogo = new System.Windows.Forms.PictureBox();
			this.lnkModules = new System.Windows.Forms.LinkLabel();
			this.PicBHome = new System.Windows.Forms.PictureBox();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.picBHelp = new System.Windows.Forms.PictureBox();
			this.picBAboutUs = new System.Windows.Forms.PictureBox();
			this.lblCopyRight = new System.Windows.Forms.Label();
			this.Browser = new System.Windows.Forms.WebBrowser();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.topPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PicBHome)).BeginInit();
			this.pnlBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBAboutUs)).BeginInit();
			this.SuspendLayout();
			// 
			// topPanel
			// 
			this.topPanel.BackColor = System.Drawing.Color.White;
			this.topPanel.Controls.Add(this.picBLogo);
			this.topPanel.Controls.Add(this.lnkModules);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topPanel.Location = new System.Drawing.Point(0, 0);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(622, 85);
			this.topPanel.TabIndex = 0;
			// 
			// picBLogo
			// 
			this.picBLogo.Dock = System.Windows.Forms.DockStyle.Right;
			this.picBLogo.Image = DRANOZA.Alvirex.Resources.Common.Banner;
			this.picBLogo.Location = new System.Drawing.Point(490, 0);
			this.picBLogo.Name = "picBLogo";
			this.picBLogo.Size = new System.Drawing.Size(132, 85);
			this.picBLogo.TabIndex = 1;
			this.picBLogo.TabStop = false;
			// 
			// lnkModules
			// 
			this.lnkModules.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lnkModules.AutoSize = true;
			this.lnkModules.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.lnkModules.Location = new System.Drawing.Point(23, 62);
			this.lnkModules.Name = "lnkModules";
			this.lnkModules.Size = new System.Drawing.Size(75, 13);
			this.lnkModules.TabIndex = 1;
			this.lnkModules.TabStop = true;
			this.lnkModules.Text = "سایر محصولات";
			// 
			// PicBHome
			// 
			this.PicBHome.Image = DRANOZA.Alvirex.Resources.Common.Home_Icon;
			this.PicBHome.Location = new System.Drawing.Point(351, 4);
			this.PicBHome.Name = "PicBHome";
			this.PicBHome.Size = new System.Drawing.Size(45, 47);
			this.PicBHome.TabIndex = 3;
			this.PicBHome.TabStop = false;
			this.toolTip1.SetToolTip(this.PicBHome, "خانه");
			this.PicBHome.Click += new System.EventHandler(this.PicBHome_Click);
			// 
			// pnlBottom
			// 
			this.pnlBottom.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlBottom.Controls.Add(this.picBHelp);
			this.pnlBottom.Controls.Add(this.picBAboutUs);
			this.pnlBottom.Controls.Add(this.PicBHome);
			this.pnlBottom.Controls.Add(this.lblCopyRight);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 475);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(622, 78);
			this.pnlBottom.TabIndex = 1;
			// 
			// picBHelp
			// 
			this.picBHelp.Image = DRANOZA.Alvirex.Resources.Common.Help;
			this.picBHelp.Location = new System.Drawing.Point(252, 9);
			this.picBHelp.Name = "picBHelp";
			this.picBHelp.Size = new System.Drawing.Size(39, 39);
			this.picBHelp.TabIndex = 5;
			this.picBHelp.TabStop = false;
			this.toolTip1.SetToolTip(this.picBHelp, "راهنما");
			this.picBHelp.Click += new System.EventHandler(this.picBHelp_Click);
			// 
			// picBAboutUs
			// 
			this.picBAboutUs.Image = DRANOZA.Alvirex.Resources.Common.Community_Help;
			this.picBAboutUs.Location = new System.Drawing.Point(300, 4);
			this.picBAboutUs.Name = "picBAboutUs";
			this.picBAboutUs.Size = new System.Drawing.Size(45, 47);
			this.picBAboutUs.TabIndex = 4;
			this.picBAboutUs.TabStop = false;
			this.toolTip1.SetToolTip(this.picBAboutUs, "درباره ما");
			this.picBAboutUs.Click += new System.EventHandler(this.picBAboutUs_Click);
			// 
			// lblCopyRight
			// 
			this.lblCopyRight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblCopyRight.AutoSize = true;
			this.lblCopyRight.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.lblCopyRight.Location = new System.Drawing.Point(180, 53);
			this.lblCopyRight.Name = "lblCopyRight";
			this.lblCopyRight.Size = new System.Drawing.Size(293, 13);
			this.lblCopyRight.TabIndex = 2;
			this.lblCopyRight.Text = "کلیه حقوق این محصول متعلق به شرکت نمونه می باشد.";
			// 
			// Browser
			// 
			this.Browser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Browser.Location = new System.Drawing.Point(0, 85);
			this.Browser.MinimumSize = new System.Drawing.Size(20, 20);
			this.Browser.Name = "Browser";
			this.Browser.Size = new System.Drawing.Size(622, 390);
			this.Browser.TabIndex = 2;
			// 
			// WebBrowserForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(622, 553);
			this.Controls.Add(this.Browser);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.topPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebBrowserForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.RightToLeftLayout = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.topPanel.ResumeLayout(false);
			this.topPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PicBHome)).EndInit();
			this.pnlBottom.ResumeLayout(false);
			this.pnlBottom.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBAboutUs)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Explicit interface member that forwards to the form's own Visible property.
		/// </summary>
		bool IWebBrowserView.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

	
	}


	/// <summary>
	/// Hosts a WebBrowserControl that fills the form. Browser exposes that control, and
	/// PreventClose turns closing into hiding.
	/// </summary>
	public class WebBrowserForm2 : Form
	{
		private WebBrowserControl webBrowserControl1;
		public bool PreventClose= false;
		private System.ComponentModel.IContainer components = null;

		public WebBrowserForm2()
		{
			InitializeComponent();
		}

		private void WebBrowserForm2_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (PreventClose)
			{
				// Cancelling keeps the form and its browser alive for reuse, and Hide removes the
				// form from the screen.
				e.Cancel = true;
				this.Hide();
			}
		}

		public WebBrowserControl Browser
		{
			get { return webBrowserControl1; }
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserForm2));
			this.webBrowserControl1 = new WebBrowserControl();
			this.SuspendLayout();
			// 
			// webBrowserControl1
			// 
			this.webBrowserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowserControl1.DocumentText = "";
			this.webBrowserControl1.HTMLModulePath = null;
			this.webBrowserControl1.HTMLResourceManager = null;
			this.webBrowserControl1.Location = new System.Drawing.Point(0, 0);
			this.webBrowserControl1.Module = null;
			this.webBrowserControl1.Name = "webBrowserControl1";
			this.webBrowserControl1.Size = new System.Drawing.Size(812, 653);
			this.webBrowserControl1.TabIndex = 0;
			// 
			// WebBrowserForm2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(812, 653);
			this.Controls.Add(this.webBrowserControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebBrowserForm2";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.RightToLeftLayout = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Parnian";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WebBrowserForm2_FormClosing);
			this.ResumeLayout(false);
		}
	}
}
