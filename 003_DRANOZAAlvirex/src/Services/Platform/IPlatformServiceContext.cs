/*
 * The platform service context. Its six-type IServiceContext base fixes the configuration,
 * utility, resources, application and domain service types, so ApplicationServices returns
 * IPlatformApplicationServices. On top of that it adds process monitoring, threading and native
 * service access.
 */
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Services.Platform
{
    public interface IPlatformServiceContext : IServiceContext<IPlatformServiceContext, IContextConfiguration<IPlatformServiceContext>,
        PlatformServiceUtility, IContextResources<IPlatformServiceContext>, IPlatformApplicationServices, IPlatformDomainServices>
    {
        IPlatformProcessMonitoringServices ProcessMonitoringService { get; }
        IPlatformThreadingServices ThreadingServices { get; }
        INativeServices NativeServices { get; }
    }
}
