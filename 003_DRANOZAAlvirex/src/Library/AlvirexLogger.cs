/*
 * Routes log calls from the NullLogger overrides into SendLog, which formats the message once and
 * sends it to up to two sinks: a native logger bound to a trace source and a library logger
 * obtained for a type. Each public method picks a LogLevels value, and SendLog maps it to one
 * method on each sink. A shared lock makes sending serial, and it also covers rebinding the native
 * logger whenever the calling thread changes. Sinks that are null are skipped. Exceptions from the
 * native sink are swallowed.
 */
using System;
using Interop.AlvirexNativeLibrary;
using System.Diagnostics;
using System.Threading;
using DRANOZA.Alvirex.Net20;

namespace DRANOZA.Alvirex.Library
{
    public class AlvirexLogger : NullLogger
    {
        /// <summary>
        /// Native sink; null means native output is skipped, and SendLog may replace it whenever
        /// the calling thread changes.
        /// </summary>
        NativeLoggerClass m_NativeLogger = null;
        /// <summary>
        /// Library sink; only the Type constructor assigns it, so loggers built from a trace source
        /// string write to the native sink alone.
        /// </summary>
        DRANOZA.ILogger _libLogger = null;
        Type m_Type = null;
        string m_TraceSource;
        /// <summary>
        /// Guards m_NativeLogger and lastThread together, so a rebind and the send that follows it
        /// cannot interleave with another thread.
        /// </summary>
        object _lock = new object();
        /// <summary>
        /// Managed thread id that the current native logger was bound on; 0 never matches a real
        /// managed thread id, so the first SendLog on a string-built logger always rebinds.
        /// </summary>
        int lastThread = 0;

        /// <summary>
        /// Factory for the native sink; as written it returns null, and every caller treats null as
        /// "no native output".
        /// </summary>
        NativeLoggerClass CreateNativeLogger()
        {
            return null;
        }
        public AlvirexLogger(string traceSource)
            : base(typeof(AlvirexLogger))
        {
            // The native sink is requested only when it is not disabled globally, native services
            // are initialized and the library is available; otherwise it stays null.
            m_NativeLogger = !Logger.DoNotUseNativeLogger && GlobalInsance.Default.NativeLibraryServices.IsInitialized && Utility.IsAlvirexLibraryAvailable ? CreateNativeLogger() : null;
            if (m_NativeLogger != null)
                m_NativeLogger.GetLogger(traceSource);
            m_TraceSource = traceSource;
        }

        /// <summary>
        /// Binds the native sink under the type's full name and records the constructing thread, so
        /// calls made on that same thread skip the rebind in SendLog.
        /// </summary>
        public AlvirexLogger(Type type)
            : base(type)
        {
            m_NativeLogger = !Logger.DoNotUseNativeLogger && GlobalInsance.Default.NativeLibraryServices.IsInitialized && Utility.IsAlvirexLibraryAvailable ? CreateNativeLogger() : null;
            if (m_NativeLogger != null)
            m_NativeLogger.GetLogger(type.FullName);
            lastThread = Thread.CurrentThread.ManagedThreadId;
            m_Type = type;
            m_TraceSource = m_Type.FullName;
             // The library logger is looked up by type; a null result is tolerated because every
             // use below checks it.
             _libLogger = GNLibInstance<GNLib20, IGNLibInstance>.GetLogger(type);
            ((DRANOZA.Alvirex.Logging.EVLogger)_libLogger).Internal = null;
        }


