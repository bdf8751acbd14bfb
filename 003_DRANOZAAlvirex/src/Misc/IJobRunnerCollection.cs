/*
 * Groups job schedulers: creates new ones, exposes a default, and starts or stops them together.
 */
namespace DRANOZA.Alvirex.Misc
{
    public interface IJobRunnerCollection
    {
        void StartAll();
        void StopAll();
        IJobScheduler Create();
        IJobScheduler Default { get; }
    }
}
