/*
 * Declares the browser control contract used with a module and an IBrowserController: navigation,
 * document text and URL access, element lookup, visibility, the hosting form and visitor
 * traversal, plus the WebControlType kinds and a delegate for element binding.
 */
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Members take implicit values in order, so Input is 0 and Unknown, the last, is 8.
    /// </summary>
    public enum WebControlType
    {
        Input,
        CheckBox,
        Radio,
        Button,
        Div,
        Progress,
        Selection,
        Option,
        Unknown
    };
    public delegate void WebControlBindEventHandler(HtmlElement element);

    /// <summary>
    /// Defines the required interface for Office COM add-in Html Browser control
    /// </summary>
    public interface IWebBrowserControl
    {
        bool Initialize(IParnianModule module, IBrowserController controller);
        bool NavigateTo(string url, int WaitTimeOut);
        bool NavigateTo(string url);
        bool IsValidView { get; }
        string DocumentText { get; set; }
        void ShowView(int ShowSeconds);
        System.Uri Url { get; }
        HtmlElement GetElementByID(string Id);
        bool Visible { get; set; }
        Form GetWindowsForm();
        IParnianModule Module { get; set;}
        HtmlElementCollection All { get; }
        /// <summary>
        /// Walks elements with an IElementVisiotor; by default context is null, All is true and
        /// root is null.
        /// </summary>
        void Accept(IElementVisiotor visitor, object context = null, bool All = true, HtmlElement root = null);
        void Clear();
        string PageTile { get; }
    }
}
