/*
 * Binds a native trace source to this object and passes each callback, with its level, thread id
 * and process id, to the caller-supplied Writer delegate. Setup follows the same steps as the
 * console listener: configure the trace source, then create the native listener with this object
 * as callback target. Any exception from either step is caught, and IsActive then stays false.
 */
using System;
using System.Text;
using Interop.AlvirexNativeLibrary;

namespace DRANOZA.Alvirex.Library
{
    public class WriterTraceListener : IListenerInterface
    {
        string m_TarceSource;
        /// <summary>
        /// Can be set or replaced at any time; callbacks that arrive while it is null are dropped.
        /// </summary>
        public Action2<string, int, int, int> Writer;


        public bool IsActive { get { return m_imp != null; } }
        /// <summary>
        /// Hands all four callback values to Writer unchanged.
        /// </summary>
        public void SendLog(string str,int  iLevel, int threadID, int processID)
        {
            if (Writer != null)
                Writer(str, iLevel, threadID, processID);
        }

        INativeAlvirexTraceListener m_imp = null;
        System.Text.StringBuilder m_strings = new StringBuilder();

        public WriterTraceListener(string traceSource, int iLevel)
        {
            try
            {      
                m_TarceSource = traceSource;
                // Configuring first means a failure here also stops the listener below from being
                // created, so m_imp stays null.
                GlobalInsance.Default.NativeLibraryServices.ConfigureTraceSource(traceSource, true, iLevel, false);
                m_imp = new AlvirexTraceListenerBase(traceSource, this as IListenerInterface);
            }
            catch (Exception exp)
            {
                string strMsg = exp.Message ;
            }
        }

    }
}
