using System.Resources;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Library
{
    /// <summary>The library module's resources (ParnianResources.resx).</summary>
    public class ParnianResources : ContextResources<ParnianResources, IParnianModuleContext>
    {
        static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("DRANOZA.Alvirex.Library.ParnianResources", typeof(ParnianResources).Assembly);
                return resourceMan;
            }
        }

        public class Constants
        {
        }

        /// <summary>Tray notification texts; {0} is the process name.</summary>
        public static class Notifications
        {
            public static string NOTIFY_NEWPROCESS_SUCCESS { get { return ResourceManager.GetString("NOTIFY_NEWPROCESS_SUCCESS"); } }
            public static string NOTIFY_PARNIAN_AVTIVATED { get { return ResourceManager.GetString("NOTIFY_PARNIAN_AVTIVATED"); } }
            public static string NOTIFY_PARNIAN_DEACTIVATED { get { return ResourceManager.GetString("NOTIFY_PARNIAN_DEACTIVATED"); } }
            public static string NOTIFY_PARNIAN_ACTIVATION_FAILED { get { return ResourceManager.GetString("NOTIFY_PARNIAN_ACTIVATION_FAILED"); } }
            public static string NOTIFY_PARNIAN_LICENSE_FAILED { get { return ResourceManager.GetString("NOTIFY_PARNIAN_LICENSE_FAILED"); } }
        }
    }
}
