/*
 * Links a module's diagnostic items to a view. Initialize picks the install, uninstall or general
 * item set by mode, then passes that set and the module name to the view. Exectute runs the set
 * and reports a summary result and its counts back to the same view. Initialize must be called
 * before Exectute, since the item set is only assigned there.
 */
namespace DRANOZA.Alvirex.Library.Controls
{
  public class DiagnosticController :IDiagnosticsController
  {
    public DiagnosticController()
    {
    }

    public DiagnosticController(IDiagnosticView View, IParnianModule Module)
    {
      m_View = View;
      m_Module = Module;
    }

    #region IDiagnosticsController Members

    public bool Initialize(IDiagnosticView View, IParnianModule Module, DiagnosticModes Mode)
    {
      this.View = View;
      m_Module = Module;
      m_Mode = Mode;

      View.SetModuleName(Module.DisplayName);

      // Any mode other than Install or Uninstall falls back to the module's general
      // DiagnosticItems.
      switch (Mode)
      {
        case DiagnosticModes.Install:
          m_Items = Module.InstallDiagnosticItems;
          break;
        case DiagnosticModes.Uninstall:
          m_Items = Module.UninstallDiagnosticItems;
          break;
        default:
          m_Items = Module.DiagnosticItems;
          break;
      }

      View.SetItems(m_Items);

      return true;
    }

    public DiagnosticsResults Exectute()
    {
      bool status = m_Items.Install();

      // Example: if Install returns true with WarningCount 2, the result is SuceededWithWarnings;
      // with WarningCount 0 it is Succeeded; if Install returns false, it is Failed whatever the
      // counts.
      DiagnosticsResults result = DiagnosticsResults.Failed;
      if (status)
      {
        if (m_Items.WarningCount > 0)
          result = DiagnosticsResults.SuceededWithWarnings;
        else
          result = DiagnosticsResults.Succeeded;
      }
      else
      {
        result = DiagnosticsResults.Failed;
      }

      View.SetResult(result,
                      m_Items.SucessCount,
                      m_Items.WarningCount,
                      m_Items.ErrorCount,
                      "");

      return result;
    }

    public IDiagnosticView View
    {
      get
      {
        return m_View;
      }
      set
      {
        m_View = value;
      }
    }
    #endregion

    private IDiagnosticView m_View;
    private IParnianModule m_Module;

    private DiagnosticModes m_Mode;
    private DiagnosticsItems m_Items;
  }
}
