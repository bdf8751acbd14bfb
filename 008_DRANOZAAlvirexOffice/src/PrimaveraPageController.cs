/*
 * Drives the Primavera page shown in a browser control. Once InitializeControls has run, a click
 * on the diagnostics button resolves the Primavera diagnostics service from the Office context and
 * runs it with the default interactive dialogue.
 */
namespace DRANOZA.Alvirex.Office
{
    using DRANOZA.Alvirex.Library;
    using DRANOZA.Alvirex.Library.Controls;
    using DRANOZA.Alvirex.Office.Helpers;
    using DRANOZA.Alvirex.Saga;
    using System.Windows.Forms;

    internal class PrimaveraPageController : BrowserControllerBase, IBrowserController
    {
        private ViewControls _Controls;
        private IParnianOfficeContext _Context;

        /// <summary>
        /// Looks up page elements on demand; each BtnDiagnostics read calls GetOrAddControlById
        /// again instead of caching the result.
        /// </summary>
        public class ViewControls
        {
            public WebBrowserControl Browser { get; private set; }
            public ViewControls(WebBrowserControl browser)
            {
                Browser = browser;               
            }

            public WebControl BtnDiagnostics { get {

                    return Browser.GetOrAddControlById("BTN_PRIMAVREA_DIAGNOSTICS");
                } }

        }

        public PrimaveraPageController(IParnianOfficeContext context)
        {
            _Context = context;
        }

        public override void InitializeControls(WebBrowserControl browser)
        {
            base.InitializeControls(browser);
            _Controls = new ViewControls(browser);

            // Subscribing here, after base initialization, means clicks are handled only once
            // InitializeControls has been called.
            _Controls.BtnDiagnostics.OnClick += _Controls_OnClick;

        }

        private void _Controls_OnClick(object sender, HtmlElementEventArgs e)
        {
            // The service is resolved from the context on each click rather than at construction.
            var primaveraDiagnostics = _Context.Resolve<IPrimaveraDiagnostics>();
            var act = primaveraDiagnostics.Execute(cfg => {
                cfg.UseDefaultInteractiveDialogue();
            });

            var report = act.Context.GetPrimaveraDiagnosticReportModel();
            
        }


      

    }
}
