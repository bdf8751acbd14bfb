/*
 * Declares the configuration type for the office context; all of its behavior comes from the
 * generic ContextConfiguration base.
 */
#region

using DRANOZA.Alvirex.ServiceContext;

#endregion

namespace DRANOZA.Alvirex.Office
{
    [ContextConfiguration(future:"This is the Context configuration code to configure parnian Office Component.")]
    public class ParnianOfficeConfiguration : ContextConfiguration<ParnianOfficeConfiguration,IParnianOfficeContext>
    {
        
    }
}
