namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Defines an simple interface for Web Browser controller
    /// </summary>
    public interface IWebBrowserController
    {
        IWebBrowserView View { get; set; }
        IParnianModule Module { get; set; }
        bool Initialize(IWebBrowserView view, IParnianModule module);
        /// <summary>
        /// DocumentComplete and Render take the view explicitly rather than reading the View
        /// property.
        /// </summary>
        void DocumentComplete(IWebBrowserView view);
        void Render(IWebBrowserView view);
        IResourceManager_Deprecated ResourceManager { get; set; }
    }
}
