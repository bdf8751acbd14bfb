namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Enum of Diagnostic Modes
    /// </summary>
    public enum DiagnosticModes
    {
        Install,
        Uninstall,
        Diagnostics
    }
    /// <summary>
    /// Defines the available diagnostics result overall status
    /// </summary>
    public enum DiagnosticsResults
    {
        Succeeded,
        Failed,
        SuceededWithWarnings
    }
    /// <summary>
    /// Defines the contract for diagnsotic windows 
    /// </summary>
    public interface IDiagnosticView
    {
        void SetModuleName(string ModuleName);
        void SetItems(DiagnosticsItems items);

        /// <summary>
        /// Sets the results of the diagnosic 
        /// </summary>
        void SetResult(DiagnosticsResults overall, int SucessCount, int WarningCount, int ErrorCount, string LastError);
        /// <summary>
        /// Sets the status of an item on the review list
        /// </summary>
        void SetItemStaus(int iItem, DiagnosticsStatus status);
        /// <summary>
        /// Execute and Show are optional and default to true, so a call with only module and mode
        /// passes true for both.
        /// </summary>
        void Initialize(IParnianModule Module, DiagnosticModes Mode, bool Execute = true, bool Show = true);
        void Show();
        void ShowModal();
        /// <summary>
        /// Executes the diagnostic , by calling the Presenter
        /// </summary>
        DiagnosticsResults Execute(bool Show = true);
        /// <summary>
        /// Returns object, so callers must cast the result to the control type they expect.
        /// </summary>
        object FindControl(string ControlName);
    }
}
