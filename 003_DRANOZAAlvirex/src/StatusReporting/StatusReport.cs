/*
 * Builds text status reports on a schedule by asking every registered IStatusReporter to write
 * into one shared report. StatusReportService adds itself to a job scheduler when started, and the
 * scheduler calls Execute, which guards against overlapping runs, runs each reporter, logs how
 * many succeeded, keeps the result as the last report and raises OnStatusReport. The delay between
 * runs comes from StatusServiceConfiguration, which defaults to 60 seconds. StatusReport wraps a
 * StringBuilder and ignores formatting errors, so one bad line does not stop a report.
 */
using DRANOZA.Alvirex.Misc;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.ServiceHosting;
using System;
using System.Text;
namespace DRANOZA.Alvirex.StatusReporting
{
    public class StatusServiceConfiguration : SimpleConfiguration<StatusServiceConfiguration>
    {
        private int delayInSeconds;

        public int DelayInSeconds { get => delayInSeconds; set => delayInSeconds = value; }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.DelayInSeconds = 60;
        }

        public override void Recalculate()
        {
            base.Recalculate();
            // Recalculate falls back to 6 seconds only when no positive delay has been set,
            // so a configured or default delay is kept.
            if (this.DelayInSeconds <= 0)
                this.DelayInSeconds = 6;
        }
    }

    public class StatusReportService : WindowsServiceHost, IStatusReportService, ISchedulableJob
    {
        IJobScheduler scheduler;
        bool started;
        StatusReport LastReport;
        public event OnStatusReport OnStatusReport;
        public bool _busy { get; set; }

        /// <summary>
        /// The shared Current configuration is read on every DelaySeconds access, so changes to it
        /// affect the next scheduling delay.
        /// </summary>
        StatusServiceConfiguration config = SimpleConfiguration<StatusServiceConfiguration>.Current;

        public StatusReportService()
        {
            // With no argument, the scheduler is resolved from the global context.
            this.Initialize();
        }

        /// <summary>
        /// Can be called again to replace the scheduler, and returns this for chaining.
        /// </summary>
        public StatusReportService Initialize(IJobScheduler scheduler = null)
        {
            this.scheduler = scheduler ?? GlobalContext.Current.Resolve<IJobScheduler>();
            return this;
        }

        public bool AutoStart { get { return false; } }

        public void Start()
        {
            this.DoStart(null);
        }

        public override void DoStart(string[] args)
        {
            // The started flag keeps repeated starts from adding this job to the scheduler more
            // than once.
            if (!started)
            {
                started = true;
                this.scheduler.Add(this);
                this.scheduler.Start();
            }
        }

        public override void DoStop()
        {
            started = false;
            // Only this job is removed; the scheduler itself is not stopped.
            this.scheduler.Remove(this);
        }

        public int DelaySeconds
        {
            get { return config.DelayInSeconds; }
        }

        public void Execute()
        {
            // Overlapping calls are dropped rather than queued, so a run still in progress makes
            // the next tick do nothing.
            if (this._busy)
            {
                log.WarnFormat("'Service' is busy. Perhaps the 'Delay' setting is too short, " +
                    "so that we are called before the previous step is completed. " +
                    "Please consider increasing the 'DelayInSeconds' in the configuration files.");
                return;
            }

            this._busy = true;

            var reporters = GlobalContext.Current.Resolver.ResolveAll<IStatusReporter>();

            var successfull = 0;
            var report = new StatusReport();
            try
            {
                // A throwing reporter is logged and skipped; the others still write into the same
                // report.
                foreach (var reporter in reporters)
                {
                    try
                    {
                        reporter.ReportStatus(report);
                        successfull++;
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("An error occured while trying to execute this SatusReporter: '{0}', Error: '{1}'", reporter, ex.Message);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Example: with three reporters where one throws, this logs 2/3.
            log.InfoFormat("'SatusReports' Created Normally. '{0}/{1}' activities successfully completed.", successfull, reporters.Length);
            this._busy = false;
            // LastReport and the event get the report even when some reporters failed.
            this.LastReport = report;
            this.OnStatusReport?.Invoke(report);
        }


        public string GetLastReport()
        {
            // Returns an empty string until a first report has been produced.
            return this.LastReport == null || this.LastReport.Builder == null ? "" : this.LastReport.Builder.ToString();
        }

        void IStatusReportService.Stop()
        {
            this.Stop();
        }

        protected static ILogger log = GNExtensions.GetLogger(typeof(StatusReportService));
    }

    public class StatusReport : IStatusReport
    {
        StringBuilder builder;

        public StringBuilder Builder { get => builder; private set => builder = value; }

        public StatusReport()
        {
            this.Builder = new StringBuilder();
        }

        public void Write(string format, params object[] args)
        {
            try
            {
                // A format string that does not match its arguments throws here, and the catch
                // drops just that line.
                string line = string.Format(format, args);
                this.Builder.Append(line);
            }
            catch
            {
                // We don't have to throw something, especially when we are trying to get a report.
            }
        }

        public void WriteLine(string format, params object[] args)
        {
            try
            {
                string line = string.Format(format, args);
                this.Builder.AppendLine(line);
            }
            catch
            {
                // We don't have to throw something, especially when we are trying to get a report.
            }
        }

        public string GetString()
        {
            return this.Builder.ToString();
        }

        public override string ToString()
        {
            return this.Builder.ToString();
        }
    }
}
