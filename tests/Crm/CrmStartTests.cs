using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>The CRM console started as its users start it (004 Program.Main), over the test CRM layout.</summary>
    [Collection("Crm")]
    public class CrmStartTests
    {
        static string Start(string arguments, string input, out int exitCode)
        {
            CrmProgram.Execute("help"); // lays out the CRM installation the program reads
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DRANOZA.Parnian.CRM2016.Console.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var p = Process.Start(info))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                var output = p.StandardOutput.ReadToEndAsync();
                Assert.True(p.WaitForExit(120000), "the console did not exit");
                exitCode = p.ExitCode;
                return output.Result;
            }
        }

        [Fact]
        public void ConsolePrintsItsVersionListsTheCommandsRunsOneAndQuits()
        {
            int code;
            var output = Start("console", "help\nRun\nchecklicense\nquit\n", out code);
            Assert.Contains("Parnian for Crm Console Version", output);
            Assert.Contains("Connects to an crm organization", output);
            Assert.Contains("Displays status report about curren installation.", output);
            Assert.Contains("Valid operations:", output);
            Assert.Contains("The command 'checklicense' is disabled.", output);
            Assert.Equal(0, code);
        }

        [Fact]
        public void ListActiveProcessesListsTheConsolesThatStartedTheLibraryWithIpc()
        {
            int code;
            CrmProgram.Execute("help");
            using (var beside = new ConsoleProcess("DRANOZA.Parnian.CRM2016.Console.exe"))
            {
                beside.WaitFor("Console Version");
                var listed = Start("ListActiveProcesses quiet", "", out code);
                Assert.Contains(string.Format("ProcessId: '{0}', FileName: DRANOZA.Parnian.CRM2016.Console.exe]", beside.Id), listed);
                Assert.Equal(2, listed.Split('\n').Count(x => x.Contains("FileName: DRANOZA.Parnian.CRM2016.Console.exe")));
                beside.Quit();
                listed = Start("ListActiveProcesses quiet", "", out code);
                Assert.DoesNotContain(string.Format("ProcessId: '{0}'", beside.Id), listed);
                Assert.Contains("FileName: DRANOZA.Parnian.CRM2016.Console.exe", listed);
            }
        }

        [Fact]
        public void SqlClrReportsTheFailedConnection()
        {
            CrmProgram.Execute("help");
            using (var console = new ConsoleProcess("DRANOZA.Parnian.CRM2016.Console.exe"))
            {
                console.WaitFor("Failed to create SQLConnection. SqlInstance: 'localhost'", "Run PersianDateSqlClr /o testorg");
                Assert.Contains("Run PersianDateSqlClr: Failed", console.Output);
                console.Quit();
            }
        }

        [Fact]
        public void ACommandLineRunsItsCommandAndQuietExits()
        {
            int code;
            Assert.Contains("Connected to organization 'testorg'", Start(@"Connect testorg /user dom\\admin /pass p quiet", "", out code));
            Assert.Equal(0, code);
        }
    }
}
