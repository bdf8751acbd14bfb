using System.Diagnostics;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Office;
using DRANOZA.Alvirex.Office.StandIn;
using Xunit;

namespace DRANOZA.Parnian.Tests.Office
{
    [Collection("Office")]
    public class AddinRegistrationTests : OfficeMachine
    {
        [Fact]
        public void EnableAddin_WritesLoadBehaviourInBothHives_AndOfficeLoadsTheAddin()
        {
            Install(Word);
            var word = OfficeHelper.Instance.GetAllInstalled().Single(x => x.Name == OfficeApplicationNames.Word);

            Assert.True(word.EnableAddin());
            foreach (var currentUser in new[] { false, true })
            {
                var key = Key(OfficeApplicationNames.Word, currentUser);
                Assert.Equal(AddinLoadBehaviour.LoadAtStartUpAutomatically, key.LoadBehavior);
                Assert.Equal(AddinLoadBehaviour.LoadAtStartUpAutomatically, key.ForceLoadBehavior);
            }
            Assert.IsAssignableFrom<IOfficeManagedComHelper>(OfficeApplicationStandIn.Start(Word));

            Assert.True(word.DisableAddin());
            Assert.Equal(AddinLoadBehaviour.DoNotLoadAutomatically, Key(OfficeApplicationNames.Word, false).LoadBehavior);
            Assert.Equal(AddinLoadBehaviour.DoNotLoadAutomatically, Key(OfficeApplicationNames.Word, true).ForceLoadBehavior);
            Assert.Null(OfficeApplicationStandIn.Start(Word));
        }

        [Fact]
        public void EnableAddin_OnAnApplicationNotInstalled_FailsAndWritesNothing()
        {
            var excel = OfficeHelper.Instance.GetAddinHelper(OfficeApplicationNames.Excel, OfficeApplicationVersions.Office2016, Bitness.X64);

            Assert.False(excel.IsInstalled);
            Assert.False(excel.EnableAddin());
            Assert.False(Key(OfficeApplicationNames.Excel, true).IsOpen);
        }

        [Fact]
        public void IsAddinEnabled_TheCurrentUserValueWins_ElseTheMachineValue()
        {
            Install(Word);
            var word = OfficeHelper.Instance.GetAddinHelper(OfficeApplicationNames.Word, OfficeApplicationVersions.Office2016, Bitness.X64);
            Assert.True(word.EnableAddin());

            word.GetCurrentUserRegistrySettings(true, true).LoadBehavior = AddinLoadBehaviour.LoadAtStartUpManually;
            Assert.False(word.IsAddinEnabled());

            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(word.CurrentUser.Path);
            Assert.True(word.IsAddinEnabled());
        }

        [Fact]
        public void InAnOfficeProcessOfItsOwn_TheCallBackStartsTheLibraryAndRunsTheLicenceCheck()
        {
            var log = Path.Combine(Path.GetTempPath(), "office-com-log-" + System.Guid.NewGuid().ToString("N"));
            var bin = System.AppDomain.CurrentDomain.BaseDirectory;
            var code = string.Format("var cb = (DRANOZA.Alvirex.Office.IOfficeManagedComHelper)System.Activator.CreateInstance(\"{0}\", \"{1}\").Unwrap();"
                + " System.Console.WriteLine(cb.Execute(\"checklicense PRIMAVERA17\")); cb.Execute(\"help\");",
                OfficeApplicationStandIn.CallbackAssembly, OfficeApplicationStandIn.CallbackClass);
            var info = new ProcessStartInfo("csharp", string.Format("-r:\"{0}\" -e '{1}'", Path.Combine(bin, "DRANOZA.Parnian.Office.dll"), code))
            { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["MONO_PATH"] = bin;
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + log;
            using (var p = Process.Start(info))
            {
                var output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000));
                Assert.StartsWith("0", output);
                Assert.Contains("checklicense", output);
            }
            Assert.Contains(Directory.GetFiles(log, "*", SearchOption.AllDirectories),
                f => File.ReadAllText(f).Contains("Faled to verify license for : 'CheckLicense(ModuleName=PRIMAVERA17)'"));
            Directory.Delete(log, true);
        }
    }
}
