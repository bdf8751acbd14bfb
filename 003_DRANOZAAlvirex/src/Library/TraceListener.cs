/*
 * Routes native trace output into managed code. AlvirexTraceListenerBase derives from the native
 * listener class, turns ListenerCallBack into a stdcall function pointer, and registers it with
 * the native side for one trace source. The native side then calls back with a control code, and
 * plain messages go to an optional IListenerInterface. AlvirexSafeListener creates that listener
 * only when NativeLibraryHelper reports the native library loaded, and AlvirexLibrary hands it out
 * through IAlvirexLibrary.CreateListener.
 */
using System;


using System.Security.Permissions;
using System.Runtime.InteropServices;



using Interop.AlvirexNativeLibrary;


namespace DRANOZA.Alvirex.Library
{
    public class AlvirexSafeListener
    {
        /// <summary>
        /// Holds the listener so it lives as long as this wrapper; it stays null when the native
        /// library is unavailable.
        /// </summary>
        INativeAlvirexTraceListener m_imp = null;
        public AlvirexSafeListener(string traceSource, IListenerInterface listener)
        {
            if(NativeLibraryHelper.IsAlvirexLibraryAvailable)
            {
                m_imp = new AlvirexTraceListenerBase(traceSource, listener);
            }
        }
    }

    public class AlvirexTraceListenerBase : NativeAlvirexTraceListenerClass
    {
        /// <summary>
        /// Unicode marshaling lets native wide strings arrive in str.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        delegate void TListenerCallBack(int Ctrl, string str, int level, int processID, int threadID, int traceSource);

        /// <summary>
        /// Keeping the delegate in a field keeps it reachable. The pointer from
        /// GetFunctionPointerForDelegate does not keep the delegate alive, and native callbacks
        /// would fail if it were collected.
        /// </summary>
        TListenerCallBack callBack;
        System.IntPtr callBackPntr;

        void ListenerCallBack(int Ctrl, string str, int level, int processID, int threadID, int traceSource)
        {
            // Control code -1 unindents, 1 indents and 2 flushes; any other value, 0 included, is
            // treated as a log line.
            switch (Ctrl)
            {
                case -1:
                    Unindent();
                    break;
                case 1:
                    Indent();
                    break;
                case 2:
                    Flush();
                    break;
                default:
                    SendLog(str, level, threadID, processID);
                    break;
            }
        }

        public AlvirexTraceListenerBase(string TraceSource)
            : this(TraceSource, null)
        {
        }

        IListenerInterface m_Interface = null;
        /// <summary>
        /// The interface, delegate and pointer are all set before RegisterCallback, so a callback
        /// arriving during registration finds them ready.
        /// </summary>
        public AlvirexTraceListenerBase(string TraceSource, IListenerInterface listenerInterface)
        {
            m_Interface = listenerInterface;
            callBack = new TListenerCallBack(ListenerCallBack);
            callBackPntr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(callBack);
            RegisterCallback(TraceSource, true, callBackPntr);
        }

        /// <summary>
        /// Overridable hooks. The base SendLog forwards to the interface when one was given, and
        /// the base Indent, Unindent and Flush do nothing.
        /// </summary>
        public virtual  void SendLog(string str, int iLevel, int threadID, int processID)
        {
            if (m_Interface != null)
                m_Interface.SendLog(str, iLevel, threadID, processID);
        }
        public virtual  void Indent()
        {
            
        }
        public virtual  void Unindent()
        {
            
        }
        public virtual  void Flush()
        {
            
        }
    }


    public class AlvirexLibrary : IAlvirexLibrary
    {


        public AlvirexLibrary()
        {
            
        }

        /// <summary>
        /// Returns the wrapper even when the native library is missing, in which case it holds no
        /// listener.
        /// </summary>
        object IAlvirexLibrary.CreateListener(string traceSource, IListenerInterface listener)
        {
            return new AlvirexSafeListener(traceSource,listener);
        }

        
    }

}
