/*
 * Shows a modal form that holds one browser control. Display builds a BrowserDialogueContext, lets
 * the caller fill it, passes its Controller and Page to the browser, then blocks in ShowDialog
 * until the dialog closes.
 */
using System;
using System.Windows.Forms;
using DRANOZA.Alvirex.Asynch;

namespace DRANOZA.Alvirex.Library.Controls
{
    public partial class BrowserDialogue : Form, IBrowserDialogue
    {
        /// <summary>
        /// Shared instance, created once when the class is first used.
        /// </summary>
        public static BrowserDialogue Instance = new BrowserDialogue();
        public BrowserDialogue()
        {
            InitializeComponent();
        }

        public WebBrowserControl Browser
        {
            get { return webBrowserControl1; }
        }

        public void Display(Action<BrowserDialogueContext> configure)
        {
            var ctx = new BrowserDialogueContext();
            if (configure != null)
                configure(ctx);

            Browser.Controller = ctx.Controller;
            Browser.NavigateTo(ctx.Page);

            this.ShowDialog();
        }

        private void webBrowserControl1_Load(object sender, EventArgs e)
        {

        }
    }
}
