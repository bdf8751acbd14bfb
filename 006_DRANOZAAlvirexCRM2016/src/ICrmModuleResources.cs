using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Resources contract of the CRM module context.
    /// </summary>
    public interface ICrmModuleResources : IContextResources<ICrmModuleContext>
    {
    }
}
