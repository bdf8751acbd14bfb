using DRANOZA.Alvirex.Office.Helpers;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Office
{
    public interface IParnianOfficeContext : IModuleContext<IParnianOfficeContext, ParnianOfficeConfiguration, ParnianOfficeUtility, ParnianOfficeResources, IParnianOfficeApplication>
    {
        IParnianStartUpHelper StartUpHelper { get; }
    }
}
