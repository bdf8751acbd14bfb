using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// A step of the SharePoint installation: the saga engine's operation (commit, roll back or
    /// verify) is sent to OnCommit, OnRollback or OnVerify with the installation options.
    /// </summary>
    public abstract class InstallationSagaBase : SagaAction, ISagaActionEx<InstallationOptions>
    {
        static ILogger healthLog = GNExtensions.GetLogger(typeof(InstallationSagaBase));

        protected InstallationSagaBase(InstallationOptions options, ISharePointModuleContext context)
        {
            Options = options ?? InstallationOptions.Instance;
            Context = context;
            Action = Run;
            SupportsVerify = true;
            SupportsRollBack = true;
        }

        public new ISharePointModuleContext Context { get; private set; }
        public InstallationOptions Options { get; private set; }

        /// <summary>Messages of the last verification.</summary>
        public List<string> HealthMessages { get; } = new List<string>();
        public bool? IsHealthy { get; private set; }

        SagaStatus Run(SagaExecutionContext ctx)
        {
            bool result;
            switch (GetOperation(ctx))
            {
                case SagaOperations.Rollback:
                    result = Rollback(ctx, null);
                    break;
                case SagaOperations.Verify:
                    result = Verify(ctx, null);
                    break;
                default:
                    result = Commit(ctx, null);
                    break;
            }
            return result ? SagaStatus.Success : SagaStatus.Failed;
        }

        public ISagaAction Saga { get { return this; } }

        public bool Commit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return OnCommit(context, options ?? Options);
        }

        public bool Verify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            HealthMessages.Clear();
            IsHealthy = null;
            return OnVerify(context, options ?? Options);
        }

        public bool Rollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return OnRollback(context, options ?? Options);
        }

        protected virtual bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null) { return true; }
        protected virtual bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null) { return true; }
        protected virtual bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null) { return true; }

        protected void Healthy(string message)
        {
            IsHealthy = IsHealthy ?? true;
            HealthMessages.Add(message);
            healthLog.InfoFormat("{0}: {1}", Name, message);
        }

        protected void Unhealthy(string message)
        {
            IsHealthy = false;
            HealthMessages.Add(message);
            healthLog.WarnFormat("{0}: {1}", Name, message);
        }

        protected void ErrorHealth(string message, Exception exception)
        {
            IsHealthy = false;
            HealthMessages.Add(message);
            healthLog.ErrorFormat("{0}: {1} {2}", Name, message, exception == null ? "" : exception.Message);
        }
    }

    /// <summary>
    /// A named group of installation steps: commit and verify run them in order, roll back in the
    /// reverse order. With Reverse, committing the group rolls its steps back (e.g. removal).
    /// </summary>
    internal class CompositeInstallationSaga : InstallationSagaBase
    {
        readonly List<InstallationSagaBase> _steps = new List<InstallationSagaBase>();
        public bool Reverse { get; set; }

        public CompositeInstallationSaga(string name, InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = name;
            DisplayName = name;
            Description = name;
        }

        public CompositeInstallationSaga Add(InstallationSagaBase step)
        {
            if (step != null) _steps.Add(step);
            return this;
        }

        public IList<InstallationSagaBase> Steps { get { return _steps; } }

        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            if (Reverse) return RollbackAll(context, options);
            var ok = true;
            foreach (var step in _steps)
            {
                ReportStep(context, step);
                ok = step.Commit(context, options) && ok;
            }
            return ok;
        }

        protected override bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            if (Reverse)
            {
                var ok = true;
                foreach (var step in _steps) ok = step.Commit(context, options) && ok;
                return ok;
            }
            return RollbackAll(context, options);
        }

        bool RollbackAll(SagaExecutionContext context, InstallationOptions options)
        {
            var ok = true;
            for (int i = _steps.Count - 1; i >= 0; i--)
            {
                ReportStep(context, _steps[i]);
                ok = _steps[i].Rollback(context, options) && ok;
            }
            return ok;
        }

        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var ok = true;
            foreach (var step in _steps)
            {
                var healthy = step.Verify(context, options);
                step.HealthMessages.ForEach(x => HealthMessages.Add(step.Name + ": " + x));
                ok = healthy && ok;
            }
            return ok;
        }

        static void ReportStep(SagaExecutionContext context, InstallationSagaBase step)
        {
            if (context != null && context.Dialogue != null)
                context.Dialogue.StatusLabel = string.IsNullOrEmpty(step.DisplayName) ? step.Name : step.DisplayName;
        }
    }
}
