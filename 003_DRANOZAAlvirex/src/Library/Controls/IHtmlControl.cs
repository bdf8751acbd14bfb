namespace DRANOZA.Alvirex.Library.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Defines a simle interface for HTML Controls
    /// </summary>
    public interface IHtmlControl
    {
        string Value { get; set; }
        string Id { get; }
        HtmlElement Element { get; }
    }
    /// <summary>
    /// An option is itself an HTML control, adding only its selected state.
    /// </summary>
    public interface IHtmlOption : IHtmlControl
    {
        bool Selected { get; set; }
    }
}
