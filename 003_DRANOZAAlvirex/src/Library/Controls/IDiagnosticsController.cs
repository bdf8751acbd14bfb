namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// Defines the contract for diagnostic controllers 
    /// </summary>
    public interface IDiagnosticsController
    {
        /// <summary>
        /// Binds the controller to a view, a module and a diagnostic mode.
        /// </summary>
        bool Initialize(IDiagnosticView View,IParnianModule Module,DiagnosticModes Mode);
    }
}
