/*
 * A saga action that checks health on a context it is given and has an integer Priority.
 */
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface IHealthCheckSaga : ISagaAction
    {
        HealthCheckContext CheckHealth(HealthCheckContext context);
        int Priority { get; }
    }
}
