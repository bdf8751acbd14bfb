/*
 * Ties the Lib20 types into one context that is both a module context and a service context over
 * the same six type arguments. As a result, Configuration, Utils, Resources, ApplicationServices
 * and DomainServices surface as the Lib20 types, and the context adds log manager and job
 * scheduler access.
 */
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.Misc;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Net20
{
    public interface ILib20Context : IModuleContext<ILib20Context, Lib20Configuration, Lib20Utils, Lib20Resources,
        ILib20Application, ILib20Services>, IServiceContext<ILib20Context, Lib20Configuration, Lib20Utils, Lib20Resources,
        ILib20Application, ILib20Services>, IUtilityExtension
    {
        ILogManager GetLogManager();
        IJobScheduler GetJobScheduler();
    }
}
