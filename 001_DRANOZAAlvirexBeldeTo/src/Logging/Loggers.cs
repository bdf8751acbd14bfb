using System;

namespace DRANOZA
{
    /// <summary>
    /// The logger every part writes to: the method-name-first calls and the format calls.
    /// EVLogger (DRANOZA.Alvirex.Logging) implements it.
    /// </summary>
    public interface ILogger
    {
        string Name { get; }
        void Debug(string MethodName, string fmt, params object[] Params);
        void Error(string MethodName, string fmt, params object[] Params);
        void Warning(string MethodName, string fmt, params object[] Params);
        void Informantion(string MethodName, string fmt, params object[] Params);
        void Talk(string MethodName, string fmt, params object[] Params);
        void Start(string MethodName, string fmt = null, params object[] Params);
        void ReturnsOk(string MethodName, string fmt = null, params object[] Params);
        void ReturnsFail(string MethodName, string fmt = null, params object[] Params);
        void ReturnsWithError(string MethodName, string fmt, params object[] Params);
        void Returns(string MethodName, string fmt, string Message);
        void Returns(bool result, string MethodName, string fmt = null, params object[] Params);
        void TraceFormat(string format, params object[] args);
        void DebugFormat(string format, params object[] args);
        void InfoFormat(string format, params object[] args);
        void NoticeFormat(string format, params object[] args);
        void WarnFormat(string format, params object[] args);
        void ErrorFormat(string format, params object[] args);
        void FatalFormat(string format, params object[] args);
        void CriticlaInfoFormat(string format, params object[] args);
        bool HandleException(Exception e);
    }
}

namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// The older method-name-first logger (the hooks' ILogger_dep); NullLogger implements it.
    /// </summary>
    public interface ILogger
    {
        DRANOZA.ILogger Internal { get; set; }
        void Debug(string MethodName, string fmt, params object[] Params);
        void Error(string MethodName, string fmt, params object[] Params);
        void Warning(string MethodName, string fmt, params object[] Params);
        void Start(string MethodName, string fmt = null, params object[] Params);
        void ReturnsWithError(string MethodName, string fmt, params object[] Params);
        void ReturnsOk(string MethodName, string fmt, params object[] Params);
        void ReturnsFail(string MethodName, string fmt, params object[] Params);
        void Returns(string MethodName, string fmt, string Message);
        void Returns(bool result, string MethodName, string fmt = null, params object[] Params);
        void Informantion(string MethodName, string fmt, params object[] Params);
        void CriticalError(string MethodName, string fmt, params object[] Params);
        void CriticalInformation(string MethodName, string fmt, params object[] Params);
        void Talk(string MethodName, string fmt, params object[] Params);
        void InfoFormat(string fmt, params object[] Params);
        void DebugFormat(string fmt, params object[] Params);
        void WarnFormat(string fmt, params object[] Params);
        void ErrorFormat(string fmt, params object[] Params);
        void Requires(bool condition, string fmt, params object[] args);
        void Ensures(bool condition, string fmt, params object[] args);
    }
}

namespace DRANOZA.Alvirex.Logging
{
    /// <summary>
    /// Severity, lowest first; the value is also the Event Log event id.
    /// </summary>
    public enum LogLevel
    {
        TRACE,
        DEBUG,
        INFO,
        NOTICE,
        WARN,
        ERROR,
        CRITICAL,
        FATAL,
        EMERGENCY
    }

    public delegate void OnLog(ILogEntry entry);
}
