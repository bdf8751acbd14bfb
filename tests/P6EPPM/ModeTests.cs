using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.P6EPPM;
using DRANOZA.Alvirex.P6EPPM.Internals;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.StatusReporting;
using OpenSource;
using Xunit;

namespace DRANOZA.Parnian.Tests.P6EPPM
{
    [Collection("P6EPPM")]
    public class ModeTests
    {
        readonly P6EPPMFixture fx;

        public ModeTests(P6EPPMFixture fx)
        {
            this.fx = fx;
        }

        static string Run(string commandLine)
        {
            var saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                GN_Library_Net20.GetLibraryNet20(GlobalContext.Current.Extensions).ApplicationServices.ExecuteCommandLine(commandLine);
            }
            finally
            {
                Console.SetOut(saved);
            }
            return output.ToString();
        }

        [Fact]
        public void ConsoleCommandsReachTheirHandlers()
        {
            var name = P6EPPMWindowsService.SERVICE_NAME;
            Run("InstallModule");
            Assert.True(File.Exists(Path.Combine(fx.WorkingFolder, "app-spy.js")));

            ServiceInstaller.InstallAndStart(name, P6EPPMWindowsService.SERVICE_DISPLAY_NAME, "/tmp/P6EPPM.exe");
            Run("WindowsService /Action Stop");
            Assert.Equal(ServiceState.Stopped, ServiceInstaller.GetServiceStatus(name));
            Run("WindowsService /Action Start");
            Assert.True(fx.Services.IsWinowsServiceRunnig());
            Run("WindowsService /Action UnInstall");
            Assert.False(ServiceInstaller.ServiceIsInstalled(name));

            Run("Activate");
            Assert.True(fx.Services.AlvirexModule.IsEnabled);
            Run("Deactivate");
            Assert.False(fx.Services.AlvirexModule.IsEnabled);

            Assert.Contains("P6EPPM services started", Run("Start"));
            Assert.Contains("app-spy.js: installed", Run("Status"));
            fx.Services.Stop();
            fx.Services.GetUnInstallModuleSaga().ExecuteEx();
        }

