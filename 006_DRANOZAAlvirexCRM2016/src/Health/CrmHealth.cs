/*
 * Runs every resolved health check in ascending Priority order, sharing one HealthCheckContext
 * that is cleared before each check. It writes one OK or WARN line per check, with that check's
 * memo, and ends the report with a pointer to the logs.
 */
namespace DRANOZA.Alvirex.CRM2016.Health
{
    using System;
    using System.Linq;

    using DRANOZA;
    using DRANOZA.Alvirex.DI;
    using DRANOZA.Alvirex.Saga;
    using DRANOZA.Alvirex.StatusReporting;

    internal class CrmHealth : ICrmHealth
    {
        protected readonly IDependencyResolver resolver;
        protected readonly ILogger logger = typeof(CrmHealth).GetLogger();
        public CrmHealth(IServiceProvider resolver)
        {
            this.resolver = resolver as IDependencyResolver;
        }

        public void ReportStatus(IStatusReport report)
        {
            var context = new HealthCheckContext();
            report = report ?? new StatusReport();
            var warns = 0;
            Func<string> warn = () => { warns++; return ""; };
            // OrderBy is stable, so checks with equal Priority keep the order ResolveAll returns;
            // every CheckHealthBase subclass has Priority 5.
            foreach (var check in this.resolver.ResolveAll<IHealthCheckSaga>().OrderBy(x => x.Priority))
            {
                // Clear sets Ok to false and Memo to empty, so a check that sets nothing reports
                // WARN. Arguments are evaluated left to right, so Memo is read after the check
                // runs and holds what it wrote into the shared context.
                report.WriteLine(check.CheckHealth(context.Clear()).Ok ? "\t OK {0}" : "\t WARN {0} {1}", context.Memo, warn());
            }
            
            report.WriteLine("Please review logs for more details...");
        }
    }
}
