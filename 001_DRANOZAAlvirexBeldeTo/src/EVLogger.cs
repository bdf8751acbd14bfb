/*
 * Adapts a named logger to one EvTraceSource. Every working method funnels through SendLog with a
 * fixed level, and the source's WriteLog filters by level, adds the process tag and this logger's
 * Name, and writes the entry. Method-name arguments are accepted but never written. Most overloads
 * that take a bare message object or an IFormatProvider throw NotSupportedException, so callers
 * must use the format-string methods.
 */
using System;
using DRANOZA.Alvirex.BeldeTo;

namespace DRANOZA.Alvirex.Logging
{
    public class EVLogger : ILogger
    {
        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public DRANOZA.Alvirex.Library.ILogger Internal { get; set; }

        EVLogManager.EvTraceSource _TraceSource = null;
        string _Name = null;
        /// <summary>
        /// A null source, as when GetLogger found no configured default, turns every logging call
        /// into a silent no-op.
        /// </summary>
        void SendLog(LogLevel level, string message, params object[] args)
        {
            if (_TraceSource != null)
                _TraceSource.WriteLog(this, level, message, args);
        }

        public EVLogger(EVLogManager.EvTraceSource traceSource, string name)
        {
            _TraceSource = traceSource;
            _Name = name;
        }

        /// <summary>
        /// Falls back to CRITICAL when unbound, so the Is...Enabled flags then answer as if the
        /// threshold were CRITICAL.
        /// </summary>
        LogLevel Level
        {
            get
            {
                return _TraceSource == null ? LogLevel.CRITICAL : _TraceSource.LogLevel;
            }
        }

        #region ILogger Members

        /// <summary>
        /// Each flag is true when the source threshold is at or below that level. This is the same
        /// comparison WriteLog uses to keep a message, so a true flag means a message at that level
        /// would pass the filter.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return Level <= LogLevel.DEBUG; }
        }

        public bool IsErrorEnabled
        {
            get { return Level <= LogLevel.ERROR; }
        }

        public bool IsFatalEnabled
        {
            get { return Level <= LogLevel.FATAL; }
        }

        public bool IsInfoEnabled
        {
            get { return Level <= LogLevel.INFO; }
        }

        public bool IsWarnEnabled
        {
            get { return Level <= LogLevel.WARN; }
        }

        /// <summary>
        /// WriteLog puts this name, followed by a colon, in front of each message.
        /// </summary>
        public string Name
        {
            get { return _Name; }

        }

        public void SetLevel(LogLevel level)
        {
            throw new NotSupportedException();
        }

        public void Debug(object message)
        {
            throw new NotSupportedException();
        }

        public void Debug(object message, Exception exception)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The single-argument and fixed-arity overloads pack their arguments into SendLog's params
        /// array, so they behave like the params overload given the same values.
        /// </summary>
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

        public void Error(object message)
        {
            throw new NotSupportedException();
        }

        public void Error(object message, Exception exception)
        {
            // The exception is formatted through its ToString, so the entry holds its type,
            // message and stack trace after the message.
            SendLog(LogLevel.ERROR, "{0}: {1}", message, exception);

        }

        public void ErrorFormat(string format, object arg0)
        {
            SendLog(LogLevel.ERROR, format, arg0);
        }

