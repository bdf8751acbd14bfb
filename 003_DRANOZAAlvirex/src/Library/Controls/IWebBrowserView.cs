/*
 * Declares the web browser view contract used by IWebBrowserController: navigation with an
 * optional timeout, document text and URL access, element lookup, visibility, the hosting form and
 * visitor traversal.
 */
using System.Windows.Forms;
namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Defines a simle interface for web brower view
    /// </summary>
    public interface IWebBrowserView
    {
        /// <summary>
        /// Unlike IWebBrowserControl.Initialize, this takes only the module and no controller
        /// argument.
        /// </summary>
        bool Initialize( IParnianModule module);
        bool NavigateTo(string url, int WaitTimeOut);
        bool NavigateTo(string url);
        bool IsValidView { get; }
        string DocumentText { get; set; }
        void ShowView(int ShowSeconds);
        System.Uri Url { get; }
        HtmlElement GetElementByID(string Id);
        bool Visible { get; set; }
        Form GetWindowsForm();
        IParnianModule Module { get; set; }
        HtmlElementCollection All { get; }
        void Accept(IElementVisiotor visitor, object context = null, bool All = true, HtmlElement root = null);
        void Clear();

    }
}
