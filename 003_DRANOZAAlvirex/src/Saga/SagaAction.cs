using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.Saga
{
    /// <summary>
    /// A step of a saga and the tree of its sub-steps. Commit and verify run the tree top-down in
    /// the order the steps were added; rollback runs it bottom-up in reverse order. When a mandatory
    /// step fails during a commit, the remaining steps are not run and the steps already committed
    /// are rolled back in reverse order.
    /// </summary>
    public class SagaAction : ISagaAction, IObject
    {
        protected static DRANOZA.ILogger log = GNExtensions.GetLogger(typeof(SagaAction));

        readonly List<ISagaAction> _actions = new List<ISagaAction>();
        SagaAction _parent;
        string _name;
        string _displayName;

        public SagaAction()
        {
            SupportsVerify = true;
            SupportsRollBack = true;
        }

        public string Name
        {
            get { return _name ?? GetType().Name; }
            set { _name = value; }
        }

        public string DisplayName
        {
            get { return _displayName ?? Name; }
            set { _displayName = value; }
        }

        public string OutlinedDisplayName
        {
            get { return new string(' ', OutlineLevel * 2) + DisplayName; }
        }

        public string Description { get; set; }

        public SagaExecutionContext Context { get; private set; }

        public SagaStatus Status { get; set; }

        public SagaImportanceLevel Level { get; set; }

        public int OutlineLevel
        {
            get { return _parent == null ? 0 : _parent.OutlineLevel + 1; }
        }

        public FuncNet20<SagaExecutionContext, SagaStatus> Action { get; set; }

        public Action<SagaExecutionContext> BeforeExecute { get; set; }

        public Action<SagaExecutionContext> AfterExecute { get; set; }

        public bool ReverseMode { get; set; }

        public bool SupportsVerify { get; set; }

        public bool SupportsRollBack { get; set; }

        #region Tree
        public List<ISagaAction> GetActions()
        {
            return _actions.ToList();
        }

        public List<ISagaAction> GetAllActions()
        {
            var result = new List<ISagaAction>();
            foreach (var action in _actions)
            {
                result.Add(action);
                result.AddRange(action.GetAllActions());
            }
            return result;
        }

        public ISagaAction GetByName(string name)
        {
            if (Name == name) return this;
            return GetAllActions().FirstOrDefault(x => x.Name == name);
        }

        public ISagaAction GetParent()
        {
            return _parent;
        }

        public ISagaAction GetRoot()
        {
            return _parent == null ? this : _parent.GetRoot();
        }

        /// <summary>
        /// Adds a sub-step built by configure; returns this step, so calls chain into siblings.
        /// </summary>
        public SagaAction AddAction(Action<SagaAction> configure)
        {
            var action = new SagaAction();
            if (configure != null) configure(action);
            return AddAction((ISagaAction)action);
        }

        public SagaAction AddAction(SagaAction action)
        {
            return AddAction((ISagaAction)action);
        }

        public SagaAction AddAction(ISagaAction action)
        {
            if (action == null) return this;
            var child = action as SagaAction;
            if (child != null) child._parent = this;
            _actions.Add(action);
            return this;
        }

        ISagaAction ISagaAction.AddAction(Action<SagaAction> configure)
        {
            return AddAction(configure);
        }

        void ISagaAction.AddAction(ISagaAction action)
        {
            AddAction(action);
        }

        public SagaAction Configure(Action<SagaAction> configure)
        {
            if (configure != null) configure(this);
            return this;
        }

        ISagaAction ISagaAction.Configure(Action<SagaAction> configure)
        {
            return Configure(configure);
        }
        #endregion

        #region Execution
        /// <summary>
        /// The operation this step runs under: the context's, turned round in ReverseMode.
        /// </summary>
        public SagaOperations GetOperation(SagaExecutionContext ctx)
        {
            var operation = ctx == null || ctx.Operation == SagaOperations.None || ctx.Operation == SagaOperations.OnInstalling ? SagaOperations.Commit : ctx.Operation;
            if (!ReverseMode) return operation;
            switch (operation)
            {
                case SagaOperations.Commit: return SagaOperations.Rollback;
                case SagaOperations.Rollback: return SagaOperations.Commit;
                default: return operation;
            }
        }

        public SagaAction Execute(Action<SagaExecutionContext> configure)
        {
            var ctx = new SagaExecutionContext();
            ctx.Saga = this;
            if (configure != null) configure(ctx);
            Execute(ctx);
            return this;
        }

        ISagaAction ISagaAction.Execute(Action<SagaExecutionContext> configure)
        {
            return Execute(configure);
        }

        public void Execute(SagaExecutionContext context)
        {
            context.Saga = context.Saga ?? this;
            context.IsRunning = true;
            try
            {
                if (context.Dialogue != null)
                {
                    context.ShowDialogue();
                    context.Dialogue.UpdateSaga(this);
                }
                var done = new List<SagaAction>();
                Run(context, done);
                var failed = context.Operation == SagaOperations.Commit
                    && done.Concat(new[] { this }).Any(x => x.Level == SagaImportanceLevel.Mandatory && IsFailure(x.Status));
                if (failed && !context.Canceled)
                    Compensate(context, done);
                if (context.Dialogue != null)
                    context.Dialogue.UpdateSaga(this);
            }
            finally
            {
                context.IsRunning = false;
            }
        }

        public SagaStatus ExecuteEx(Action<SagaExecutionContext> configure = null)
        {
            return Execute(configure).Status;
        }

        public bool ExecuteAsBoolean(Action<SagaExecutionContext> configure = null)
        {
            return IsSuccess(ExecuteEx(configure));
        }

        /// <summary>
        /// Runs this step and its sub-steps; false when a mandatory failure (or cancel) stops the run.
        /// </summary>
        bool Run(SagaExecutionContext ctx, List<SagaAction> done)
        {
            if (ctx.Canceled) return false;
            Context = ctx;
            var operation = GetOperation(ctx);
            var bottomUp = ctx.Operation == SagaOperations.Rollback;
            var children = _actions.ToList();
            if (bottomUp) children.Reverse();
            bool ok = true;

            if (bottomUp)
                ok = RunChildren(ctx, children, done, false);
            if (!ctx.Canceled)
                RunSelf(ctx, operation, done);
            if (!bottomUp && (Action == null || !IsFailure(Status) || Level != SagaImportanceLevel.Mandatory))
                ok = RunChildren(ctx, children, done, ctx.Operation == SagaOperations.Commit);

            // A step with sub-steps fails with its mandatory sub-steps.
            if (children.Count > 0)
            {
                var childFailed = children.Any(x => x.Level == SagaImportanceLevel.Mandatory && IsFailure(x.Status));
                if (childFailed) Status = SagaStatus.Failed;
                else if (Action == null) Status = children.All(x => x.Status == SagaStatus.Uknown) ? SagaStatus.Uknown : SagaStatus.Success;
            }
            return ok && !ctx.Canceled && !(Level == SagaImportanceLevel.Mandatory && IsFailure(Status) && ctx.Operation == SagaOperations.Commit);
        }

        bool RunChildren(SagaExecutionContext ctx, List<ISagaAction> children, List<SagaAction> done, bool stopOnFailure)
        {
            foreach (var child in children)
            {
                if (ctx.Canceled) return false;
                var action = child as SagaAction;
                bool ok;
                if (action != null)
                    ok = action.Run(ctx, done);
                else
                {
                    child.Execute(ctx);
                    ok = !(child.Level == SagaImportanceLevel.Mandatory && IsFailure(child.Status));
                }
                if (!ok && stopOnFailure) return false;
            }
            return true;
        }

        void RunSelf(SagaExecutionContext ctx, SagaOperations operation, List<SagaAction> done)
        {
            if (BeforeExecute != null) BeforeExecute(ctx);
            if (ctx.Dialogue != null) ctx.Dialogue.BeforeExecute(this);
            if (Action != null)
            {
                if ((operation == SagaOperations.Verify && !SupportsVerify) || (operation == SagaOperations.Rollback && !SupportsRollBack))
                    Status = SagaStatus.NotRequired;
                else
                {
                    try
                    {
                        Status = Action(ctx);
                    }
                    catch (Exception exc)
                    {
                        log.ErrorFormat("Saga step '{0}' failed: {1}", DisplayName, exc.Message);
                        Status = SagaStatus.Failed;
                    }
                }
                done.Add(this);
            }
            if (AfterExecute != null) AfterExecute(ctx);
            if (ctx.Dialogue != null) ctx.Dialogue.UpdateSaga(GetRoot());
        }

        /// <summary>
        /// Rolls back, newest first, the committed steps that succeeded; their commit status is kept.
        /// </summary>
        static void Compensate(SagaExecutionContext ctx, List<SagaAction> done)
        {
            var operation = ctx.Operation;
            ctx.Operation = SagaOperations.Rollback;
            try
            {
                foreach (var action in Enumerable.Reverse(done).Where(x => IsSuccess(x.Status) && x.SupportsRollBack).ToList())
                {
                    try
                    {
                        action.Action(ctx);
                    }
                    catch (Exception exc)
                    {
                        log.ErrorFormat("Rolling back saga step '{0}' failed: {1}", action.DisplayName, exc.Message);
                    }
                }
            }
            finally
            {
                ctx.Operation = operation;
            }
        }

        public static bool IsSuccess(SagaStatus status)
        {
            return (int)status > 0;
        }

        public static bool IsFailure(SagaStatus status)
        {
            return (int)status < 0;
        }
        #endregion

        #region Results
        public int GetPercentComplete()
        {
            var all = GetAllActions();
            if (all.Count == 0) return Status == SagaStatus.Uknown ? 0 : 100;
            return all.Count(x => x.Status != SagaStatus.Uknown) * 100 / all.Count;
        }

        public void Reset()
        {
            Status = SagaStatus.Uknown;
            foreach (var action in _actions) action.Reset();
        }

        IEnumerable<ISagaAction> Filter(bool mandatory)
        {
            return GetAllActions().Where(x => !mandatory || x.Level == SagaImportanceLevel.Mandatory);
        }

        public List<ISagaAction> GetFailedActions(bool mandatoryActions = false)
        {
            return Filter(mandatoryActions).Where(x => x.Status == SagaStatus.Failed || x.Status == SagaStatus.Faulted).ToList();
        }

        public List<ISagaAction> SucceededActions(bool mandatoryActions = false)
        {
            return Filter(mandatoryActions).Where(x => IsSuccess(x.Status)).ToList();
        }

        public List<ISagaAction> GetNotRunActions(bool mandatory = false)
        {
            return Filter(mandatory).Where(x => x.Status == SagaStatus.Uknown).ToList();
        }

        public List<ISagaAction> GetInconclusiveActions(bool mandatory = false)
        {
            return Filter(mandatory).Where(x => x.Status == SagaStatus.Inconclusive || IsFailure(x.Status)).ToList();
        }
        #endregion
    }
}
