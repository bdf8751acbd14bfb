using System;
using System.ComponentModel;
using System.Threading;
using System.Timers;


namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public class BeatingBackgroundWorker
    {
        #region Public Methods

        public void Start(Action action, Action action2)
        {
            this.m_worker = new BackgroundWorker();
            this.m_worker.WorkerSupportsCancellation = true;
            this.m_worker.WorkerReportsProgress = true;
            this.m_worker.DoWork += new DoWorkEventHandler(this.DoWork);
            // action2 runs on each ProgressChanged, which BackgroundWorker raises on the thread
            // that started it.
            ProgressChangedEventHandler handler = delegate (object a, ProgressChangedEventArgs b)
            {
                action2();
            };

            this.m_worker.ProgressChanged += handler;
            this.m_worker.RunWorkerAsync(action);
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // The timer ticks every 1000 ms on a thread-pool thread, giving one beat per second
            // while the action runs.
            this.m_Timer = new System.Timers.Timer(1000);

            // Hook up the Elapsed event for the timer.
            this.m_Timer.Elapsed += (x, y) => m_worker.ReportProgress(10);
            this.m_Timer.Start();

            ((Action)e.Argument)(); //run the background work
            // Set only after the action has finished.
            this.Completed = true;
        }

        #endregion Public Methods

        #region Private Fields

        private BackgroundWorker m_worker;

        private System.Timers.Timer m_Timer = null;
        #endregion Private Fields

        #region Public Fields

        public bool Completed = false;

        #endregion Public Fields
    }
}
