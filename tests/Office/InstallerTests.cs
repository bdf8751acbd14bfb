using System.Collections;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Office;
using DRANOZA.Alvirex.Saga;
using Xunit;

namespace DRANOZA.Parnian.Tests.Office
{
    [Collection("Office")]
    public class InstallerTests : OfficeMachine
    {
        static IParnianOfficeContext Context => ParnianOfficeContext.Instance;

        [Fact]
        public void Install_RegistersTheAddinInEveryInstalledApplication_AndPutsParnianOnStartUp()
        {
            Install(Word);

            // The installer shows a message box on failure; a run that does not end in time is a failure.
            var run = System.Threading.Tasks.Task.Run(() => new Installer().Install(new Hashtable()));
            Assert.True(run.Wait(120000), "the installer did not finish");

            Assert.True(Context.StartUpHelper.IsParnianOnStartup());
            Assert.True(OfficeHelper.Instance.GetAddinHelper(OfficeApplicationNames.Word, OfficeApplicationVersions.Office2016, Bitness.X64).IsAddinEnabled());
        }

        [Fact]
        public void StartUpStep_AddsTheEntry_AndRunInReverseRemovesIt()
        {
            var step = Context.StartUpHelper.GetSagaAction(false);

            Assert.Equal(SagaStatus.Success, step.ExecuteEx());
            Assert.True(Context.StartUpHelper.IsParnianOnStartup());
            Assert.Equal(SagaStatus.Success, step.ExecuteEx(x => x.Operation = SagaOperations.Reverse));
            Assert.False(Context.StartUpHelper.IsParnianOnStartup());
        }

        [Fact]
        public void ServiceStep_FailsWhenTheServiceProgramIsMissing()
        {
            var step = new OfficeInstallationHelper().ConfigureWindowsServiceInstallationSaga();

            Assert.Equal(SagaStatus.Failed, step.ExecuteEx());
            Assert.False(new ParnianInstallationServices().IsWindowsServiceInstalled());
        }

        [Fact]
        public void NativeLibraryStep_LoadsTheLibraryFromBesideTheModule_AndWindowsModuleStepEnablesIt()
        {
            var helper = new OfficeInstallationHelper();

            Assert.Equal(SagaStatus.Success, helper.ConfigureNativeLibrarySaga(null).ExecuteEx());
            Assert.Equal(SagaStatus.Success, helper.ConfigureWindowsModuleSaga(null).ExecuteEx());
            Assert.True(Context.GetParnianContext().ApplicationServices.IsLibraryModuleActive());
            Assert.Equal(SagaStatus.Success, helper.ConfigureWindowsModuleSaga(null).ExecuteEx(x => x.Operation = SagaOperations.Reverse));
            Assert.False(Context.GetParnianContext().ApplicationServices.IsLibraryModuleActive());
        }
    }
}
