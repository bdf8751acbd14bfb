/*
 * Supplies a name, an HTML element and empty virtual hooks for binding, clicks, control setup and
 * document completion, so subclasses override only what they need. BrowserControllerBase adds
 * IBrowserController without any new members.
 */
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
    public class BrowserComponentBase : IBrowserComponent
    {
        public string Name { get; set; }



        public HtmlElement Element { get; set; }

        public virtual void ElementBind(object sender, HtmlElementEventArgs e)
        {
        }

        public virtual void ElementClicked(object sender, HtmlElementEventArgs e)
        {
        }

        public virtual void InitializeControls(WebBrowserControl browser)
        {
        }

        public virtual void InitializeComponent(WebBrowserControl browser, HtmlElement elem)
        {
        }

        public virtual void DocumentCompleted()
        {
        }
    }

    public class BrowserControllerBase:BrowserComponentBase,IBrowserController
    {
    }

}
