/*
 * Runs a delegate on a BackgroundWorker and exposes the outcome through a small task-like API with
 * status, result, exception and waiting. The delegate is called by reflection with the args list
 * as its arguments. The worker's completion handler sets the final status, records any error and
 * signals _finished, which Wait and AsyncWaitHandle block on. The static Create, StartNew and
 * FromResult helpers all go through _Create, which fills args, stores the delegate and can start
 * it. ContinueWith starts a task that waits on this one before calling the continuation, and the
 * generic subclass casts Result to T.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace System.Threading
{
    public class TaskNet20 : IAsyncResult
    {
        public enum TaskStatus
        {
            Created = 0,
            WaitingForActivation = 1,
            WaitingToRun = 2,
            Running = 3,
            WaitingForChildrenToComplete = 4,
            RanToCompletion = 5,
            Canceled = 6,
            Faulted = 7
        }

        /// <summary>
        /// Called through reflection with args, so the delegate's parameters must match args in
        /// count and type.
        /// </summary>
        private Delegate _action;
        private object _lock;
        private object result;

        /// <summary>
        /// Each task gets its own worker, which the completion handler disposes.
        /// </summary>
        private BackgroundWorker worker;

        public TaskStatus Status { get; private set; }

        public object Result
        {
            get
            {
                return result;
            }
        }

        public bool IsCanceled
        {
            get
            {
                return this.Status == TaskStatus.Canceled;
            }
        }

        public bool IsCompleted
        {
            get
            {
                // Any of the three final states counts as completed, and Wait returns at once when
                // one is set.
                return this.Status == TaskStatus.Canceled || this.Status == TaskStatus.Faulted || this.Status == TaskStatus.RanToCompletion;
            }
        }

        public bool IsFaulted
        {
            get
            {
                return this.Status == TaskStatus.Faulted;
            }
        }

        public Exception Exception { get; private set; }

        public TaskNet20()
            : this(null)
        {

        }

        /// <summary>
        /// Set once, in RunWorkerCompleted or at creation for a completed task; Wait and
        /// AsyncWaitHandle block on it.
        /// </summary>
        ManualResetEvent _finished = new ManualResetEvent(false);

        public TaskNet20(Delegate action)
        {
            this._action = action;
            this._lock = new object();

            this.worker = new BackgroundWorker();
            this.worker.WorkerSupportsCancellation = true;

            // Runs on a background thread. Method.Invoke wraps anything the delegate throws in
            // TargetInvocationException, which reaches RunWorkerCompleted as e.Error.
            this.worker.DoWork += new DoWorkEventHandler((x, y) =>
            {

                this.Status = TaskStatus.Running;
                // With no delegate, y.Result stays null and the run still ends as completed.
                if (this._action != null)
                    y.Result = this._action.Method.Invoke(this._action.Target, args.ToArray());

                this.result = y.Result;

                this.Status = (y.Cancel ? TaskStatus.Canceled : TaskStatus.RanToCompletion);

            });


            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((x, e) =>
            {
                Exception = e.Error;
                // Error is checked first, so a run that reports an error ends Faulted whatever
                // e.Cancelled says.
                this.Status = e.Error != null ? TaskStatus.Faulted : e.Cancelled ? TaskStatus.Canceled : TaskStatus.RanToCompletion;

                this.worker.Dispose();

                // Signalled after Status and Exception are written, so a waiter woken here sees
                // the final state.
                _finished.Set();

            });

            this.Status = TaskStatus.Created;
        }

        /// <summary>
        /// Holds the positional arguments for the delegate; the _Create helpers and
        /// ContinueWith_Dep fill it before Start.
        /// </summary>
        List<object> args = new List<object>();


        public void Start()
        {
            // A task that is already finished, such as one from FromResult, is never run.
            if (this.IsCompleted)
                return;

            this._lock = new object();
            this.Status = TaskStatus.Running;
            // RunWorkerAsync throws InvalidOperationException while the worker is busy, so a
            // second Start before completion throws.
            this.worker.RunWorkerAsync();
        }


        /// <summary>
        /// A timeOut of -1 or lower waits without limit, and a timeout returns false. With
        /// onlyIfCompleted set, a Faulted task gives completed true but a result of false.
        /// </summary>
        public bool Wait(int timeOut = -1, bool onlyIfCompleted = false)
        {
            bool completed = this.IsCompleted;

            if (!completed)
            {
                if (timeOut > -1)
                    completed = _finished.WaitOne(timeOut);
                else
                    completed = _finished.WaitOne();
            }



            return completed && (!onlyIfCompleted || this.Status == TaskStatus.RanToCompletion);
        }

        public void Cancel()
        {
            // CancelAsync only sets CancellationPending on the worker; it does not stop the
            // delegate that is already running.
            if (this.worker != null && this.worker.WorkerSupportsCancellation)
                if (this.worker.IsBusy)
                    this.worker.CancelAsync();

            return;
        }

        /// <summary>
        /// Adds a second completion handler to this task's worker. On success, or always when
        /// forced, the new task receives this task as its only argument and starts. Otherwise the
        /// new task ends Canceled or Faulted without running. It has to be called before this task
        /// finishes, because the handler only fires on the live worker.
        /// </summary>
        public TaskNet20 ContinueWith_Dep<TResult>(FuncNet20<TaskNet20, TResult> action, bool forced = false)
        {
            TaskNet20 result = new TaskNet20();

            // Runs after the constructor's handler, so this task's Status and Exception are
            // already final here.
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((x, y) =>
            {
                bool completed = forced || (y.Error == null && !y.Cancelled);

                if (!completed)
                {
                    result.Status = TaskStatus.Canceled;
                    if (y.Error != null)
                    {
                        result.Status = TaskStatus.Faulted;
                        result.Exception = y.Error;
                    }
                    result._finished.Set();
                }
                else
                {
                    result.args.Add(this);
                    result._action = action;
                    result.Start();
                }
            });


            return result;

        }


        public TaskNet20<TResult> ContinueWith<TResult>(FuncNet20<TaskNet20, TResult> action, bool forced = false)
        {
            // The returned task starts at once and blocks on this one, so the continuation still
            // runs when ContinueWith is called after completion.
            TaskNet20 self = this;

            TaskNet20<TResult> result2 = TaskNet20.StartNew<TResult>(() =>
            {
                self.Wait();
                TResult result = default(TResult);

                // Unless forced, a faulted or canceled predecessor makes the continuation throw.
                // That leaves the returned task Faulted, with this task's exception further down
                // its inner-exception chain.
                if (forced || (!self.IsFaulted && !self.IsCanceled))
                {
                    result = action(self);
                }
                else
                {
                    throw new Exception("", this.Exception);
                }
                return result;

            });

            return result2;

        }

        public static TaskNet20 Create(AsyncTask task, params object[] args)
        {
            return _Create(task, false, false, null, args);
        }

        /// <summary>
        /// If completed is true, it builds a finished task holding value and ignores the delegate.
        /// Otherwise it stores the delegate and starts it only when start is true.
        /// </summary>
        private static TaskNet20 _Create(System.Delegate task, bool start, bool completed, object value, params object[] args)
        {
            TaskNet20 retValue = new TaskNet20();

            retValue.args.AddRange(args);

            if (completed)
            {
                retValue.Status = TaskStatus.RanToCompletion;
                retValue.result = value;
            }
            else
            {
                retValue._action = task;

                if (start)
                    retValue.Start();
            }

            return retValue;

        }

        /// <summary>
        /// For a completed task it also signals _finished, so a wait on AsyncWaitHandle returns at
        /// once.
        /// </summary>
        private static TaskNet20<TR> _Create<TR>(System.Delegate task, bool start, bool completed, TR value, params object[] args)
        {
            TaskNet20<TR> retValue = new TaskNet20<TR>();

            retValue.args.AddRange(args);

            if (completed)
            {
                retValue.Status = TaskStatus.RanToCompletion;
                retValue.result = value;
                retValue._finished.Set();
            }
            else
            {
                retValue._action = task;

                if (start)
                    retValue.Start();
            }

            return retValue;
        }

        public delegate void AsyncTask();

        public delegate TR AsyncTask<TR>();

        public static TaskNet20<TR> Create<TR>(AsyncTask<TR> task, params object[] args)
        {
            return _Create<TR>(task, false, false, default(TR), args);
        }

        public delegate TR AsyncTask<T1, TR>(T1 arg1);

        /// <summary>
        /// arg goes into args positionally, and the delegate receives it from there when the task
        /// runs.
        /// </summary>
        public static TaskNet20<TR> Create<T1, TR>(AsyncTask<T1, TR> task, T1 arg)
        {
            return _Create<TR>(task, false, false, default(TR), arg);
        }

        public delegate TR AsyncTask<T1, T2, TR>(T1 arg1, T2 arg2);

        public static TaskNet20<TR> Create<T1, T2, TR>(AsyncTask<T1, T2, TR> task, T1 arg1, T2 arg2)
        {
            return _Create<TR>(task, false, false, default(TR), arg1, arg2);
        }

        public static TaskNet20 StartNew(AsyncTask task)
        {
            return _Create(task, true, false, null);
        }

        public static TaskNet20<TR> StartNew<TR>(AsyncTask<TR> task)
        {
            return _Create<TR>(task, true, false, default(TR));
        }

        public static TaskNet20<TR> StartNew<T1, TR>(AsyncTask<T1, TR> task, T1 arg)
        {
            return _Create<TR>(task, true, false, default(TR), arg);
        }

        public static TaskNet20 StartNew<T1, T2, TR>(AsyncTask<T1, T2, TR> task, T1 arg1, T2 arg2)
        {
            return _Create<TR>(task, true, false, default(TR), arg1, arg2);
        }

        /// <summary>
        /// No worker runs; the task starts out RanToCompletion with value as its Result.
        /// </summary>
        public static TaskNet20<TR> FromResult<TR>(TR value)
        {
            return _Create<TR>(null, false, true, value);
        }

        public object AsyncState
        {
            get
            {
                // Returns the current Status rather than a caller-supplied state object.
                return this.Status;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _finished; }
        }

        public bool CompletedSynchronously
        {
            get
            {
                return this.IsCompleted;
            }
        }
    }

    // Generic version
    public class TaskNet20<T> : TaskNet20
    {
        public TaskNet20()
            : base()
        {
        }

        public TaskNet20(Delegate action)
            : base(action)
        {
        }

        public static TaskNet20<T> Create(AsyncTask<T> task)
        {
            TaskNet20<T> tp = new TaskNet20<T>(task);
            return tp;
        }

        /// <summary>
        /// Returns defaultValue on timeout, fault or cancel. For example, Wait(100, -1) on a task
        /// still running after 100 ms returns -1.
        /// </summary>
        public T Wait(int timeOut = -1, T defaultValue = default(T))
        {
            base.Wait(timeOut);
            return this.Status == TaskNet20.TaskStatus.RanToCompletion ? this.Result : defaultValue;
        }


        new public T Result
        {
            get
            {
                // result is null until a delegate has run, and casting null to a value-type T
                // throws.
                return (T)base.Result;
            }
        }

    }

}
