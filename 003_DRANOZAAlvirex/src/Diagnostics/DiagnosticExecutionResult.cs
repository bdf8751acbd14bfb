/*
 * Result of one diagnostic step run: the step, set by DiagnosticStepBase after it runs, and a pass
 * flag.
 */
namespace DRANOZA.Alvirex.Diagnostics
{
    public class DiagnosticExecutionResult
    {
        public IDiagnosticStep Item { get; set; }
        public bool Result { get; set; }
    }
}
