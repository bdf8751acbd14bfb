/*
 * Finds running processes whose name is java and wraps each in a JavaProcess. The wrapper reads
 * the process command line through P6EPPMExtensions.GetCommandLine and keeps it after the first
 * read. JavaProcessExplorer keeps the list from its first scan, and each later call returns that
 * same list until refresh is passed as true.
 */
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using DRANOZA;

namespace DRANOZA.Alvirex.P6EPPM.Internals {

    public class JavaProcess {
        Process m_Process = null;
        string m_CommandLine = null;

        public string ProcessName { get; set; }

        /// <summary>
        /// The constructor reads ProcessName right away, so the process name is captured when the
        /// wrapper is built.
        /// </summary>
        public JavaProcess(Process process) {
            this.m_Process = process;
            this.ProcessName = this.m_Process.ProcessName;
        }

        public Process Process => this.m_Process;

        public int Id => this.m_Process == null ? 0 : this.m_Process.Id;

        /// <summary>
        /// Lowercases the name before comparing, so "Java" and "JAVA" match, but "javaw" does not.
        /// </summary>
        public static bool IsJava(Process process) => process.ProcessName.ToLowerInvariant() == "java";
        
        /// <summary>
        /// The first call, or a call with refresh set to true, reads the command line; other calls
        /// return the stored string.
        /// </summary>
        public string GetCommandLine(bool refresh = false) {
            if (this.m_CommandLine == null || refresh) {
                this.m_CommandLine = P6EPPMExtensions.GetCommandLine(this.m_Process);
            }
            return this.m_CommandLine;
        }
    }

    public class JavaProcessExplorer {
        public static ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(JavaProcessExplorer));

        List<JavaProcess> m_Processes = null;

        public JavaProcessExplorer() {

        }

        public IEnumerable<JavaProcess> GetJavaProcesses(bool refresh = false) {
            if (this.m_Processes == null || refresh) {
                this.m_Processes = new List<JavaProcess>();

                var processes = Process.GetProcesses();

                // Snapshot taken at call time; processes started or ended later show only after a
                // call with refresh set to true.
                this.m_Processes = processes.Where(x => JavaProcess.IsJava(x)).Select(x => new JavaProcess(x)).ToList();
            }
            return this.m_Processes;
        }
    }
}
