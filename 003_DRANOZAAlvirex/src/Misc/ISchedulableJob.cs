/*
 * A job a scheduler can run, with a delay in seconds and an auto-start flag.
 */
namespace DRANOZA.Alvirex.Misc
{
    public interface ISchedulableJob
    {
        int DelaySeconds { get; }

        void Execute();
        bool AutoStart { get; }
    }
}
