/*
 * Health-check saga whose verify step calls into a native library service and walks the indexes of
 * the active processes it reports, reading each process ID. The process monitor and the native
 * service come in through the constructor, and the base saga gets the module's installation
 * context. Verify returns true once the walk finishes, and false only when the native call throws,
 * which is logged.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    internal class W3PHealthCheck : InstallationSagaBase, IHealthCheckSaga
    {
        Library.Services.IAlvirexProcessMonitor monitor;
        Library.Services.INativeLibraryService nativeLibrary;
        protected static ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(W3PHealthCheck));

        public override KnownOperations Operation { get { return KnownOperations.Unkown; } }

        public W3PHealthCheck(ICrmModuleContext context, Library.Services.IAlvirexProcessMonitor monitor, Library.Services.INativeLibraryService native)
            : base(context.InstallationContext, null, null)
        {
            this.monitor = monitor;
            nativeLibrary = native;
        }




        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            //http://stackoverflow.com/questions/1720786/get-list-of-all-active-threads-in-process

            bool success = false;
            try
            {
                success = nativeLibrary.Invoke<bool>(s =>
                {
                    // The process count is queried again on each iteration, so a change in the
                    // count while the loop runs changes how far it goes.
                    for (int i = 0; i < s.GetNumberOfActiveProcesses(); i++)
                    {
                        int id = s.GetActiveProcessID(i);
                    }
                    return true;
                });
            }
            catch (Exception e)
            {
                logger.ErrorFormat("An error occured while trying to verify 'W3P Health'. Error: {0}", e.Message);
            }

            return success;
        }

        private static Func<Library.Services.INativeLibraryService, bool> gl;
    }
}
