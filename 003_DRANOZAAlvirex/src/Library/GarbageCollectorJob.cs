/*
 * Scheduled job that forces a full garbage collection on each run; it asks to start automatically
 * and reports a 60-second delay.
 */
namespace DRANOZA.Alvirex.Library
{
    using System;
    using DRANOZA.Alvirex.Collections;
    using DRANOZA.Alvirex.Library.Services;
    using DRANOZA.Alvirex.Misc;
    using DRANOZA.Alvirex.Net20;
    using DRANOZA.Alvirex.ServiceContext;

    internal class GarbageCollectorJob : ISchedulableJob
    {
        #region ISchedulableJob Members

        public int DelaySeconds => 60;

        public void Execute()
        {
            GC.Collect();
            // Blocks the job until the finalizers queued by the collection have run.
            GC.WaitForPendingFinalizers();
        }

        public bool AutoStart => true;

        #endregion
    }
}
