using System.Collections.Generic;

namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Defines the required methods and properies for working with 
    /// HTML Selection element
    /// </summary>
    public interface IHtmlSelection : IHtmlControl
    {
        List<IHtmlOption> GetOptions();
        /// <summary>
        /// id is optional and defaults to null; the added option is returned.
        /// </summary>
        IHtmlOption AddOption(string value, string caption, string id = null);
        void ClearOptions();
        void SetSelected(string selectedValue);
        IHtmlOption GetSelected();
    }
}
