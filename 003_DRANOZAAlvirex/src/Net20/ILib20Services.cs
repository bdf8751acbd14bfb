/*
 * Domain services of the Lib20 context, adding access to a job scheduler.
 */
using DRANOZA.Alvirex.Misc;

using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Net20
{
    public interface ILib20Services : IContextDomainServices<ILib20Context>
    {
        IJobScheduler GetJobScheduler();
    }
}
