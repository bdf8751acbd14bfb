/*
 * Carries the settings and result for one diagnostic step run; by default one trial is allowed,
 * none are used yet, and an empty result is ready.
 */
using System;

namespace DRANOZA.Alvirex.Diagnostics
{
    public class DiagnosticExecutionOptions
    {
        public DiagnosticAction Action { get; set; }
        public DiagnosticExecutionResult Result { get; set; }
        public DiagnosticExecutionOptions()
        {
            this.Result = new DiagnosticExecutionResult();
            this.MaxTrials = 1;
            this.TrialCount = 0;
        }
        public int TrialCount { get; set; }
        public int MaxTrials { get; set; }
    }
}
