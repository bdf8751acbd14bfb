using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Services.Platform
{
    /// <summary>
    /// Handlers receive the wrapper for each process the provider reports as new.
    /// </summary>
    public delegate void OnNewProcess(ProcessWrapper process);

    /// <summary>
    /// Implements methods and events related to monitoring process status
    /// </summary>
    public interface IPlatformProcessMonitoringServices
    {
        /// <summary>
        /// Returns a snapshot list; later process changes are reported only through OnNewProcess.
        /// </summary>
        List<ProcessWrapper> GetAllProcesses();

        /// <summary>
        /// Fires when a new process is interested into platform provider
        /// </summary>
        event OnNewProcess OnNewProcess;

        /// <summary>
        /// Options are supplied through a callback, so the caller never builds
        /// ProcessMonitoringOptions itself; the result reports whether monitoring began.
        /// </summary>
        bool Start(System.Action<ProcessMonitoringOptions> configure);

        void Stop();
    }
}
