/*
 * Joins the module context and service members, adding a Utils property.
 */
using DRANOZA.Alvirex.ServiceContext;
namespace DRANOZA.Alvirex.P6EPPM
{
    internal interface IP6EPPMContext : IModuleContext<IP6EPPMContext>, IP6EPPMServices
    {
        P6EPPMUtils Utils { get; }
    }
}