        public void ErrorFormat(string format, params object[] args)
        {

            SendLog(LogLevel.ERROR, format, args);
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.ERROR, format, arg0, arg1);

        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.ERROR, format, arg0, arg1, arg2);
        }

        public void Fatal(object message)
        {
            throw new NotSupportedException();
        }

        public void Fatal(object message, Exception exception)
        {
            throw new NotSupportedException();
        }

        public void FatalFormat(string format, object arg0)
        {
            SendLog(LogLevel.FATAL, format, arg0);

        }

        public void FatalFormat(string format, params object[] args)
        {
            SendLog(LogLevel.FATAL, format, args);

        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.FATAL, format, arg0, arg1);
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.FATAL, format, arg0, arg1, arg2);
        }

        public void Info(object message)
        {
            throw new NotSupportedException();
        }

        public void Info(object message, Exception exception)
        {
            throw new NotSupportedException();
        }

        public void InfoFormat(string format, object arg0)
        {
            SendLog(LogLevel.INFO, format, arg0);
        }

        public void InfoFormat(string format, params object[] args)
        {
            SendLog(LogLevel.INFO, format, args);

        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.INFO, format, arg0, arg1);
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.INFO, format, arg0, arg1, arg2);
        }

        public void Warn(object message)
        {
            throw new NotSupportedException();
        }

        public void Warn(object message, Exception exception)
        {
            throw new NotSupportedException();
        }

        public void WarnFormat(string format, object arg0)
        {
            SendLog(LogLevel.WARN, format, arg0);

        }

        public void WarnFormat(string format, params object[] args)
        {
            SendLog(LogLevel.WARN, format, args);

        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.WARN, format, arg0, arg1);
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.WARN, format, arg0, arg1, arg2);
        }


        public void Trace(object message)
        {
            throw new NotSupportedException();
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

        public void TraceFormat(IFormatProvider provider, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void TraceFormat(string format, object arg0, object arg1)
        {
            SendLog(LogLevel.TRACE, format, arg0, arg1);
        }

        public void TraceFormat(string format, object arg0, object arg1, object arg2)
        {
            SendLog(LogLevel.TRACE, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// NOTICE has only this Format method; Notice(object) throws.
        /// </summary>
        public void NoticeFormat(string format, params object[] args)
        {
            SendLog(LogLevel.NOTICE, format, args);
        }

        public void Notice(object message)
        {
            throw new NotSupportedException();
        }

        public void Emergency(object message, Exception exception)
        {
            throw new NotSupportedException();
        }

        public void Emergency(object message)
        {
            throw new NotSupportedException();
        }

        public void MethodStart(string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void MethodStart(object Object)
        {
            throw new NotSupportedException();
        }

        public void MethodStart()
        {
            throw new NotSupportedException();
        }

        public void MethodReturns(bool succceded, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void MethodReturns(bool succceded, object Object)
        {
            throw new NotSupportedException();
        }

        public void MethodReturns(bool succceeded)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Logs the exception at ERROR and returns true whether or not the level filter let the
        /// entry through.
        /// </summary>
        public bool HandleException(Exception e)
        {
            SendLog(LogLevel.ERROR, "{0}", e);
            return true;
        }

        public bool HandleException(Exception e, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void Requires(bool condition, string fmt = null, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void Ensures(bool condition, string fmt = null, params object[] args)
        {
            throw new NotSupportedException();
        }





        #endregion

        /// <summary>
        /// MethodName is ignored here and in the methods below; only fmt and Params reach the
        /// entry.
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
        /// Start and ReturnsOk log at DEBUG, ReturnsFail at WARN and ReturnsWithError at ERROR.
        /// </summary>
        public void Start(string MethodName, string fmt = null, params object[] Params)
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
        /// Message becomes the only format argument, so fmt must refer to it as {0}.
        /// </summary>
        public void Returns(string MethodName, string fmt, string Message)
        {
            SendLog(LogLevel.DEBUG, fmt, Message);
        }


        /// <summary>
        /// Returns(true, ...) writes at DEBUG and Returns(false, ...) at WARN, so with a WARN
        /// threshold only failed returns reach the log.
        /// </summary>
        public void Returns(bool result, string MethodName, string fmt = null, params object[] Params)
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

        public void Informantion(string MethodName, string fmt, params object[] Params)
        {

            // Goes through the params InfoFormat overload, so it logs at INFO.
            InfoFormat(fmt, Params);
        }

        public void Talk(string MethodName, string fmt, params object[] Params)
        {
            // Logs at NOTICE.
            SendLog(LogLevel.NOTICE, fmt, Params);
        }
        public void CriticlaInfoFormat(string format, params object[] args)
        {
            // Logs at CRITICAL, one of the levels that LogLevelToLogType writes as an Error entry.
            SendLog(LogLevel.CRITICAL, format, args);
        }
    }
}
