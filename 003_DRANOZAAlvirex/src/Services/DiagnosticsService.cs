using System.Collections.Generic;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Diagnostics;
using DRANOZA.Alvirex.Misc;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.ServiceHosting;
using System;

namespace DRANOZA.Alvirex.Services
{
    /// <summary>
    /// Holds the state of one diagnostic run: the steps to take, an optional selector, collected
    /// results and progress.
    /// </summary>
    public class DiagnosticServiceContext
    {
        public Action<DiagnosticExecutionOptions> Configure;
        public FuncNet20<DiagnosticExecutionResult, bool> ItemCompleted;
        private FuncNet20<IDiagnosticStep, bool> _selector;
        private bool _newThread;
        private List<IDiagnosticStep> _steps;
        private DiagnosticsServiceStartResuls _results;
        private bool _stop;
        /// <summary>
        /// If the selector is specified, it'll be used to check if a check should be performed or not.
        /// </summary>
        public FuncNet20<IDiagnosticStep, bool> Selector { get => _selector; set => _selector = value; }
        /// <summary>
        /// If true, the service will run in a new thread, otherwise the main thread will block until the operation is complete.
        /// </summary>
        public bool NewThread { get => _newThread; set => _newThread = value; }
        /// <summary>
        /// All the steps to take part in this diagnostic operation.
        /// </summary>
        public List<IDiagnosticStep> Steps { get => _steps; set => _steps = value; }
        /// <summary>
        /// The results are accumulated within <see cref="DiagnosticsServiceStartResuls"/> and can be used by the service caller.
        /// </summary>
        public DiagnosticsServiceStartResuls Results { get => _results; private set => _results = value; }
        #region Constructor
        public DiagnosticServiceContext()
        {
            // Results is created here and its setter is private, so callers always receive a
            // non-null results object.
            this.Results = new DiagnosticsServiceStartResuls();
        }
        #endregion
        /// <summary>
        /// If this parameter is true, the service will be stoped as soon as the current step is completed.
        /// </summary>
        public bool Stop { get => _stop; set => _stop = value; }
        public int RepeatAfter { get => _repeatAfter; set => _repeatAfter = value; }
        int _repeatAfter;
        int _stepIndex;
        /// <summary>
        /// The current step index. It'll get update as soon as we're doing to process each step
        /// </summary>
        public int StepIndex { get => _stepIndex; set => _stepIndex = value; }
        /// <summary>
        /// Total steps count
        /// </summary>
        public int StepsCount
        {
            // A null step list counts as zero steps, so progress can be read before Steps is
            // assigned.
            get { return this.Steps == null ? 0 : this.Steps.Count; }
        }
        /// <summary>
        /// Completion Percentage
        /// </summary>
        public int PercentComplete
        {
            // Integer division truncates toward zero: step 2 of 3 gives 2*100/3 = 66. An empty or
            // null step list divides by 1, so the result is 0 rather than a divide-by-zero.
            get { return StepIndex * 100 / (StepsCount == 0 ? 1 : StepsCount); }
        }
    }
    /// <summary>
    /// Collects one DiagnosticExecutionResult per diagnostic operation for the service caller.
    /// </summary>
    public class DiagnosticsServiceStartResuls
    {
        private List<DiagnosticExecutionResult> resultItems;
        #region Constructors
        /// <summary>
        /// The list is created once and its setter is private, so it is never null and is only
        /// replaced by this class.
        /// </summary>
        public DiagnosticsServiceStartResuls() { this.ResultItems = new List<DiagnosticExecutionResult>(); }
        #endregion
        /// <summary>
        /// Each item represnt the result of diagnostic operation.
        /// </summary>
        public List<DiagnosticExecutionResult> ResultItems { get => resultItems; private set => resultItems = value; }
    }
}
