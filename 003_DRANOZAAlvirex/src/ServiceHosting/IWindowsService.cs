/*
 * Start and stop hooks of a hosted service; start receives string arguments.
 */
namespace DRANOZA.Alvirex.ServiceHosting
{
    public interface IWindowsService
    {
        void DoStart(string[] args);
        void DoStop();
    }
}
