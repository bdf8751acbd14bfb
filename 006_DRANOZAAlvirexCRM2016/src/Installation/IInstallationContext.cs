/*
 * Installation service context that implements IInstallationServices itself and also exposes an
 * ApplicationServices instance and the CRM utilities.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public interface IInstallationContext : IServiceContext<IInstallationContext>, IInstallationServices
    {
        IInstallationServices ApplicationServices { get; }
        ICrmModuleUtils Utils { get; }
        void Test();
    }
}
