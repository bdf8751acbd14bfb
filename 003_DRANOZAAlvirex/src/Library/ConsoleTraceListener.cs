/*
 * Binds a native trace source to this object and echoes each line that the native side sends back
 * to the console. The constructor configures the trace source first and then creates the native
 * listener. If either step throws, construction still finishes, but with no listener, which
 * IsActive reports.
 */
using System;
using Interop.AlvirexNativeLibrary;

namespace DRANOZA.Alvirex.Library
{
    public class ConsoleTraceListener : IListenerInterface
    {
        string m_TarceSource;
        /// <summary>
        /// True only when both constructor steps succeeded; a failed setup leaves m_imp null.
        /// </summary>
        public bool IsActive { get { return m_imp != null; } }
        /// <summary>
        /// Called back through IListenerInterface; only the text is written, and the level, thread
        /// and process ids are dropped.
        /// </summary>
        public void SendLog(string str,int  iLevel, int threadID, int processID)
        {
            Console.WriteLine(str);
        }

        INativeAlvirexTraceListener m_imp = null;

        public ConsoleTraceListener(string traceSource, int iLevel)
        {
            try
            {
                m_TarceSource = traceSource;
                // Must run before the listener is created; if it throws, no listener is created
                // and the exception is caught below.
                GlobalInsance.Default.NativeLibraryServices.ConfigureTraceSource(traceSource, true, iLevel, false);
                m_imp = new AlvirexTraceListenerBase(traceSource,  this as IListenerInterface);
            }
            catch (Exception exp)
            {
                string strMsg = exp.Message ;
            }
        }
    }
}
