using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint;
using DRANOZA.Alvirex.SharePoint.Localization;
using DRANOZA.Alvirex.SharePoint.Messages;
using Xunit;

namespace DRANOZA.Parnian.Tests.SharePoint
{
    [Collection("SharePoint")]
    public class SharePointJobTests
    {
        static void RunConsole(params string[] args)
        {
            Assembly.Load("DRANOZA.Parnian.SharePoint.Console").EntryPoint.Invoke(null, new object[] { args });
        }

        static object App => SharePointModuleContext.Instance.ApplicationServices;

        [Fact]
        public void BuildLangPack_BuildsAndDeploysEveryKindOfFileWithTheUserTranslation()
        {
            using (var hive = new Hive())
            {
                RunConsole("buildlangpack");
                var core = hive.Read("1065", "core.js");
                Assert.Contains("ذخیره", core);
                Assert.Contains("\"Close\"", core);   // no translation: keeps its text
                Assert.Contains("\\\"تایید\\\"", core);   // a quote in the translation stays escaped
                Assert.Contains("مورد جدید", hive.Read("Next", "spclient", "fa-IR", "sp-strings.js"));
                Assert.Contains("مورد جدید", hive.Read("Next", "spclient", "default", "sp-strings.js"));
                Assert.Contains("سایت تیمی", hive.Read("..", "1065", "XML", "WEBTEMP.XML"));
                Assert.True(File.Exists(Path.Combine(hive.Layouts, "1065", "help.htm")));
                Assert.Contains("تنظیمات سایت", hive.Read("..", "..", "Resources", "core.fa-IR.resx"));
                Assert.True(File.Exists(Path.Combine(hive.Layouts, "..", "..", "Resources", "fa-IR", "strings.resources.dll")));
            }
        }

        [Fact]
        public void BuildLangPackForce2016_LeavesOutTheNextFiles()
        {
            using (var hive = new Hive())
            {
                RunConsole("buildlangpack", "Force2016");
                Assert.True(File.Exists(Path.Combine(hive.Layouts, "1065", "core.js")));
                Assert.False(File.Exists(Path.Combine(hive.Layouts, "Next", "spclient", "fa-IR", "sp-strings.js")));
            }
        }

        [Fact]
        public void Build_Command_BuildsOnlyTheNamedFileWithoutDeploying()
        {
            using (var hive = new Hive())
            {
                Assert.Equal(true, Msg<BuildCommand>.Send(App, new BuildCommand { FileName = "core.js", SkipDeploy = true, OutPutFolder = Path.Combine(hive.Root, "out") }));
                Assert.True(File.Exists(Path.Combine(hive.Root, "out", "fa-IR", "Program Files", "Common Files", "microsoft shared", "Web Server Extensions", "16", "TEMPLATE", "LAYOUTS", "1065", "core.js")));
                Assert.False(File.Exists(Path.Combine(hive.Layouts, "1065", "core.js")));
                Assert.False(Directory.Exists(Path.Combine(hive.Layouts, "1065", "..", "Next", "spclient", "fa-IR", "sp-strings.js")));
            }
        }

        [Fact]
        public void Deploy_TransStatus_CheckStatus_Health_License_ReachTheirHandlers()
        {
            using (var hive = new Hive())
            {
                Assert.Equal(true, Msg<InstallCommand>.Send(App, new InstallCommand { Build = true }));
                Assert.Contains("ذخیره", hive.Read("1065", "core.js"));
                Assert.True((int)Msg<TranslationStatusCommand>.Send(App, new TranslationStatusCommand()) >= 4);
                Assert.Equal(false, Msg<CheckStatusCommand>.Send(App, new CheckStatusCommand()));   // licence refused: not active
                Assert.Contains("SharePoint Module is not Active.", Msg<HealthCommand>.Send(App, new HealthCommand()).ToString());
                var request = Path.Combine(hive.Root, "request.txt");
                Assert.Equal(true, Msg<LicenseCommand>.Send(App, new LicenseCommand { Create = true, File = request }));
                Assert.Contains("CPUID=", File.ReadAllText(request));
                Assert.Equal(false, Msg<LicenseCommand>.Send(App, new LicenseCommand { File = request }));
                Assert.False(((ISharePointModuleApplication)App).CheckLicense());
            }
        }

