using System.Collections.Generic;

namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// Installation Diagnostic Items.
    /// </summary>
    public class DiagnosticsItems : List<IDiagnosticsItem>
    {

        /// <summary>
        /// Gets or sets the error count.
        /// </summary>
        /// <value>The error count.</value>
        public int ErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the warning count.
        /// </summary>
        /// <value>The warning count.</value>
        public int WarningCount { get; set; }

        /// <summary>
        /// Gets or sets the sucess count.
        /// </summary>
        /// <value>The sucess count.</value>
        public int SucessCount { get; set; }
        /// <summary>
        /// Installs this instance.
        /// </summary>
        /// <returns></returns>
        public virtual bool Install()
        {
            // Counters restart on each run. An item that throws counts as failed; a failed
            // mandatory item adds an error, an optional one a warning. Example: three items with
            // one optional failure give 2 successes, 1 warning, and true.
            ErrorCount = 0;
            WarningCount = 0;
            SucessCount = 0;

            foreach (IDiagnosticsItem item in this)
            {
                bool ok = false;
                try
                {
                    ok = item.Install();
                }
                catch
                {
                    ok = false;
                }
                item.Status = ok ? DiagnosticsStatus.OK : DiagnosticsStatus.InError;
                if (ok)
                    SucessCount++;
                else
                    if (item.IsMandatory)
                        ErrorCount++;
                    else
                        WarningCount++;
            }
            // True only when no mandatory item failed; an empty list gives true with all counts 0.
            return ErrorCount == 0;

        }

        /// <summary>
        /// Uninstalls this i.
        /// </summary>
        /// <returns></returns>
        public virtual bool Uninstall()
        {
            ErrorCount = 0;
            WarningCount = 0;
            SucessCount = 0;
            foreach (IDiagnosticsItem item in this)
            {
                bool ok = false;
                try
                {
                    ok = item.Uninstall();
                }
                catch
                {
                    ok = false;
                }
                // Same rules as Install, but mandatory is judged by IsMandatoryUninstall.
                item.Status = ok ? DiagnosticsStatus.OK : DiagnosticsStatus.InError;
                if (ok)
                    SucessCount++;
                else
                    if (item.IsMandatoryUninstall)
                        ErrorCount++;
                    else
                        WarningCount++;
            }
            return ErrorCount == 0;

        }
    }
}