        /// <summary>
        /// Formats once, then under the lock rebinds the native sink if needed, selects the
        /// matching method on each sink and calls them: the library sink first, inside the switch,
        /// then the native one.
        /// </summary>
        void SendLog(LogLevels level, string methodName, string fmt, params object[] args)
        {
            // A null fmt becomes an empty format, e.g. fmt "x={0}" with args {5} gives "x=5", and
            // fmt null gives "".
            string message = string.Format(fmt ?? "", args);
           Action<string, string> mtd = null;
            lock (_lock)
            {
                // Example: built on thread 3 and called from thread 7, this creates and binds a
                // new native logger for m_TraceSource and stores 7; later calls from 7 reuse it.
                if (lastThread != Thread.CurrentThread.ManagedThreadId)
                {
                    m_NativeLogger = CreateNativeLogger();
                    if (m_NativeLogger != null)
                        m_NativeLogger.GetLogger(m_TraceSource);
                    lastThread = Thread.CurrentThread.ManagedThreadId;
                }

                switch (level)
                {
                    case LogLevels.CriticalError:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>) : new Action<string, string>(m_NativeLogger.CriticalError);
                        if (_libLogger != null)
                            _libLogger.FatalFormat(message);
                        break;
                    case LogLevels.CriticalInformation:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>) : new Action<string, string>(m_NativeLogger.CriticalInfo);
                        if (_libLogger != null)
                            _libLogger.InfoFormat(message);
                        break;
                    case LogLevels.Debug:
                    // Detail shares the Debug methods on both sinks.
                    case LogLevels.Detail:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>) : new Action<string, string>(m_NativeLogger.Debug);
                         if (_libLogger != null)_libLogger.DebugFormat(message);
                        break;
                    case LogLevels.Error:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>): new Action<string, string>(m_NativeLogger.Error);
                        if (_libLogger != null)_libLogger.ErrorFormat(message);
                        break;
                    case LogLevels.Info:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>) : new Action<string, string>(m_NativeLogger.Info);
                        if (_libLogger != null)_libLogger.InfoFormat(message);
                        break;
                    case LogLevels.Warning:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>) : new Action<string, string>(m_NativeLogger.Warning);
                        if (_libLogger != null)_libLogger.WarnFormat(message);
                        break;
                    case LogLevels.Talk:
                        mtd = m_NativeLogger == null ? (null as Action<string, string>) : new Action<string, string>(m_NativeLogger.Talk);
                        // Talk has its own native method but is written as Info on the library
                        // sink.
                        if (_libLogger != null)_libLogger.InfoFormat(message);
                        break;
                }
                // Only the native call is guarded; an exception from the library sink calls above
                // is not caught and leaves SendLog.
                try
                {
                    if(mtd != null )
                    {
                        mtd(methodName, message);
                    }
                }
                catch {
                }
            }
        }

        #region NullLogger Members

        public override void Debug(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Debug, MethodName, fmt, Params);
        }

        public override void Error(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Error, MethodName, fmt, Params);
        }

        public override void CriticalError(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.CriticalError, MethodName, fmt, Params);
        }

        public override void Warning(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Warning, MethodName, fmt, Params);
        }

        /// <summary>
        /// Start and the ReturnsWithError, ReturnsOk and ReturnsFail calls below are all sent at
        /// Debug level, so they differ only in their text.
        /// </summary>
        public override void Start(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Debug, MethodName, fmt, Params);
        }

        public override void ReturnsWithError(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Debug, MethodName, fmt, Params);
        }

        public override void ReturnsOk(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Debug, MethodName, fmt, Params);
        }

        public override void ReturnsFail(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Debug, MethodName, fmt, Params);
        }

        public override void Informantion(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Info, MethodName, fmt, Params);
        }

        public override void Talk(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.Talk, MethodName, fmt, Params);
        }

        public override void CriticalInformation(string MethodName, string fmt, params object[] Params)
        {
            SendLog(LogLevels.CriticalInformation, MethodName, fmt, Params);
        }

        /// <summary>
        /// Splits on result, which makes Returns also a Debug-level entry.
        /// </summary>
        public override void Returns(bool result, string MethodName, string fmt, params object[] Params)
        {
            if (result)
                ReturnsOk(MethodName, fmt, Params);
            else
                ReturnsFail(MethodName, fmt, Params);
        }
        #endregion
    }
}
