using DRANOZA;
using DRANOZA.Alvirex.P6EPPM;
using DRANOZA.Alvirex.ServiceHosting;
using OpenSource;
using System;
using System.Reflection;

namespace DRANOZA.Alvirex.P6EPPM
{
    /// <summary>
    /// Represents P6EPPM Windows Service 
    /// </summary>
    public class P6EPPMWindowsService : WindowsServiceHost
    {
        /// <summary>
        /// Name of the windows service
        /// </summary>
        public static string SERVICE_NAME = "Alvirex_P6EPPM_Service";
        public static string SERVICE_DISPLAY_NAME = "Alvirex P6EPPM Service";
        protected static readonly ILogger logger = GNExtensions.GetLogger (typeof (P6EPPMWindowsService));

        /// <summary>
        /// default constructor
        /// </summary>
        public P6EPPMWindowsService ()
        {
            // The context is resolved once at construction, so GlobalContext must already hold an
            // IP6EPPMContext before the service object is created.
            context = GlobalContext.Current.GetContext<IP6EPPMContext> ();
        }

        private IP6EPPMContext context;

        /// <summary>
        /// Do the job to start the underlying P6EPPM context.
        /// </summary>
        public override void DoStart (string [] args)
        {
            // The service's lifetime is tied to this shared context: start and stop are delegated
            // to it with no extra state kept here.
            context.Start ();
        }

        /// <summary>
        /// Do the job to stop P6EPPM context.
        /// </summary>
        public override void DoStop ()
        {
            context.Stop ();
        }


        #region Service Management
        /// <summary>
        /// Gets the state of service
        /// </summary>
        /// <returns></returns>
        public static ServiceState GetSetviceState ()
        {
            // -1 is not a ServiceState member; it is returned when the status query throws, so
            // callers must treat any value outside the enum as "unknown".
            var state = unchecked((ServiceState) (-1));
            try {
                state = ServiceInstaller.GetServiceStatus (SERVICE_NAME);
            } catch {
            }

            return state;
        }

        /// <summary>
        /// Install this service and run it.
        /// </summary>
        public static void InstallAndStartWindowsServic ()
        {
            try {
                string serviceFilePath = System.Reflection.Assembly.GetCallingAssembly ().Location;
                // The service is registered with the entry assembly's path, so the process that
                // calls this must be the executable the service control manager will launch.
                ServiceInstaller.InstallAndStart (SERVICE_NAME, SERVICE_DISPLAY_NAME, Assembly.GetEntryAssembly ().Location);
            } catch (Exception exc) {
                // Failures are logged, not rethrown, so callers cannot tell from this method
                // whether installation succeeded; check IsWindowsServiceInstalled afterwards.
                logger.ErrorFormat ("An error occured while trying to Install Windows Service. Err: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Stop service
        /// </summary>
        public static void StopWindowsService ()
        {
            try {
                ServiceInstaller.StopService (SERVICE_NAME);
            } catch (Exception exc) {
                logger.ErrorFormat ("An error occured while trying to Stop Windows Service. Err: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Start service
        /// </summary>
        public static void StartWindowsService ()
        {
            try {
                ServiceInstaller.StartService (SERVICE_NAME);
            } catch (Exception exc) {
                logger.ErrorFormat ("An error occured while trying to Start Windows Service. Err: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Stop and UnInstall service
        /// </summary>
        public static void UnInstallStartWindowsService ()
        {

            try {
                // Stopping first lets the uninstall proceed; StopWindowsService logs its own
                // failures and does not throw, so uninstall is still attempted when the stop
                // fails.
                StopWindowsService ();
                ServiceInstaller.Uninstall (SERVICE_NAME);
            } catch (Exception exc) {
                logger.ErrorFormat ("An error occured while trying to Uninstall Windows Service. Err: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Check whether service installed or not?
        /// </summary>
        /// <returns></returns>
        public static bool IsWindowsServiceInstalled ()
        {
            // Unlike the other helpers, this one does not catch exceptions from the query.
            return ServiceInstaller.ServiceIsInstalled (SERVICE_NAME);
        }
        #endregion
    }
}
