/*
 * Scheduler contract: start and stop it, and add or remove the jobs it holds.
 */
namespace DRANOZA.Alvirex.Misc
{
    public interface IJobScheduler
    {
        void Start();
        void Stop();
        void Add(ISchedulableJob job);
        void Remove(ISchedulableJob job);
    }
}
