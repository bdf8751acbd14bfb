using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Diagnostics
{
    /// <summary>
    /// What a diagnostic run is asked to do.
    /// </summary>
    public enum DiagnosticAction
    {
        Check = 0,
        Repair = 1
    }

    public interface IDiagnosticStep
    {
        string Name { get; }
        DiagnosticExecutionResult Execute(Action<DiagnosticExecutionOptions> configure);
    }

    public interface IFeature
    {
        List<IDiagnosticStep> GetDiaognosticSteps();
    }
}