        [Fact]
        public void CommitRollBackVerify_ChangeTheHiveFilesAndRestoreThem()
        {
            using (var hive = new Hive())
            {
                Assert.Equal(true, Msg<SagaCommitCommand>.Send(App, new SagaCommitCommand { Args = "NintexForms" }));
                Assert.Contains("/*Parnian Start*/", hive.Read("NintexForms", "Hijri-AR.js"));
                Assert.Equal(true, Msg<SagaRollBackCommand>.Send(App, new SagaRollBackCommand { Args = "NintexForms" }));
                Assert.DoesNotContain("/*Parnian Start*/", hive.Read("NintexForms", "Hijri-AR.js"));

                Msg<SagaCommitCommand>.Send(App, new SagaCommitCommand { Args = "HeroWebPart" });
                Assert.Contains("translate(50%,-50%", hive.Read("Next", "spclient", "fa-IR", "hero.js"));
                Msg<SagaRollBackCommand>.Send(App, new SagaRollBackCommand { Args = "HeroWebPart" });
                Assert.Contains("translate(-50%,-50%", hive.Read("Next", "spclient", "fa-IR", "hero.js"));

                Msg<SagaCommitCommand>.Send(App, new SagaCommitCommand { Args = "SPDateUtils" });
                Assert.Contains("ParnianPersianCalendar", hive.Read("SP.DateTimeUtil.js"));
                Msg<SagaRollBackCommand>.Send(App, new SagaRollBackCommand { Args = "SPDateUtils" });
                Assert.Equal("var dtu = 1;", hive.Read("SP.DateTimeUtil.js"));

                Msg<InstallCommand>.Send(App, new InstallCommand { Build = true });
                Assert.Equal(true, Msg<SagaCommitCommand>.Send(App, new SagaCommitCommand { Args = "JsFiles" }));
                Assert.Equal(true, Msg<SagaVerifyCommand>.Send(App, new SagaVerifyCommand { Args = "JsFiles" }));
                Assert.Equal(true, Msg<SagaCommitCommand>.Send(App, new SagaCommitCommand { Args = "AdvancedOperations" }));
                // The module is enabled, but without a licence it is not active.
                Msg<SagaCommitCommand>.Send(App, new SagaCommitCommand { Args = "EnableSharePointModule" });
                Assert.Equal(false, Msg<SagaVerifyCommand>.Send(App, new SagaVerifyCommand { Args = "EnableSharePointModule" }));
            }
        }

        [Fact]
        public void Console_PrintsTheErrorThatACommandLogs()
        {
            using (var console = new ConsoleProcess("DRANOZA.Parnian.SharePoint.Console.exe"))
            {
                console.WaitFor("ERROR An error occured: Unknown operation 'Bogus'. Valid operations: EnableSharePointModule", "Commit Bogus");
                console.Type("checklicense");
                console.WaitFor("The command 'checklicense' is disabled.");
                Assert.Equal(0, console.Quit());
            }
        }

        [Fact]
        public void Installer_RunsTheDefaultInstallationWithItsOptionsForm()
        {
            using (var hive = new Hive())
            {
                var timer = new Timer { Interval = 500 };
                timer.Tick += (s, e) => { foreach (var f in Application.OpenForms.OfType<InstallationOptionsForm>().ToList()) f.Close(); };
                timer.Start();
                new MSIInstaller().Install(new System.Collections.Hashtable());
                timer.Stop();
                Assert.Contains("/*Parnian Start*/", hive.Read("NintexForms", "Hijri-AR.js"));
                Assert.Contains("ParnianPersianCalendar", hive.Read("SP.DateTimeUtil.js"));
            }
        }

        [Fact]
        public void SettingsPage_EnableButtonRunsThePersianCalendar()
        {
            using (var hive = new Hive())
            {
                var browser = new DRANOZA.Alvirex.Library.Controls.WebBrowserControl();
                new DRANOZA.Alvirex.SharePoint.UI.SettingsPageController().InitializeControls(browser);
                Assert.Equal("FALSE", browser.GetOrAddControlById("ID_LICENSED").Value);
                browser.GetOrAddControlById("ID_ENABLE_MODULE").ClickElement();
                Assert.Contains("/*Parnian Start*/", hive.Read("NintexForms", "Hijri-AR.js"));
                browser.GetOrAddControlById("ID_DISABLE_MODULE").ClickElement();
                Assert.DoesNotContain("/*Parnian Start*/", hive.Read("NintexForms", "Hijri-AR.js"));
                browser.GetOrAddControlById("ID_ADVANCED_DATEUTILS").Value = "True";
                browser.GetOrAddControlById("ID_ADVANCED_RUN").ClickElement();
                Assert.Contains("ParnianPersianCalendar", hive.Read("SP.DateTimeUtil.js"));
            }
        }

        [Fact]
        public void NoArguments_OpensTheModuleWindowWithItsSettingsPage()
        {
            using (new Hive())
            {
                var timer = new Timer { Interval = 1500 };
                Form shown = null;
                timer.Tick += (s, e) => { timer.Stop(); shown = Application.OpenForms.Cast<Form>().FirstOrDefault(); foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
                timer.Start();
                DRANOZA.Alvirex.SharePoint.BeldeTo.SharePoint2016ParnianModule.Instance.Launch("");
                Assert.NotNull(shown);
                Assert.True(File.Exists(Path.Combine(((DRANOZA.Alvirex.Library.Controls.WebBrowserForm2)shown).Browser.HTMLModulePath, "settings.htm")));
            }
        }
    }
}
