/*
 * Contract for reading collected log entries, starting or stopping collection, and subscribing
 * through OnLog.
 */
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Logging
{
    public interface ILogPool
    {
        IList<ILogEntry> GetLogs(bool start = true);
        event OnLog OnLog;
        void Stop();
        void Start();
    }
}