        /// <summary>The console program itself: it opens with an argument, runs commands and ends on "quit".</summary>
        [Fact]
        public void ConsoleProgramRunsCommandsUntilQuit()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DRANOZA.Parnian.P6EPPM.Console.exe");
            var info = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" console")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            info.EnvironmentVariables["SERVICEINSTALLER_STATE"] = ServiceInstaller.StateFolder;
            var output = new System.Text.StringBuilder();
            var installed = new System.Threading.ManualResetEvent(false);
            using (var process = System.Diagnostics.Process.Start(info))
            {
                process.OutputDataReceived += (a, b) =>
                {
                    lock (output) output.AppendLine(b.Data);
                    if (b.Data != null && b.Data.Contains(": Running")) installed.Set();
                };
                process.BeginOutputReadLine();
                process.StandardInput.WriteLine("WindowsService /Action Install");
                process.StandardInput.Flush();
                Assert.True(installed.WaitOne(120000), output.ToString());
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Flush();
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
            Assert.Equal(exe, File.ReadAllText(Path.Combine(ServiceInstaller.StateFolder, "services.txt")).Split('|')[2]);
            ServiceInstaller.Uninstall(P6EPPMWindowsService.SERVICE_NAME);
        }

        /// <summary>Activate in one console process is seen by the next (the native library keeps the setting for the machine).</summary>
        [Fact]
        public void ActivateIsSeenByTheNextConsole()
        {
            foreach (var enabled in new[] { false, true })
            {
                using (var console = new ConsoleProcess("DRANOZA.Parnian.P6EPPM.Console.exe"))
                {
                    console.Type(enabled ? "Activate" : "Deactivate");
                    console.WaitFor("enabled: " + enabled);
                    console.Quit();
                }
                using (var console = new ConsoleProcess("DRANOZA.Parnian.P6EPPM.Console.exe"))
                {
                    console.Type("Status");
                    console.WaitFor("Enabled: " + enabled);
                    console.Quit();
                }
            }
        }

        [Fact]
        public void WindowsServiceStartsAndStopsTheContext()
        {
            var service = new P6EPPMWindowsService();
            service.DoStart(new string[0]);
            Assert.Contains("P6EPPM Services started: True", Run("Status"));
            service.DoStop();
            Assert.Contains("P6EPPM Services started: False", Run("Status"));
        }

        [Fact]
        public void ServiceHelpersReachTheServiceManager()
        {
            // outside an executable there is no entry assembly: the failure is logged, not thrown
            Assert.Equal(SagaStatus.Failed, fx.Services.GetInstallServiceSaga().ExecuteEx());
            ServiceInstaller.InstallAndStart(P6EPPMWindowsService.SERVICE_NAME, P6EPPMWindowsService.SERVICE_DISPLAY_NAME, "/tmp/P6EPPM.exe");
            Assert.True(P6EPPMWindowsService.IsWindowsServiceInstalled());
            Assert.Equal(SagaStatus.Success, fx.Services.GetUnInstallServiceSaga().ExecuteEx());
            Assert.Equal(ServiceState.NotFound, P6EPPMWindowsService.GetSetviceState());
            // stopping a service that is not installed is logged, not thrown
            P6EPPMWindowsService.StopWindowsService();
        }

        [Fact]
        public void LicenceIsRefusedByTheNativeLibrary()
        {
            Assert.False(fx.Services.CheckLicense());
            Assert.Equal(SagaStatus.Failed, fx.Services.GetCheckLicenseSaga().ExecuteEx());
            var module = fx.Services.AlvirexModule;
            module.Activate();
            module.ReadStatus(true);
            Assert.False(module.Islicensed);
            Assert.False(module.IsActive);
            module.Deactivate();
        }

        [Fact]
        public void SettingsPageShowsTheServiceAndTheStatusReport()
        {
            var controller = P6EPPMAlvirexModule.Instance.GetController("/tmp/p6/settings.htm");
            Assert.IsType<SettingsPageController>(controller);
            var browser = new WebBrowserControl();
            controller.InitializeControls(browser);
            Assert.Equal("FALSE", browser.GetOrAddControlById("ID_LICENSED").Value);
            Assert.True(browser.GetOrAddControlById("LableLicenseNotOkay").Visible);
            Assert.False(browser.GetOrAddControlById("Windows_Service_Is_Okay").Visible);

            ServiceInstaller.InstallAndStart(P6EPPMWindowsService.SERVICE_NAME, P6EPPMWindowsService.SERVICE_DISPLAY_NAME, "/tmp/P6EPPM.exe");
            browser.GetOrAddControlById("BtnRefreshWindowsServiceStatus").ClickElement();
            Assert.True(browser.GetOrAddControlById("Windows_Service_Is_Okay").Visible);
            P6EPPMWindowsService.UnInstallStartWindowsService();

            var status = (StatusReportService)GlobalContext.GetService<IStatusReportService>();
            Assert.Equal(60, status.DelaySeconds);   // the default delay between reports
            string reported = null;
            status.OnStatusReport += x => reported = x.GetString();
            status.Execute();
            Assert.Contains("PrimaveraEPPM", reported);
        }

        [Fact]
        public void LaunchOpensTheModuleWindowOnTheSettingsPage()
        {
            // the window is shared: a fresh one for this test, and a fresh one after it
            GlobalInsance.Default.Reset();
            var form = GlobalInsance.Default.WebBrowserForm;
            var timer = new Timer { Interval = 500 };
            var shown = false;
            timer.Tick += (a, b) => { timer.Stop(); shown = form.Visible; form.Close(); };
            timer.Start();
            try
            {
                P6EPPMAlvirexModule.Instance.Launch("");
                Assert.True(shown);
                Assert.Same(P6EPPMAlvirexModule.Instance, form.Browser.Module);
            }
            finally
            {
                GlobalInsance.Default.Reset();
            }
        }
    }
}
