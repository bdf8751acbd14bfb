using System;
using System.Linq;
using System.Net;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.Library.Controls
{
    internal class AdminPageController : BrowserControllerBase
    {
        /// <summary>
        /// Instance of the AdminPage EventHandler Instance
        /// </summary>
        public static AdminPageController Instance = new AdminPageController();


        /// <summary>
        /// Class for AdminPage Controls
        /// </summary>
        public class ViewControls
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ViewControls"/> class.
            /// </summary>
            /// <param name="browser">The browser.</param>
            public ViewControls(WebBrowserControl browser)
            {
                this.Browser = browser;
                
            }
            /// <summary>
            /// Gets the browser.
            /// </summary>
            /// <value>The browser.</value>
            public WebBrowserControl Browser { get; private set; }

            /// <summary>
            /// Each read calls GetOrAddControlById again rather than caching the control.
            /// </summary>
            public WebControl GenerateReportButton
            {
                get
                {
                    return this.Browser.GetOrAddControlById("ID_GENERATE_REPORT", true, -1);
                }
            }
            
            public WebControl Report
            {
                get
                {
                    return this.Browser.GetOrAddControlById("ID_ANALYTIC_REPORT", true, -1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the controls.
        /// </summary>
        /// <value>The controls.</value>
        public ViewControls Controls { get; private set; }

        protected static ILogger log = typeof(AdminPageController).GetParnianLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminPageController"/> class.
        /// </summary>
        public AdminPageController() : base()
        {
            // Runs for the static Instance, so the context and process monitor are resolved when
            // the type is first used.
            this._context = ServiceContextBase<ParnianModuleContext, IParnianModuleContext>.Instance;
            this._ProcessMonitor = _context.Resolve<IAlvirexProcessMonitor>();
        }


        private IParnianModuleContext _context;
        private WebBrowserControl _browserControl;
        IAlvirexProcessMonitor _ProcessMonitor;

        /// <summary>
        /// Documents the completed.
        /// </summary>
        public override void DocumentCompleted()
        {
            base.DocumentCompleted();
        }

        /// <summary>
        /// Initializes the controls.
        /// </summary>
        /// <param name="browser">The browser.</param>
        public override void InitializeControls(WebBrowserControl browser)
        {
            base.InitializeControls(browser);
            this._browserControl = browser;
            // Controls is only set here, so GenerateReport cannot run before InitializeControls.
            this.Controls = new ViewControls(browser);

            // Assignment replaces any handler set by an earlier call.
            this.Controls.GenerateReportButton.Click = (e) =>
                {
                    this.GenerateReport();
                };
            
        }


        private void GenerateReport()
        {
            // Only processes with RemoteInfo are reported, and Alvirex components among them are
            // left out.
            var processes = _ProcessMonitor.GetProcesses(false);

            var access = processes
                            .Where(x => x.RemoteInfo != null)
                            .ToList();

            var goodCroms= access
                             .Where(x=> !x.IsAlvirexComponent())
                             .ToList();
            var formatOut = "<div dir='ltr'> {0} </div>";
            var formatProcess = "<div dir='ltr' style='background-color:wheat'>Id:{0} Name: {1} </div> <div dir='ltr'>{2}</div>";
            var processInfo = "";
            foreach (IAlvirexProcess p in goodCroms)
            {
                // Fetched one process at a time, so the report waits for each process in turn.
                var remoteInfo = p.GetRemoteInfo2(6000, true);
                
                
                
                // Name and info text are HTML-encoded before going into InnerHtml; "\r" becomes
                // <br/> after encoding so the tags stay markup. Missing info renders an empty
                // block.
                processInfo += String.Format(formatProcess, p.ProcessId, WebUtility.HtmlEncode(p.GetProcessName(false)),
                    (remoteInfo == null || remoteInfo.InfoText == null) ? "" : WebUtility.HtmlEncode(remoteInfo.InfoText).Replace("\r","<br/>"));
            }

            // Replaces the whole previous report.
            this.Controls.Report.Element.InnerHtml = String.Format(formatOut, processInfo);

        }
            
    }

}
