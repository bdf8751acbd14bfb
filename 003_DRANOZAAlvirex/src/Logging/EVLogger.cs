/*
 * Adapts the ILogger interface onto an EVLogManager.EvTraceSource. Each logging call is reduced to
 * a level, a format string and an argument array, then handed to the trace source's WriteLog
 * together with this logger instance. The IsXxxEnabled checks compare fixed levels against the
 * trace source's current LogLevel. That level is re-read on every check, so a change on the source
 * shows up at the next call. Without a trace source nothing is written and the effective level is
 * reported as CRITICAL. The MethodName overloads accept a method name but pass only the format and
 * arguments on.
 */
using System;
using DRANOZA.Alvirex.Library;
 

namespace DRANOZA.Alvirex.Logging
{
    internal class EVLogger : ILogger
    {
        /// <summary>
        /// Destination for all output; may be null, in which case SendLog does nothing and Level
        /// falls back to CRITICAL.
        /// </summary>
        EVLogManager.EvTraceSource _TraceSource;
        string _Name;
        /// <summary>
        /// Single exit point for the logging methods below. args is the params array: a caller
        /// passing an object[] hands over that same array, while single objects are wrapped into a
        /// new one, so DebugFormat(f, x) arrives here as args = [x].
        /// </summary>
        private void SendLog(LogLevel level, string message, params Object[] args)
        {
            if (_TraceSource != null)
                _TraceSource.WriteLog(this, level, message, args);
        }

        public EVLogger(EVLogManager.EvTraceSource traceSource, string name)
        {
            _TraceSource = traceSource;
            _Name = name;
        }
        DRANOZA.Alvirex.Library.ILogger m_Internal;
        public DRANOZA.Alvirex.Library.ILogger Internal
        {
            get
            {
                return m_Internal;
            }
            set
            {
                m_Internal = value;
            }
        }

        /// <summary>
        /// Effective threshold for the IsXxxEnabled checks, read from the trace source each time
        /// rather than cached in this logger.
        /// </summary>
        LogLevel Level
        {
            get
            {
                return _TraceSource == null ? LogLevel.CRITICAL : _TraceSource.LogLevel;
            }
        }
        /// <summary>
        /// Each check compares the threshold against one fixed level with &lt;=, relying on
        /// LogLevel's declared order. The logging methods do not consult these checks, so filtering
        /// is left to the trace source.
        /// </summary>
        public bool IsDebugEnabled { get { return Level <= LogLevel.DEBUG; } }

        public bool IsErrorEnabled { get { return Level <= LogLevel.ERROR; } }

        public bool IsFatalEnabled { get { return Level <= LogLevel.FATAL; } }

        public bool IsInfoEnabled { get { return Level <= LogLevel.INFO; } }

        public bool IsWarnEnabled { get { return Level <= LogLevel.WARN; } }

        public string Name { get { return _Name; } }

        public void DebugFormat(string format, object arg0)
        {
            SendLog(LogLevel.DEBUG, format, arg0);
        }

        public void DebugFormat(string format, params object[] args)
        {
            SendLog(LogLevel.DEBUG, format, args);
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            SendLog(LogLevel.DEBUG, format);
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.DEBUG, format, arg0, arg1);
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.DEBUG, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Message and exception become the two arguments of a '{0} {1}' format, so the exception
        /// is placed after the message separated by a space.
        /// </summary>
        public void Error(object message, Exception exception)
        {
            SendLog(LogLevel.ERROR, "{0} {1}", message, exception);
        }

