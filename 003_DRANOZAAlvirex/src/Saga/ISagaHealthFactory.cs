/*
 * Factory whose Create returns a saga action.
 */
namespace DRANOZA.Alvirex.Saga
{
    public interface ISagaHealthFactory
    {
        ISagaAction Create();
    }
}
