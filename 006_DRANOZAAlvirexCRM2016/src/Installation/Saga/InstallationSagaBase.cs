/*
 * Forms the shared base for installation steps that act both as installer sagas and as health
 * checks. The constructor resolves the installation context and options, and it sets up the saga
 * Action. That Action sends Verify, RollBack and any other operation to OnVerify, OnRollBack and
 * OnCommit, and turns each bool into Completed or Failed. The public Execute, Verify, RollBack and
 * CheckHealth methods call the same hooks directly. Several of them replace the stored Options
 * along the way, so later calls can see options set by an earlier one.
 */
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Saga;
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    internal abstract class InstallationSagaBase : SagaAction, IInstallerSaga, IHealthCheckSaga
    {
        public InstallationSagaBase(IInstallationContext context = null, string displayName=null, string desciption = null)
        {
            // If no context is passed, the global one is used. The options are read from it
            // straight away.
            InstallationContext = context ?? GlobalContext.GetContext<IInstallationContext>();
            Options = InstallationContext.ApplicationServices.Options;
            HealthCheckContext = new HealthCheckContext();
            this.DisplayName = displayName ?? this.GetType().Name;
            this.Description = desciption ?? DisplayName;
            

            this.Action = (ctx) =>
            {
                SagaStatus result = SagaStatus.Failed;
                Options = Options ?? InstallationContext.ApplicationServices.Options;
                // Forwards each step message and progress value from the options to the saga
                // dialogue while the step runs.
                Options.OnStepChange += (o, e) =>
                {
                    ctx.Dialogue.StatusLabel = e.StepMessage;
                    ctx.Dialogue.StatusProgress = e.StepProgess;
                };
                switch (ctx.Operation)
                {
                    case SagaOperations.Verify:
                        // A new health context is created so that results from an earlier verify
                        // do not mix into this one.
                        HealthCheckContext = new HealthCheckContext();
                        result = OnVerify(InstallationContext, Options ?? InstallationContext.ApplicationServices.Options) ? SagaStatus.Completed : SagaStatus.Failed;
                        break;
                    case SagaOperations.RollBack:
                        result = OnRollBack(InstallationContext, InstallationContext.ApplicationServices.Options) ? SagaStatus.Completed : SagaStatus.Failed;
                        break;
                    case SagaOperations.Commit:
                    // Any operation other than Verify or RollBack runs the commit hook.
                    default:
                        result = OnCommit(InstallationContext, InstallationContext.ApplicationServices.Options) ? SagaStatus.Completed : SagaStatus.Failed;
                        break;
                }
                return result;
            };
        }

        /// <summary>
        /// The three hooks report success by default, so a subclass overrides only the ones it
        /// needs.
        /// </summary>
        protected virtual bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            return true;
        }

        protected virtual bool OnRollBack(IInstallationContext context, InstallationOptions options)
        {
            return true;
        }

        protected virtual bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            return true;
        }

        /// <summary>
        /// Chooses the options in this order: the argument, then the stored Options, then the
        /// context's options. The choice is saved into Options before OnRollBack runs.
        /// </summary>
        public bool RollBack(IInstallationContext context, InstallationOptions options = null)
        {
            context = context ?? InstallationContext;
            InstallationOptions opt = options;
            if (options == null)
            {
                opt = Options;
            }
            if (opt == null)
            {
                opt = context.ApplicationServices.Options;
            }
            this.Options = opt;
            return this.OnRollBack(context, Options);
        }

        /// <summary>
        /// GetInstallerTask matches steps against this value.
        /// </summary>
        public abstract KnownOperations Operation { get; }
        protected IInstallationContext InstallationContext { get; set; }
        protected HealthCheckContext HealthCheckContext { get; set; }

        protected InstallationOptions Options { get; set; }

        /// <summary>
        /// Passes the options straight to OnCommit without storing them.
        /// </summary>
        public bool Execute(InstallationOptions options)
        {
            return OnCommit(InstallationContext, options);
        }

        /// <summary>
        /// Resets Options to the context's options before configure runs, so settings from an
        /// earlier call on this saga are not carried over.
        /// </summary>
        public bool Execute(Action<InstallationOptions> configure)
        {
            Options = InstallationContext.ApplicationServices.Options;
            configure?.Invoke(Options);
            return Execute(Options);
        }

        /// <summary>
        /// Uses the same fallback chain as RollBack and stores the result. A non-null argument is
        /// passed to OnVerify as it is.
        /// </summary>
        public bool Verify(InstallationOptions options)
        {
            InstallationOptions opt = options;
            if (options == null)
            {
                opt = Options;
            }
            if (opt == null)
            {
                opt = InstallationContext.ApplicationServices.Options;
            }
            Options = opt;
            return OnVerify(InstallationContext, options ?? Options);

        }

        public bool Verify(Action<InstallationOptions> configure)
        {
            InstallationOptions options = InstallationContext.ApplicationServices.Options;
            configure?.Invoke(options);

            return Verify(options);
        }


        /// <summary>
        /// Does not change the stored Options.
        /// </summary>
        public bool RollBack(InstallationOptions options)
        {
            return OnRollBack(InstallationContext, options ?? InstallationContext.ApplicationServices.Options);
        }

        /// <summary>
        /// Keeps the stored Options when they are set and falls back to the context's options only
        /// when they are null.
        /// </summary>
        public bool RollBack(Action<InstallationOptions> configure)
        {
            Options = Options ?? InstallationContext.ApplicationServices.Options;
            configure?.Invoke(Options);
            return this.RollBack(Options);
        }

        /// <summary>
        /// Stores the caller's health context so that OnVerify overrides can record into it, then
        /// returns that same object.
        /// </summary>
        public virtual HealthCheckContext CheckHealth(HealthCheckContext context)
        {
            HealthCheckContext = context;
            OnVerify(InstallationContext, InstallationContext.ApplicationServices.Options);
            return HealthCheckContext;

        }

        /// <summary>
        /// Applies configure without assigning Options, then returns this saga so that calls can be
        /// chained.
        /// </summary>
        public IInstallerSaga Configure(Action<InstallationOptions> configure)
        {
            InstallationOptions options = Options ?? InstallationContext.ApplicationServices.Options;
            configure?.Invoke(options);
            return this;
        }

        /// <summary>
        /// Every step defaults to priority 5 unless a subclass overrides it.
        /// </summary>
        public virtual int Priority
        {
            get { return 5; }
        }
    }
}
