using System;

namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Defines the interface for the browser dialog box presenter
    /// </summary>
    public interface IBrowserDialogue
    {
        /// <summary>
        /// Callers set up the dialog by filling the BrowserDialogueContext handed to configure.
        /// </summary>
        void Display(Action<BrowserDialogueContext> configure);
    }
}
