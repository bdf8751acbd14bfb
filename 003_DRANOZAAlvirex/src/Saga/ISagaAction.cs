using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Saga
{
    /// <summary>
    /// A node in a tree of steps; each has a status, an importance level and optional sub-actions.
    /// </summary>
    public interface ISagaAction
    {
        string Name { get; }
        string DisplayName { get; }

        /// <summary>
        /// The display name indented by OutlineLevel for tree display.
        /// </summary>
        string OutlinedDisplayName { get; }

        string Description { get; }

        SagaExecutionContext Context { get; }

        SagaStatus Status { get; }

        SagaImportanceLevel Level { get; set; }

        /// <summary>
        /// Depth in the tree; the root is at the top level.
        /// </summary>
        int OutlineLevel { get; }

        /// <summary>
        /// Gets all actions and sub actions recursively
        /// </summary>
        List<ISagaAction> GetAllActions();

        /// <summary>
        /// Gets sub actions which are at sub level
        /// </summary>
        /// <returns>Returns sub-items which are on the direct level</returns>
        List<ISagaAction> GetActions();

        /// <summary>
        /// Looks up an action by Name in this tree.
        /// </summary>
        ISagaAction GetByName(string name);

        /// <summary>
        /// Gets the direct parent of this action or null of doesn't exist
        /// </summary>
        ISagaAction GetParent();

        /// <summary>
        /// Returns the topmost parent or current instance itself of there is no parent
        /// </summary>
        ISagaAction GetRoot();

        /// <summary>
        /// Builds and configures a child through the callback and returns it.
        /// </summary>
        ISagaAction AddAction(Action<SagaAction> configure);
        void AddAction(ISagaAction action);
        ISagaAction Configure(Action<SagaAction> configure);

        /// <summary>
        /// Executes this action and stores status in Status variabel
        /// </summary>
        ISagaAction Execute(Action<SagaExecutionContext> configure);

        /// <summary>
        /// Runs with an existing context instead of building one through a callback.
        /// </summary>
        void Execute(SagaExecutionContext context);
        /// <summary>
        /// Returns the resulting status instead of the action itself.
        /// </summary>
        SagaStatus ExecuteEx(Action<SagaExecutionContext> configure = null);

        /// <summary>
        /// True only when the result counts as success.
        /// </summary>
        bool ExecuteAsBoolean(Action<SagaExecutionContext> configure = null);

        /// <summary>
        /// The work delegate; its returned SagaStatus becomes this action's Status.
        /// </summary>
        FuncNet20<SagaExecutionContext, SagaStatus> Action { get; }

        /// <summary>
        /// Derived from the progress of the sub-actions, for progress display.
        /// </summary>
        int GetPercentComplete();

        /// <summary>
        /// Returns statuses to Uknown so the tree can be run again.
        /// </summary>
        void Reset();

        Action<SagaExecutionContext> BeforeExecute { get; set; }
        Action<SagaExecutionContext> AfterExecute { get; set; }  

        /// <summary>
        /// With mandatoryActions set, only actions at level Mandatory are considered.
        /// </summary>
        List<ISagaAction> GetFailedActions(bool mandatoryActions = false);

        List<ISagaAction> SucceededActions(bool mandatoryActions = false);

        /// <summary>
        /// Gets a list of actions which are not executed yet and their status is unknown
        /// </summary>
        /// <param name="mandatory">Filters out non-mandatory actions</param>
        List<ISagaAction> GetNotRunActions(bool mandatory = false);
		
        /// <summary>
        /// Gets a list of actions which are executed and their status is not available or failed
        /// </summary>
        /// <param name="mandatory">Filters out non-mandatory actions</param>
        List<ISagaAction> GetInconclusiveActions(bool mandatory = false);
        
        /// <summary>
        /// When set, the action runs in rollback direction instead of commit.
        /// </summary>
        bool ReverseMode { get; set; }
        
        /// <summary>
        /// Indicates whether current action is able to perform pre-check on the conditions of what it will execute
        /// </summary>
        bool SupportsVerify { get; }
        /// <summary>
        /// Only actions reporting this should be asked to roll back.
        /// </summary>
        bool SupportsRollBack { get; }
    }
}
