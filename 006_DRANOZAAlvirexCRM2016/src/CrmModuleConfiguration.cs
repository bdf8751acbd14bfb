using DRANOZA.Alvirex.ServiceContext;
using System.IO.Compression;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Configuration bound to ICrmModuleContext; adds no members of its own.
    /// </summary>
    class CrmModuleConfiguration : ContextConfiguration<ICrmModuleContext>, ICrmModuleConfiguration
    {
        public CrmModuleConfiguration()
        {

        }
    }
}
