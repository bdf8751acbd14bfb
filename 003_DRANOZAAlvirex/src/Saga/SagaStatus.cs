/*
 * Outcome and operation enums for sagas. Many members are aliases sharing one number, so they
 * compare equal, and two aliases cannot both be case labels in one switch.
 */
namespace DRANOZA.Alvirex.Saga
{
    public enum SagaStatus
    {
        Failed = -2,
        Inconclusive = -1,
        Uknown = 0,
        Success = 1,
        // Names used by the modules for the same outcomes.
        Error = Failed,
        Unsuccessful = Failed,
        ExecutedUnsuccessfuly = Failed,
        /// <summary>
        /// Faulted (-3) is its own value, not an alias of Failed (-2).
        /// </summary>
        Faulted = -3,
        Undifined = Uknown,
        unknown = Uknown,
        NotExecuted = Uknown,
        Successful = Success,
        Succeeded = Success,
        Completed = Success,
        ExecutedSuccessfuly = Success,
        /// <summary>
        /// These three are distinct positive values, 2 to 4, above Success (1).
        /// </summary>
        CompletedWithWarning = 2,
        NotRequired = 3,
        Acknowledged = 4
    }

    /// <summary>
    /// The first three members take the implicit values 0, 1 and 2, so Execute equals Commit (0)
    /// and IsValid equals Verify (2).
    /// </summary>
    public enum SagaOperations
    {
        Commit,
        Rollback,
        Verify,
        // Names used by the modules for the same operations.
        Execute = Commit,
        ExecuteOperation = Commit,
        RollBack = Rollback,
        Reverse = Rollback,
        Uninstall = Rollback,
        IsValid = Verify,
        ExecuteHealthCheck = Verify,
        /// <summary>
        /// None is pinned to 3, just past the implicit values.
        /// </summary>
        None = 3,
        ExecuteRepeat = 4,
        OnInstalling = 5
    }
}
