using System;
using System.Runtime;

namespace DRANOZA.Alvirex.Diagnostics
{
    /// <summary>
    /// A basic implementation of diagnostics step.
    /// </summary>
    public abstract class DiagnosticStepBase : IDiagnosticStep
    {
        /// <summary>
        /// Executes the specified diagnostic step.
        /// </summary>
        protected abstract void Execute(DiagnosticExecutionOptions options);

        /// <summary>
        /// Gets the name of the step.
        /// </summary>
        public virtual string Name
        {
            // Defaults to the runtime type name, so each subclass is named after itself.
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// Runs the step with default options that the caller may adjust first. A null configure
        /// keeps the defaults.
        /// </summary>
        public DiagnosticExecutionResult Execute(Action<DiagnosticExecutionOptions> configure)
        {
            DiagnosticExecutionOptions options = new DiagnosticExecutionOptions();

            if (configure != null)
                configure(options);

            // The step runs only after configure, so it sees the caller's settings.
            this.Execute(options);

            // This is set after the step runs, so it overrides any Item the step assigned.
            options.Result.Item = this;
            return options.Result;
        }
    }
}
