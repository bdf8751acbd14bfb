using System.IO;
using System.Linq;
using DRANOZA.Alvirex.P6EPPM;
using DRANOZA.Alvirex.Saga;
using Xunit;

namespace DRANOZA.Parnian.Tests.P6EPPM
{
    [Collection("P6EPPM")]
    public class OverrideTests
    {
        readonly P6EPPMFixture fx;

        public OverrideTests(P6EPPMFixture fx)
        {
            this.fx = fx;
        }

        string PathOf(string fileName)
        {
            return Path.Combine(fx.WorkingFolder, fileName);
        }

        [Fact]
        public void InstallModuleWritesEveryOverrideAndUninstallRemovesThem()
        {
            var overrides = fx.Configuration.GetOverrides();
            Assert.Equal(new[] { "app-spy.js", "TeamWeb.PrimUtils.js", "TeamWeb_Resource_Strings_fa.json" }, overrides.Select(x => x.FileName).ToArray());

            Assert.Equal(SagaStatus.Success, fx.Services.GetInstallModuleSaga().ExecuteEx());
            foreach (var model in overrides)
                Assert.True(new FileInfo(PathOf(model.FileName)).Length > 0, model.FileName);
            Assert.Contains("تاریخ", File.ReadAllText(PathOf("TeamWeb_Resource_Strings_fa.json")));

            Assert.Equal(SagaStatus.Success, fx.Services.GetUnInstallModuleSaga().ExecuteEx());
            foreach (var model in overrides)
                Assert.False(File.Exists(PathOf(model.FileName)), model.FileName);
        }

        [Fact]
        public void AnExistingOverrideFileIsKeptUnlessOverrideExisting()
        {
            var c = P6EPPMConfiguration.Constants.AppSpyFileName;
            Directory.CreateDirectory(fx.WorkingFolder);
            File.WriteAllText(PathOf(c), "edited");

            Assert.Equal(PathOf(c), fx.Services.GetOverridingResourcePath(c, P6EPPMConfiguration.Constants.AppSpy_ResourceName, false));
            Assert.Equal("edited", File.ReadAllText(PathOf(c)));

            Assert.Equal(PathOf(c), fx.Services.GetOverridingResourcePath(c, P6EPPMConfiguration.Constants.AppSpy_ResourceName, true));
            Assert.Contains("AlvirexP6EPPM", File.ReadAllText(PathOf(c)));
            File.Delete(PathOf(c));
        }

        [Fact]
        public void AResourceNotEmbeddedGivesNoPathAndNoFile()
        {
            Assert.Null(fx.Services.GetOverridingResourcePath("none.js", "none.js", true));
            Assert.False(File.Exists(PathOf("none.js")));
        }
    }
}
