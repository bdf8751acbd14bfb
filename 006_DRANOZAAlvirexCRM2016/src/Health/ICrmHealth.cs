using DRANOZA.Alvirex.StatusReporting;

namespace DRANOZA.Alvirex.CRM2016.Health
{
    /// <summary>
    /// Writes the result of each registered health check to the report.
    /// </summary>
    public interface ICrmHealth
    {
        void ReportStatus(IStatusReport report);
    }
}
