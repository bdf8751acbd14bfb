/*
 * Contract for getting loggers by type, setting the log level for all, one type or one named
 * source, and reaching the pool.
 */
using System;

namespace DRANOZA.Alvirex.Logging
{
    public interface ILogManager
    {
        ILogger GetLogger(Type type);

        ILogger InternalGetLogger(Type type);

        void SetLevel(LogLevel Level, Type type);

        void SetLevel(LogLevel Level);

        void SetLevel(LogLevel Level, string soourceName, bool save = false);

        ILogPool Pool { get; }
    }
}
