/*
 * Three-phase contract over a saga: verify, commit and rollback each return a bool. The class
 * constraint on T is what allows options to default to null.
 */
namespace DRANOZA.Alvirex.Saga
{
    public interface ISagaActionEx<T> where T: class
    {
        bool Verify(SagaExecutionContext context = null, T options = null);
        bool Commit(SagaExecutionContext context = null, T options = null);
        bool Rollback(SagaExecutionContext context = null, T options = null);
        ISagaAction Saga { get; }
    }
}
