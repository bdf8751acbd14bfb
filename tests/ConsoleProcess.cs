using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace DRANOZA.Parnian.Tests
{
    /// <summary>
    /// A console program of the build started as its user starts it, with its event log in a folder
    /// of its own (Mono's file log), so that the console prints the log entries it is sent.
    /// </summary>
    sealed class ConsoleProcess : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public ConsoleProcess(string exe, string arguments = "console")
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Path.GetTempPath(), "eventlog-" + Guid.NewGuid().ToString("N"));
            process = Process.Start(info);
            process.OutputDataReceived += (a, b) => { lock (output) output.AppendLine(b.Data); };
            process.BeginOutputReadLine();
        }

        public int Id { get { return process.Id; } }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Type(string line)
        {
            process.StandardInput.WriteLine(line);
        }

        /// <summary>
        /// Waits until the output holds the text, typing the line again every two seconds where one
        /// is given: a new log folder is watched only once its first entries are there.
        /// </summary>
        public void WaitFor(string text, string line = null)
        {
            for (int i = 0; i < 60 && !Output.Contains(text); i++)
            {
                if (line != null) Type(line);
                Thread.Sleep(2000);
            }
            Assert.Contains(text, Output);
        }

        public int Quit()
        {
            Type("quit");
            Assert.True(process.WaitForExit(60000), "the console did not exit");
            return process.ExitCode;
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }
}
