namespace DRANOZA.Alvirex.Saga
{
    /// <summary>
    /// Negative values are failures of some kind and zero means not yet run, so a status greater
    /// than zero means success.
    /// </summary>
    public enum SagaStatus
    {
        Failed = -2,
        Inconclusive = -1,
        Uknown = 0,
        Success = 1
    }

    public enum SagaOperations
    {
        Commit,
        Rollback,
        Verify
    }
}
