using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace DRANOZA.Alvirex.Asynch
{
    /// <summary>
    /// An IAsyncResult whose result can be awaited as a typed value.
    /// </summary>
    public interface IAsyncResultEx : IAsyncResult
    {
        /// <summary>
        /// Waits up to timeout milliseconds (-1: no limit); default when not finished in time.
        /// An exception thrown by the work is thrown here.
        /// </summary>
        T Wait<T>(int timeout);
    }

    /// <summary>
    /// A queue of actions run by whichever thread calls DoEvents (or Run).
    /// </summary>
    public class ActionDispatcher
    {
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly AutoResetEvent _queued = new AutoResetEvent(false);

        public void QueueAction(Action action)
        {
            lock (_queue)
                _queue.Enqueue(action);
            _queued.Set();
        }

        /// <summary>
        /// Runs the actions queued so far on the calling thread.
        /// </summary>
        public void DoEvents()
        {
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    if (_queue.Count == 0) return;
                    next = _queue.Dequeue();
                }
                next();
            }
        }

        /// <summary>
        /// Runs queued actions on the calling thread until stop is set.
        /// </summary>
        public void Run(WaitHandle stop)
        {
            var handles = new WaitHandle[] { stop, _queued };
            while (WaitHandle.WaitAny(handles) != 0)
                DoEvents();
        }
    }

    [Flags]
    public enum SynchronizationContextProperties
    {
        None = 0,
        NonReentrantPost = 1,
        NonReentrantSend = 2,
        Sequential = 4,
        Synchronized = 8,
        SpecificAssociatedThread = 16,
        Standard = NonReentrantPost | NonReentrantSend | Sequential | Synchronized
    }

    /// <summary>
    /// Records what each synchronization context type guarantees.
    /// </summary>
    public static class SynchronizationContextRegister
    {
        static readonly Dictionary<Type, SynchronizationContextProperties> _types = new Dictionary<Type, SynchronizationContextProperties>();

        public static void Register(Type type, SynchronizationContextProperties properties)
        {
            lock (_types)
                _types[type] = properties;
        }

        public static SynchronizationContextProperties Lookup(Type type)
        {
            SynchronizationContextProperties result;
            lock (_types)
                return _types.TryGetValue(type, out result) ? result : SynchronizationContextProperties.None;
        }
    }

    /// <summary>
    /// Runs work on the one synchronization thread of the process (an STA background thread
    /// pumping an ActionDispatcher), so commands and callbacks run one at a time.
    /// </summary>
    public static class SyncInvoke
    {
        static ActionDispatcher _dispatcher;
        static Thread _thread;
        static readonly object _lock = new object();
        static readonly ManualResetEvent _stop = new ManualResetEvent(false);

        class AsyncResult : IAsyncResultEx
        {
            readonly ManualResetEvent _done = new ManualResetEvent(false);
            internal object Result;
            internal Exception Error;
            internal volatile bool Completed;

            public object AsyncState { get; internal set; }
            public WaitHandle AsyncWaitHandle { get { return _done; } }
            public bool CompletedSynchronously { get; internal set; }
            public bool IsCompleted { get { return Completed; } }

            internal void Finish()
            {
                Completed = true;
                _done.Set();
            }

            public T Wait<T>(int timeout)
            {
                if (!_done.WaitOne(timeout)) return default(T);
                if (Error != null) throw Error;
                return Result is T ? (T)Result : default(T);
            }
        }

        /// <summary>
        /// The synchronization thread, started on first use.
        /// </summary>
        public static Thread SynchronizationThread
        {
            get { EnsureStarted(); return _thread; }
        }

        public static SynchronizationContext Context
        {
            get { return new ActionDispatcherSynchronizationContext(Dispatcher); }
        }

        internal static ActionDispatcher Dispatcher
        {
            get { EnsureStarted(); return _dispatcher; }
        }

        static void EnsureStarted()
        {
            if (_thread != null) return;
            lock (_lock)
            {
                if (_thread != null) return;
                _dispatcher = new ActionDispatcher();
                var thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new ActionDispatcherSynchronizationContext(_dispatcher));
                    _dispatcher.Run(_stop);
                });
                thread.IsBackground = true;
                thread.Name = "SyncInvoke";
                try { thread.SetApartmentState(ApartmentState.STA); } catch { }
                thread.Start();
                _thread = thread;
            }
        }

        public static IAsyncResultEx BeginInvoke(Delegate method, params object[] args)
        {
            var result = new AsyncResult();
            Dispatcher.QueueAction(() =>
            {
                try
                {
                    result.Result = method.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException exc)
                {
                    // The error the called code threw, under every reflection call on the way (message handlers too).
                    result.Error = exc;
                    while (result.Error is System.Reflection.TargetInvocationException && result.Error.InnerException != null)
                        result.Error = result.Error.InnerException;
                    GNExtensions.GetLogger(typeof(SyncInvoke)).ErrorFormat("Synchronized call failed: {0}", result.Error.Message);
                }
                catch (Exception exc)
                {
                    result.Error = exc;
                    GNExtensions.GetLogger(typeof(SyncInvoke)).ErrorFormat("Synchronized call failed: {0}", exc.Message);
                }
                result.Finish();
            });
            return result;
        }

        public static void Invoke(Action action)
        {
            if (Thread.CurrentThread == SynchronizationThread)
            {
                action();
                return;
            }
            BeginInvoke(action).Wait<object>(-1);
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == SynchronizationThread)
                return func();
            return BeginInvoke(func).Wait<T>(-1);
        }
    }

    /// <summary>
    /// user32 message calls, used only on Windows; elsewhere they do nothing.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int ptX;
            public int ptY;
        }

        static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        [DllImport("user32.dll", EntryPoint = "PeekMessage")]
        static extern bool _PeekMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("user32.dll", EntryPoint = "TranslateMessage")]
        static extern bool _TranslateMessage(ref MSG lpMsg);

        [DllImport("user32.dll", EntryPoint = "DispatchMessage")]
        static extern IntPtr _DispatchMessage(ref MSG lpmsg);

        public static bool PeekMessage(out MSG msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove)
        {
            msg = new MSG();
            return IsWindows && _PeekMessage(out msg, hWnd, filterMin, filterMax, remove);
        }

        public static bool TranslateMessage(ref MSG msg)
        {
            return IsWindows && _TranslateMessage(ref msg);
        }

        public static IntPtr DispatchMessage(ref MSG msg)
        {
            return IsWindows ? _DispatchMessage(ref msg) : IntPtr.Zero;
        }
    }
}
