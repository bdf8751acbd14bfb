using System.Diagnostics;
using System.Management;

using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.P6EPPM {
    public static class P6EPPMExtensions {
        static ILogger logger = GNExtensions.GetLogger(typeof(P6EPPMExtensions));

        /// <summary>
        /// The P6EPPM services of the running context.
        /// </summary>
        public static IP6EPPMServices GetP6EPPMServices(this IContextExtension This) {
            return P6EPPMContext.Instance as IP6EPPMServices;
        }

        /// <summary>
        /// Reads the command line of a process through WMI; null when it cannot be read.
        /// </summary>
        public static string GetCommandLine(this Process process) {
            try {
                using (var searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id)) {
                    foreach (ManagementObject item in searcher.Get()) {
                        return item["CommandLine"] as string;
                    }
                }
            } catch (System.Exception ex) {
                logger.WarnFormat("Cannot read the command line of process {0}: {1}", process.Id, ex.Message);
            }
            return null;
        }
    }
}
