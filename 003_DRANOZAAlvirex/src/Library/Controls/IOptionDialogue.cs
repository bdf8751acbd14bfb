using System;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
    // The type of Option Items in the List
    public enum OptionGridItemType
    {
        Text,
        Boolean,
        List
    };

    /// <summary>
    /// Defines the interface for the Options dialog box presenter
    /// </summary>
    public interface IOptionDialogue
    {
        /// <summary>
        /// Callers describe the option grid through the configure callback.
        /// </summary>
        void Show(Action2<OptionGridOptions> configure);

    }
}
