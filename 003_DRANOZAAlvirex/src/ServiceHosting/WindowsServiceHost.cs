/*
 * Base for Windows services that passes the ServiceBase start and stop callbacks to abstract
 * DoStart and DoStop, handing on the start arguments unchanged.
 */
using System.ServiceProcess;

namespace DRANOZA.Alvirex.ServiceHosting
{
    public abstract class WindowsServiceHost : System.ServiceProcess.ServiceBase,IWindowsService
    {
        public abstract void DoStart(string[] args);

        public abstract void DoStop();

        protected override void OnStart(string[] args)
        {
            DoStart(args);
        }

        protected override void OnStop()
        {
            DoStop();
        }        
    }
}
