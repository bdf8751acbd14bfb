/*
 * Links an execution context to its saga, which can be replaced.
 */
namespace DRANOZA.Alvirex.Saga
{
    public interface ISagaExecutionContext
    {
        ISagaAction Saga { get; set; }
    }
}
