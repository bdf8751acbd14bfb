using System.Text;
using DRANOZA.Alvirex.Office;
using Microsoft.Win32;
using Xunit;

namespace DRANOZA.Parnian.Tests.Office
{
    [Collection("Office")]
    public class HealthTests : OfficeMachine
    {
        [Fact]
        public void CheckHealth_RestoresLoadBehavior_AndTakesTheAddinOffTheDisabledList()
        {
            Install(Excel);
            var excel = OfficeHelper.Instance.GetAddinHelper(OfficeApplicationNames.Excel, OfficeApplicationVersions.Office2016, Bitness.X64);
            Assert.True(excel.EnableAddin());
            excel.GetLocalMachineRegistrySettings(true, true).LoadBehavior = AddinLoadBehaviour.LoadAtStartUpManually;
            excel.GetCurrentUserRegistrySettings(true, true).LoadBehavior = AddinLoadBehaviour.DoNotLoadAutomatically;
            using (var disabled = Registry.CurrentUser.CreateSubKey(Resiliency(Excel) + @"\DisabledItems"))
                disabled.SetValue("1A2B", Encoding.UTF8.GetBytes("c:\\office\\alvirex.connect.dll\0"), RegistryValueKind.Binary);

            var result = excel.CheckHealth();

            Assert.True(result.RanToCompletion, result.Message);
            Assert.Equal(AddinLoadBehaviour.LoadAtStartUpAutomatically, Key(OfficeApplicationNames.Excel, false).LoadBehavior);
            Assert.Equal(AddinLoadBehaviour.LoadAtStartUpAutomatically, Key(OfficeApplicationNames.Excel, true).LoadBehavior);
            using (var disabled = Registry.CurrentUser.OpenSubKey(Resiliency(Excel) + @"\DisabledItems"))
                Assert.Empty(disabled.GetValueNames());
            using (var keep = Registry.CurrentUser.OpenSubKey(Resiliency(Excel) + @"\DoNotDisableAddinList"))
                Assert.Equal(1, keep.GetValue("Alvirex.Connect"));
        }

        [Fact]
        public void CheckHealth_LeavesAnAddinTheUserSwitchedOff()
        {
            Install(Excel);
            var excel = OfficeHelper.Instance.GetAddinHelper(OfficeApplicationNames.Excel, OfficeApplicationVersions.Office2016, Bitness.X64);
            Assert.True(excel.DisableAddin());

            var result = excel.CheckHealth();

            Assert.Equal(HealthStatus.NotDetermined, result.Status);
            Assert.Equal(AddinLoadBehaviour.DoNotLoadAutomatically, Key(OfficeApplicationNames.Excel, true).LoadBehavior);
        }
    }
}
