using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Configuration contract of the CRM module context; adds no members of its own.
    /// </summary>
    public interface ICrmModuleConfiguration : IContextConfiguration<ICrmModuleContext>
    {
    }
}
