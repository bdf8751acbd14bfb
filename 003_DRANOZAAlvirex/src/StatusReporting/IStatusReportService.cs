/*
 * Status reporting service with a start and stop. It raises OnStatusReport with a report and
 * returns the last report as a string; IStatusReporter accepts a report.
 */
using DRANOZA.Alvirex.Misc;

namespace DRANOZA.Alvirex.StatusReporting
{
    public delegate void OnStatusReport(IStatusReport report);

    public interface IStatusReportService
    {
        void Start();
        void Stop();

        string GetLastReport();
        event OnStatusReport OnStatusReport;
    }
    
    public interface IStatusReporter
    {
        void ReportStatus(IStatusReport report);
    }
}
