/*
 * Runs schedulable jobs on background threads. JobRunnerCollection owns a list of JobScheduler
 * instances, creating one in its constructor so Default returns it, and starts or stops them
 * together. A started JobScheduler loops on its own thread, calling HeartBeat about every five
 * seconds until Stop is called; HeartBeat hands each job that is not busy to a new thread, which
 * runs it through ExecuteJob once its delay has passed. The jobs list is the lock shared by Add,
 * Remove, HeartBeat and Start.
 */
using System.Collections.Generic;
using DRANOZA.Alvirex.Misc;
using System.Threading;
using System;
using System.Linq;

namespace DRANOZA.Alvirex.Misc
{
    /// <summary>  
    /// Manages scheduelable jobs 
    /// </summary>
    public class JobRunnerCollection : IJobRunnerCollection
    {
        private List<IJobScheduler> items = new List<IJobScheduler>();

        /// <summary>
        /// Creating the first scheduler here means Default is non-null right after construction.
        /// </summary>
        public JobRunnerCollection()
        {
            Create();
        }

        public void StartAll()
        {
            foreach (IJobScheduler instance in items)
            {
                instance.Start();
            }
        }

        public void StopAll()
        {
            foreach (IJobScheduler instance in items)
            {
                instance.Stop();
            }
        }
        public IJobScheduler Create()
        {
            JobScheduler runner = new JobScheduler();
            items.Add(runner);
            return runner;
        }
        public IJobScheduler Default
        {
            get
            {
                return items.FirstOrDefault();
            }
        }
    }
}



namespace DRANOZA.Alvirex.Misc
{
    class JobScheduler : IJobScheduler
    {
        /// <summary>
        /// Holds instances of jobs in the process.
        /// </summary>
        class JobItem
        {
            /// <summary>
            /// Job to run.
            /// </summary>
            public ISchedulableJob Job { get; set; }

            /// <summary>
            /// Time the job is last ran.
            /// </summary>
            public DateTime LastExecutedOn { get; set; }
            /// <summary>
            /// Set by the worker thread while the job runs; HeartBeat skips a busy job and logs a
            /// warning instead of starting a second run.
            /// </summary>
            public bool IsBusy { get; set; }
        }
        // static fields
        protected static readonly ILogger log = GNExtensions.GetLogger(typeof(JobScheduler));
        static IJobScheduler instance = new JobScheduler();

        /// <summary>
        /// Jobs list.
        /// </summary>
        private List<JobItem> jobs = new List<JobItem>();

        /// <summary>
        /// Indicates whether the scheduler has been asked to stop.
        /// </summary>
        bool bStop = false;

        /// <summary>
        /// Gets called when timer hits it`s time.
        /// </summary>
        void HeartBeat()
        {
            // Holding the jobs lock keeps Add and Remove from changing the list during the loop;
            // worker threads take only the per-job lock, so the heartbeat does not wait for jobs
            // to finish.
            lock (jobs)
            {
                foreach (var job in jobs)
                {
                    if (!job.IsBusy)
                        new Thread(() => {
                            job.IsBusy = true;
                            try
                            {
                                // Locking the item keeps two runs of the same job from
                                // overlapping.
                                lock (job)
                                {
                                    ExecuteJob(job);
                                }
                            }
                            catch (Exception ex)
                            {

                                log.ErrorFormat("An error occured while trying to run a JOB. JobName:{0}, Error:{1}",
                                    job.Job.GetType().Name,
                                    ex.Message);
                            }
                            job.IsBusy = false;
                            
                        }).Start();
                    else 
                        log.WarnFormat("Job :'{0}' is still busy with previous task. Probably the job frequency is high. ",
                            job.Job.GetType().Name);
                }
            }
        }
        public void Add(ISchedulableJob job)
        {
            lock (jobs)
            {
                // LastExecutedOn starts 100 days back so the elapsed-time check in ExecuteJob
                // passes on the first heartbeat that sees the job; adding the same job twice
                // creates two entries.
                jobs.Add(new JobItem() { Job = job, LastExecutedOn = DateTime.Now.AddDays(-100) });
            }
        }

        public void Remove(ISchedulableJob job)
        {
            lock (jobs)
            {
                // Matches are copied with ToList first so the list is not modified while being
                // enumerated; every entry holding this job instance is removed.
                foreach(JobItem x in jobs.Where(x =>x.Job ==job).ToList())
                {
                    jobs.Remove(x);
                }
            }
        }

        /// <summary>
        /// Executes a job if it needs to be executed.
        /// </summary>
        /// <param name="item"></param>
        private void ExecuteJob(JobItem item)
        {

            // A job runs only when DelaySeconds is positive and more than that many seconds have
            // passed since its last start, so a job with DelaySeconds of 0 or less never runs.
            // Example: with DelaySeconds 60 and a run at t=0, a heartbeat at t=60 sees 60 seconds,
            // not above 60, and skips it, so the next run starts at the following heartbeat near
            // t=65.
            if (item.Job.DelaySeconds > 0 && (DateTime.Now - item.LastExecutedOn).TotalSeconds > item.Job.DelaySeconds)
            {
                try
                {
                    // The timestamp is taken before Execute, so the delay is measured between
                    // start times and a failing run still waits the full delay before the next
                    // try.
                    item.LastExecutedOn = DateTime.Now;
                    
                    item.Job.Execute();
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("An error occured while trying to run a JOB. JobName:{0}, Error:{1}",
                        item.Job.GetType().Name,
                        ex.Message);
                }
            }

        }
        public void Start()
        {
            
            bStop = false;
            // Resolved AutoStart jobs are added only when no job of their type is in the list yet.
            GlobalContextNet20.Current
                .Resolver.ResolveAll<ISchedulableJob>().Where(x => x.AutoStart).ToList()
                .ForEach(x =>
                {
                    lock (jobs)
                    {
                        // Add takes the jobs lock again; lock uses Monitor, which is re-entrant on
                        // the same thread, so this does not block.
                        if (!jobs.Any(j => j.Job.GetType() == x.GetType()))
                            Add(x);
                    }
                });

            // isStarted is set by the loop thread itself and cleared when the loop ends after
            // Stop, so a later Start can launch a new loop.
            if (!isStarted)
            {
                ThreadStart ths = new ThreadStart(() =>
                {
                    isStarted = true;

                    while (!bStop)
                    {
                        HeartBeat();
                        Thread.Sleep(5000);
                    }
                    isStarted = false;
                });
                new Thread(ths).Start();
            }
        }
        bool isStarted = false;


        public void Stop()
        {
            // The loop ends after its current heartbeat and five-second sleep; job threads already
            // started keep running to completion.
            bStop = true;
        }

    }
}
