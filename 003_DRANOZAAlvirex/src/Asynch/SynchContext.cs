/*
 * Keeps one shared SynchronizationContext for the process and, in non-interactive processes, a
 * background STA thread that pumps messages for it. The static constructor either starts that
 * thread or, when interactive, builds the context on the first thread to touch the class. Current
 * creates the context once under a lock, keeps it in _saved and reuses it for threads that have
 * none. MessagePump loops on DoEvents until Stop sets _stopEvent, then sets _stopedEvent so Stop
 * can return.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Asynch
{
    public class SynchContext
    {
        private static ActionDispatcher Dispatcher;
        private static SynchronizationContext _saved;
        static object _lock = new object();
        private static ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private static ManualResetEvent _stopedEvent = new ManualResetEvent(false);
        public static Thread SycnchronizationThread { get; private set; }
        public static bool IsInteractive()
        {
            return Environment.UserInteractive;
        }

        public static Thread MessageThread { get; private set; }
      static  SynchContext()
      {
            // Interactive processes get the context on whichever thread first uses the class;
            // others get it on the pump thread.
            if (!IsInteractive())
            {
                Start();
            }
            else
            {
                SynchronizationContext current = Current;
            }
      }
        public static void Start()
        {
            MessageThread = new Thread(MessagePump);
            // Apartment state has to be set before Start, because it cannot be changed once the
            // thread is running.
            MessageThread.SetApartmentState(ApartmentState.STA);
            MessageThread.Start();
        }
        public static void Stop(int timeOut)
        {
            MethodInvoker mi = delegate()
            {
            };

            // Waits up to timeOut on an empty delegate given to SyncInvoke, then up to timeOut
            // again for the pump to exit, so Stop can block for about twice timeOut.
            IAsyncResultEx ar = SyncInvoke.BeginInvoke(mi, null);
            ar.Wait<object>(timeOut);
            _stopEvent.Set();
            _stopedEvent.WaitOne(timeOut);
        }

        private static void MessagePump()
        {
            if (!IsInteractive())
            {
                // Reading Current here makes the pump thread create the hidden Form and the saved
                // context, so both belong to this thread.
                var c = SynchContext.Current;
            }
            while (true)
            {
                if (!IsInteractive()) SynchContext.SycnchronizationThread = Thread.CurrentThread;
                SynchContext.DoEvents();
                try
                {
                    // This 200 ms wait and the 200 ms sleep in DoEvents give about one pass every
                    // 400 ms; a signalled or failing wait ends the loop.
                    if (_stopEvent.WaitOne(200))
                        break;
                }
                catch
                {
                    break;
                }
            }
            try
            {
                _stopedEvent.Set();
            }
            catch { }
        }
        public static void DoEvents()
        {
            Thread.Sleep(200);
          (System.Threading.Thread.CurrentThread).Join(0);
            // Runs the dispatcher's queued actions first, then the Windows Forms queue when
            // interactive, then at most one raw Win32 message from this thread's queue.
            if (Dispatcher != null) Dispatcher.DoEvents();
            if(Environment.UserInteractive)
            Application.DoEvents();
            NativeMethods.MSG msg = new NativeMethods.MSG();
            if (NativeMethods.PeekMessage(out msg, IntPtr.Zero, 0, 0, 1))
            {
                NativeMethods.TranslateMessage(ref msg);
                NativeMethods.DispatchMessage(ref msg);
            }
        }
        public static void Wait(int timeOut)
        {
            MethodInvoker mi = delegate()
          {
          };

            // Same first step as Stop, but the pump keeps running.
            IAsyncResultEx ar = SyncInvoke.BeginInvoke(mi, null);
            ar.Wait<object>(timeOut);
        }


        public static SynchronizationContext Current
        {
            get
            {
                // Once a context is saved, non-interactive threads receive it directly without it
                // being installed on them.
                if (_saved != null&& !Environment.UserInteractive) return _saved;
                if (SynchronizationContext.Current == null)
                {
                    lock (_lock)
                    {
                        // Checked again inside the lock so two threads cannot both create a
                        // context.
                        if (SynchronizationContext.Current == null)
                        {
                            if (_saved == null)
                            {
                                if (!IsInteractive())
                                {
                                    try
                                    {
                                        Application.EnableVisualStyles();
                                        Application.SetCompatibleTextRenderingDefault(false);
                                        Form f = new Form();
                                        // Creating a control makes Windows Forms install its own
                                        // context on this thread, which is then saved below.
                                        f.CreateControl();
                                    }
                                    catch { }
                                }
                                else

                                {
                                    if (Dispatcher == null) Dispatcher = new ActionDispatcher();
                                    SynchronizationContext.SetSynchronizationContext(new DRANOZA.Alvirex.Asynch.ActionDispatcherSynchronizationContext(Dispatcher));
                                }
                                SycnchronizationThread = Thread.CurrentThread;
                            }
                            else
                                SynchronizationContext.SetSynchronizationContext(_saved);
                            _saved = SynchronizationContext.Current;
                        }
                    }
                }
                return SynchronizationContext.Current;
            }
        }
    }
}
