namespace DRANOZA.Alvirex.Library.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Defines a simple signature for Html Elemen visitors
    /// </summary>
    public interface IElementVisiotor
    {
        /// <summary>
        /// context is whatever was passed to Accept, which defaults to null.
        /// </summary>
        bool Visit(HtmlElement element, object context);
    }
}
