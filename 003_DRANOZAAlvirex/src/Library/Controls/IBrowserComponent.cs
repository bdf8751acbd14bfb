/*
 * Declares the contract for a named component bound to an HtmlElement in a WebBrowserControl, with
 * handlers for element bind and click events, setup against the browser, and a document-completed
 * callback.
 */
namespace DRANOZA.Alvirex.Library.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Defines the signature for an IE Component 
    /// </summary>
    public interface IBrowserComponent
    {
        string Name { get; }
        void ElementBind(object sender, HtmlElementEventArgs e);
        void ElementClicked(object sender, HtmlElementEventArgs e);
        void InitializeControls(WebBrowserControl browser);
        void InitializeComponent(WebBrowserControl browser, HtmlElement elem);
        void DocumentCompleted();
        HtmlElement Element { get; set; }
    }
}
