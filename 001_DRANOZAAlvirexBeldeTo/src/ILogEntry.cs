/*
 * Read-only view of one log record: message, level, source process and id, logger name and time.
 */
using System;

namespace DRANOZA.Alvirex.Logging
{
    public interface ILogEntry
    {
        string Message { get; }
        LogLevel Level { get; }
        string Process { get; }
        int ProcessId { get; }
        string LoggerName { get; }
        DateTime Time { get; }
    }
}
