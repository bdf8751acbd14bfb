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
        public void TheAddinReachesItsCallBackByClassName_AndTheCallBackRunsCommandLines()
        {
            var callback = (IOfficeManagedComHelper)System.Activator.CreateInstance(
                OfficeApplicationStandIn.CallbackAssembly, OfficeApplicationStandIn.CallbackClass).Unwrap();

            Assert.Equal(0, callback.Execute("help"));
        }
    }
}
