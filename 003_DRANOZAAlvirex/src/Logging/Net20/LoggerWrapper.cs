/*
 * Implements ILogger on top of a log4net ILog, formatting messages itself and optionally mirroring
 * some of them to a second ILogger obtained from Lib20Configuration.LogFactory. The static
 * constructor configures log4net from XML configuration before any instance is used. Format-style
 * calls without a provider go through TryFormatString and then _SendLog. _SendLog writes to
 * log4net and, for Debug, Error, Info, Fatal and Warn, also forwards the text to the second
 * logger. Plain message calls, provider-based formatting, method start/return tracing and
 * exception handling write to log4net only. Requires and Ensures throw instead of logging.
 */
using System;
using System.Runtime.CompilerServices;
using log4net.Core;
using log4net.Layout;
using log4net.Appender;
using System.Diagnostics;
using log4net.Config;
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.Logging.Net20
{
    internal class LoggerWrapper : ILogger
    {
        /// <summary>
        /// Runs once, before the first instance is created, so log4net has read its XML
        /// configuration from the application config before any wrapper writes.
        /// </summary>
        static LoggerWrapper()
        {
            log4net.Config.XmlConfigurator.Configure();
        }

        log4net.ILog _logger;
        /// <summary>
        /// Optional second destination. It is null unless a constructor obtained it from the
        /// factory or Internal was set; when null, only log4net receives output.
        /// </summary>
        DRANOZA.Alvirex.Library.ILogger _alvirexLogger;
        /// <summary>
        /// Returns the ambient ServiceContextBase.Current on each read; this class keeps no context
        /// of its own.
        /// </summary>
        public DRANOZA.Alvirex.ServiceContext.IServiceContext Context
        {
            get
            {
                return DRANOZA.Alvirex.ServiceContext.ServiceContextBase.Current;
            }
        }
        /// <summary>
        /// Levels used by the method tracing helpers: method starts and successful returns at
        /// Trace, failures at Warn. With a Debug threshold in log4net, only failures appear.
        /// </summary>
        private Level SucceedsLogLevel = Level.Trace;
        private Level FailsLogLevel = Level.Warn;
        private Level MethodStartdsLogLevel = Level.Trace;

        /// <summary>
        /// Setting this replaces or clears the forwarding target used by the non-provider format
        /// overloads.
        /// </summary>
        public DRANOZA.Alvirex.Library.ILogger Internal
        {
            get
            {
                return _alvirexLogger;
            }
            set
            {
                _alvirexLogger = value;
            }
        }

        /// <summary>
        /// Wraps an existing ILog without creating a forwarding logger.
        /// </summary>
        public LoggerWrapper(log4net.ILog log)
        {
            _logger = log;
        }
        /// <summary>
        /// Forwarding is set up only when UseAlvirexLogger is on and a LogFactory is registered.
        /// The factory receives the same Type used to name the log4net logger.
        /// </summary>
        public LoggerWrapper(Type type)
        {
            _logger = log4net.LogManager.GetLogger(type);
            if (DRANOZA.Alvirex.Net20.Lib20Configuration.UseAlvirexLogger && DRANOZA.Alvirex.Net20.Lib20Configuration.LogFactory != null)
            {
                _alvirexLogger = DRANOZA.Alvirex.Net20.Lib20Configuration.LogFactory(type);
            }
        }
        /// <summary>
        /// A true flag suppresses forwarding. Unlike the constructor above, UseAlvirexLogger is not
        /// consulted, only the factory being present.
        /// </summary>
        public LoggerWrapper(Type type, bool dontUseAlvirexLogger)
        {
            _logger = log4net.LogManager.GetLogger(type);
            if (!dontUseAlvirexLogger && DRANOZA.Alvirex.Net20.Lib20Configuration.LogFactory != null)
            {
                _alvirexLogger = DRANOZA.Alvirex.Net20.Lib20Configuration.LogFactory(type);
            }
        }

        /// <summary>
        /// For the Type-based constructors, log4net names the logger after the type's full name;
        /// SetLevel passes this name on.
        /// </summary>
        public string Name { get { return _logger.Logger.Name; } }
        #region Format String, May throw exception
            /// <summary>
            /// Catches any exception from string.Format, such as mismatched placeholders or a null
            /// format, and returns a fallback text quoting the format. Example: format '{0} and
            /// {1}' with one argument yields "Format failed with format string: '{0} and {1}' ".
            /// </summary>
            private string TryFormatString(String format, params object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch
            {
                return string.Format("Format failed with format string: '{0}' ", format);
            }
        }
        /// <summary>
        /// Unlike the overload above, this one does not catch, so a malformed format throws to the
        /// caller. A null args is replaced by an empty array, so formats without placeholders still
        /// work.
        /// </summary>
        private string TryFormatString(IFormatProvider provider, String format, params object[] args)
        {
            return string.Format(provider, format, args ?? new object[0]);
        }
        #endregion



        /// <summary>
        /// Formats first, then writes to log4net. Passing typeof(LoggerWrapper) as the stack
        /// boundary lets log4net report the wrapper's caller as the event location. The exception
        /// goes to log4net only; the forwarded copy carries the formatted text with an empty method
        /// name. Trace, Notice and Emergency have no branch and are not forwarded. Formatting and
        /// forwarding run whatever log4net's threshold is, since neither is guarded by an enabled
        /// check.
        /// </summary>
        private void _SendLog(Level level, Exception e, String format, params object[] args)
        {
            var str = TryFormatString(format, args);

            _logger.Logger.Log(typeof(LoggerWrapper), level, str, e);
            if (_alvirexLogger != null)
            {
                if (level == Level.Debug)
                {
                    _alvirexLogger.Debug("", str);
                }
                else
                    if (level == Level.Error)
                    {
                        _alvirexLogger.Error("", str);
                    }
                    else
                        if (level == Level.Info)
                        {
                            _alvirexLogger.Informantion("", str);
                        }
                        else
                            if (level == Level.Fatal)
                            {
                                _alvirexLogger.CriticalError("", str);
                            }
                            else
                                if (level == Level.Warn)
                                {
                                    _alvirexLogger.Warning("", str);
                                }

            }


        }
        /// <summary>
        /// The plain message overloads hand the object to log4net unformatted and never reach the
        /// forwarding logger.
        /// </summary>
        private void _SendLog(Level level, object message)
        {
            _logger.Logger.Log(typeof(LoggerWrapper), level, message, null);
        }
        private void _SendLog(Level level, object message, Exception e)
        {
            _logger.Logger.Log(typeof(LoggerWrapper), level, message, e);
        }


        /// <summary>
        /// Provider-aware path: formats with the given provider and writes to log4net only, with no
        /// exception and no forwarding.
        /// </summary>
        private void _SendLog(IFormatProvider provider, Level level, String format, params object[] args)
        {
            var str = TryFormatString(provider, format, args);
            _logger.Logger.Log(typeof(LoggerWrapper), level, str, null);
        }



        public void Debug(object message, Exception exception)
        {
            _SendLog(Level.Debug, message, exception);
        }
        public void Debug(object message)
        {
            _SendLog(Level.Debug, message);
        }


        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            _SendLog(provider, Level.Debug, format, args);
        }
        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            // The null fills the Exception parameter, so these calls resolve to the formatting
            // overload of _SendLog and, for forwarded levels, reach the second logger.
            _SendLog(Level.Debug, null, format, arg0, arg1, arg2);
        }
        public void DebugFormat(string format, object arg0, object arg1)
        {
            _SendLog(Level.Debug, null, format, arg0, arg1);
        }
        public void DebugFormat(string format, object arg0)
        {
            _SendLog(Level.Debug, null, format, arg0);
        }
        public void DebugFormat(string format, params object[] args)
        {
            // args is passed on as the params array itself, not wrapped as a single element.
            _SendLog(Level.Debug, null, format, args);
        }

        public void Error(object message, Exception exception)
        {
            _SendLog(Level.Error, message, exception);
        }
        public void Error(object message)
        {
            _SendLog(Level.Error, message);
        }


        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            _SendLog(provider, Level.Error, format, args);
        }
        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            _SendLog(Level.Error, null, format, arg0, arg1, arg2);
        }
        public void ErrorFormat(string format, object arg0, object arg1)
        {
            _SendLog(Level.Error, null, format, arg0, arg1);
        }
        public void ErrorFormat(string format, object arg0)
        {
            _SendLog(Level.Error, null, format, arg0);
        }
        public void ErrorFormat(string format, params object[] args)
        {
            _SendLog(Level.Error, null, format, args);
        }

        public void Fatal(object message, Exception exception)
        {
            _SendLog(Level.Fatal, message, exception);
        }
        public void Fatal(object message)
        {
            _SendLog(Level.Fatal, message);
        }


        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            _SendLog(provider, Level.Fatal, format, args);
        }
        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            _SendLog(Level.Fatal, null, format, arg0, arg1, arg2);
        }
        public void FatalFormat(string format, object arg0, object arg1)
        {
            _SendLog(Level.Fatal, null, format, arg0, arg1);
        }
        public void FatalFormat(string format, object arg0)
        {
            _SendLog(Level.Fatal, null, format, arg0);
        }
        public void FatalFormat(string format, params object[] args)
        {
            _SendLog(Level.Fatal, null, format, args);
        }



        public void Info(object message, Exception exception)
        {
            _SendLog(Level.Info, message, exception);
        }
        public void Info(object message)
        {
            _SendLog(Level.Info, message);
        }


        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            _SendLog(provider, Level.Info, format, args);
        }
        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            _SendLog(Level.Info, null, format, arg0, arg1, arg2);
        }
        public void InfoFormat(string format, object arg0, object arg1)
        {
            _SendLog(Level.Info, null, format, arg0, arg1);
        }
        public void InfoFormat(string format, object arg0)
        {
            _SendLog(Level.Info, null, format, arg0);
        }
        public void InfoFormat(string format, params object[] args)
        {
            _SendLog(Level.Info, null, format, args);
        }

        /// <summary>
        /// These report log4net's own thresholds and say nothing about the forwarding logger.
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                return _logger.IsDebugEnabled;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                return _logger.IsErrorEnabled;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                return _logger.IsFatalEnabled;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                return _logger.IsInfoEnabled;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                return _logger.IsWarnEnabled;
            }
        }

        public void Warn(object message, Exception exception)
        {
            _SendLog(Level.Warn, message, exception);
        }
        public void Warn(object message)
        {
            _SendLog(Level.Warn, message);
        }


        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            _SendLog(provider, Level.Warn, format, args);
        }
        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            _SendLog(Level.Warn, null, format, arg0, arg1, arg2);
        }
        public void WarnFormat(string format, object arg0, object arg1)
        {
            _SendLog(Level.Warn, null, format, arg0, arg1);
        }
        public void WarnFormat(string format, object arg0)
        {
            _SendLog(Level.Warn, null, format, arg0);
        }
        public void WarnFormat(string format, params object[] args)
        {
            _SendLog(Level.Warn, null, format, args);
        }


        public void Trace(object message, Exception exception)
        {
            _SendLog(Level.Trace, message, exception);
        }
        public void Trace(object message)
        {
            _SendLog(Level.Trace, message);
        }


        public void TraceFormat(IFormatProvider provider, string format, params object[] args)
        {
            _SendLog(provider, Level.Trace, format, args);
        }
        public void TraceFormat(string format, object arg0, object arg1, object arg2)
        {
            _SendLog(Level.Trace, null, format, arg0, arg1, arg2);
        }
        public void TraceFormat(string format, object arg0, object arg1)
        {
            _SendLog(Level.Trace, null, format, arg0, arg1);
        }
        public void TraceFormat(string format, object arg0)
        {
            _SendLog(Level.Trace, null, format, arg0);
        }
        public void TraceFormat(string format, params object[] args)
        {
            _SendLog(Level.Trace, null, format, args);
        }

        /// <summary>
        /// Notice output goes only to log4net, since _SendLog has no forwarding branch for
        /// Level.Notice.
        /// </summary>
        public void NoticeFormat(string format, params object[] args)
        {
            _SendLog(Level.Notice, null, format, args);
        }

        public void Notice(object message)
        {
            _SendLog(Level.Notice, message);
        }

        public void Emergency(object message, Exception exception)
        {
            _SendLog(Level.Emergency, message, exception);
        }
        public void Emergency(object message)
        {
            _SendLog(Level.Emergency, message);
        }

        /// <summary>
        /// StackTrace(1, true) skips MethodStart's own frame, so frame 0 is the calling method.
        /// Example: called from Connect with format "id={0}" and argument 5, this logs "Connect
        /// Starts: id=5" at MethodStartdsLogLevel. The pre-formatted text is passed as an argument,
        /// so braces inside it are not parsed a second time.
        /// </summary>
        public void MethodStart(String format, params object[] args)
        {
            var formatted = TryFormatString(format, args);
            string info = TryFormatString("{0} Starts: {1}", new StackTrace(1, true).GetFrame(0).GetMethod().Name, formatted);
            _SendLog(MethodStartdsLogLevel, info);
        }
        /// <summary>
        /// The object is inserted through {1}, so its string form follows the caller's name.
        /// </summary>
        public void MethodStart(Object o)
        {
            var funcName = new StackTrace(1, true).GetFrame(0).GetMethod().Name;
            string info = TryFormatString("{0} Starts: {1}", funcName, o);
            _SendLog(MethodStartdsLogLevel, info);
        }
        public void MethodStart()
        {
            string info = TryFormatString("{0} Starts.", new StackTrace(1, true).GetFrame(0).GetMethod().Name);
            _SendLog(MethodStartdsLogLevel, info);
        }

        /// <summary>
        /// Chooses text and level by outcome: "X Succeeds: ..." at SucceedsLogLevel or "X Failed:
        /// ..." at FailsLogLevel. X is the caller's method name, found the same way as in
        /// MethodStart.
        /// </summary>
        public void MethodReturns(bool succeeded, string format, params object[] args)
        {
            if (succeeded)
            {
                var formatted = TryFormatString(format, args);
                string info = TryFormatString("{0} Succeeds: {1}", new StackTrace(1, true).GetFrame(0).GetMethod().Name, formatted);
                _SendLog(SucceedsLogLevel, info);
            }
            else
            {
                var formatted = TryFormatString(format, args);
                string info = TryFormatString("{0} Failed: {1}", new StackTrace(1, true).GetFrame(0).GetMethod().Name, formatted);
                _SendLog(FailsLogLevel, info);
            }
        }
        public void MethodReturns(bool succeeded, object Object)
        {
            if (succeeded)
            {
                string info = TryFormatString("{0} Succeeds: {1}", new StackTrace(1, true).GetFrame(0).GetMethod().Name, Object);
                _SendLog(SucceedsLogLevel, info);
            }
            else
            {
                string info = TryFormatString("{0} Failed: {1}", new StackTrace(1, true).GetFrame(0).GetMethod().Name, Object);
                _SendLog(FailsLogLevel, info);
            }
        }
        /// <summary>
        /// Uses string.Format directly; the format is fixed here, so only the method name varies.
        /// </summary>
        public void MethodReturns(bool succeeded)
        {
            if (succeeded)
            {
                string parameters = string.Format("{0} Succeeds.", new StackTrace(1, true).GetFrame(0).GetMethod().Name);
                _SendLog(SucceedsLogLevel, parameters);
            }
            else
            {
                string parameters = string.Format("{0} Failed.", new StackTrace(1, true).GetFrame(0).GetMethod().Name);
                _SendLog(FailsLogLevel, parameters);
            }
        }

        /// <summary>
        /// Logs at Error with a fixed text and the exception attached, then always returns true.
        /// </summary>
        public bool HandleException(Exception e)
        {
            _SendLog(Level.Error, "Error occured", e);
            return true;
        }
        /// <summary>
        /// The formatted text replaces the fixed one; a bad format falls back to the
        /// TryFormatString message rather than throwing.
        /// </summary>
        public bool HandleException(Exception e, string format, params object[] args)
        {
            _SendLog(Level.Error, TryFormatString(format, args), e);
            return true;
        }



        /// <summary>
        /// Creates a fresh log4netLogManager on each call and passes it the requested level with
        /// this logger's name.
        /// </summary>
        public void SetLevel(LogLevel level)
        {
            log4netLogManager manager = new log4netLogManager();
            manager.SetLevel(level, Name);
        }


        /// <summary>
        /// Throws ArgumentException when condition is false, with the message "Invalid Argument"
        /// for a null or empty fmt. string.Format is called directly, so a malformed fmt raises
        /// FormatException instead.
        /// </summary>
        public void Requires(bool condition, string fmt, params object[] args)
        {
            if (!condition)
                throw new ArgumentException(string.IsNullOrEmpty(fmt) ? "Invalid Argument" : string.Format(fmt, args));
        }
        /// <summary>
        /// Same pattern for postconditions, throwing InvalidProgramException with an empty message
        /// when fmt is null or empty.
        /// </summary>
        public void Ensures(bool condition, string fmt, params object[] args)
        {
            if (!condition)
                throw new InvalidProgramException(string.IsNullOrEmpty(fmt) ? "" : string.Format(fmt, args));
        }
    }
}