        public void ErrorFormat(string format, object arg0)
        {
            SendLog(LogLevel.ERROR, format, arg0);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            SendLog(LogLevel.ERROR, format, args);
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.ERROR, format, arg0, arg1);
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.ERROR, format, arg0, arg1, arg2);
        }

        public void FatalFormat(string format, object arg0)
        {
            SendLog(LogLevel.FATAL, format, arg0);
        }

        public void FatalFormat(string format, params object[] args)
        {
            SendLog(LogLevel.FATAL, format, args);
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.FATAL, format, arg0, arg1);
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.FATAL, format, arg0, arg1, arg2);
        }

        public void InfoFormat(string format, object arg0)
        {
            SendLog(LogLevel.INFO, format, arg0);
        }

        public void InfoFormat(string format, params object[] args)
        {
            SendLog(LogLevel.INFO, format, args);
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.INFO, format, arg0, arg1);
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.INFO, format, arg0, arg1, arg2);
        }

        public void WarnFormat(string format, object arg0)
        {
            SendLog(LogLevel.WARN, format, arg0);
        }

        public void WarnFormat(string format, params object[] args)
        {
            SendLog(LogLevel.WARN, format, args);
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.WARN, format, arg0, arg1);
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.WARN, format, arg0, arg1, arg2);
        }

        public void Trace(object message, Exception exception)
        {
        }

        public void TraceFormat(string format, object arg0)
        {
            SendLog(LogLevel.TRACE, format, arg0);
        }

        public void TraceFormat(string format, params object[] args)
        {
            SendLog(LogLevel.TRACE, format, args);
        }

        public void TraceFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.TRACE, format, arg0, arg1);
        }

        public void TraceFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.TRACE, format, arg0, arg1, arg2);
        }

        public void NoticeFormat(string format, params object[] args)
        {
            SendLog(LogLevel.NOTICE, format, args);
        }

        /// <summary>
        /// Logs the exception alone at ERROR through a '{0}' format and always returns true.
        /// </summary>
        public bool HandleException(Exception e)
        {
            SendLog(LogLevel.ERROR, "{0}", e);
            return true;
        }

        /// <summary>
        /// MethodName is not forwarded; only fmt and Params reach the trace source, here at DEBUG.
        /// </summary>
        public void Debug(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.DEBUG, fmt, Params);
        }

        public void Error(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.ERROR, fmt, Params);
        }

        public void Warning(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.WARN, fmt, Params);
        }

        /// <summary>
        /// Start and ReturnsOk log at DEBUG, ReturnsFail at WARN and ReturnsWithError at ERROR,
        /// mapping the reported outcome to a severity.
        /// </summary>
        public void Start(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.DEBUG, fmt, Params);
        }

        public void ReturnsOk(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.DEBUG, fmt, Params);
        }

        public void ReturnsFail(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.WARN, fmt, Params);
        }

        /// <summary>
        /// Message becomes the only format argument, so fmt must reference {0} for the message to
        /// appear.
        /// </summary>
        public void Returns(string MethodName, string fmt, string Message)
        {
            SendLog(LogLevel.DEBUG, fmt, Message);
        }

        /// <summary>
        /// Success logs at DEBUG and failure at WARN, the same split as ReturnsOk and ReturnsFail.
        /// </summary>
        public void Returns(bool result, string MethodName, string fmt, params object[] Params)
        {
            if (result)
                SendLog(LogLevel.DEBUG, fmt, Params);
            else
                SendLog(LogLevel.WARN, fmt, Params);
        }

        public void ReturnsWithError(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.ERROR, fmt, Params);
        }

        /// <summary>
        /// Goes through InfoFormat rather than SendLog directly, ending at INFO with the same
        /// argument array.
        /// </summary>
        public void Informantion(string MethodName, string fmt, params object[] Params)
        {
            InfoFormat(fmt, Params);
        }

        /// <summary>
        /// Writes at NOTICE, the level otherwise used only by NoticeFormat.
        /// </summary>
        public void Talk(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevel.NOTICE, fmt, Params);
        }

        /// <summary>
        /// The only method here that writes at CRITICAL.
        /// </summary>
        public void CriticlaInfoFormat(string format, params object[] args)
        {
            SendLog(LogLevel.CRITICAL, format, args);
        }

    }
}
