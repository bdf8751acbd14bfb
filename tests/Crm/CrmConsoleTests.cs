using System.IO;
using System.Linq;
using Stubs.CrmServer;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>The CRM console commands, each typed as at the console and reaching its handler.</summary>
    [Collection("Crm")]
    public class CrmConsoleTests
    {
        [Fact]
        public void StatusReportsEachHealthCheck()
        {
            var output = CrmProgram.Execute("Status");
            Assert.Contains("DateJs Fixup", output);
            Assert.Contains("IsLicensed:'False'", output);
            Assert.Contains("Please review logs for more details...", output);
        }

        [Fact]
        public void ConnectReachesTheOrganizationAndRefusesAUserWithoutDomain()
        {
            Assert.Contains("Connected to organization 'testorg'", CrmProgram.Execute(@"Connect testorg /user dom\admin /pass p"));
            Assert.Contains("'domain\\user' format", CrmProgram.Execute("Connect testorg /user admin /pass p"));
            Assert.Contains("Failed to connect", CrmProgram.Execute(@"Connect nosuchorg /user dom\admin /pass p"));
        }

        [Fact]
        public void RunWithoutOperationListsTheRegisteredSagasAndRefusesAnUnknownOne()
        {
            var list = CrmProgram.Execute("Run");
            foreach (var op in new[] { "DateJsFixup", "AppUIFixup", "ProvisionPersianLanguage", "PersianDateSqlClr", "BuildXmlFiles", "PostDeployStaticFiles", "PostDeployWebResources", "UploadTranslation", "PersianDateEnableModule" })
                Assert.Contains(op, list);
            Assert.Contains("Operation Not Found: NoSuchStep", CrmProgram.Execute("Run NoSuchStep"));
        }

        [Fact]
        public void DateJsFixupPatchesVerifiesAndRollsBack()
        {
            var date = CrmProgram.Web(@"_static/_controls/datetime/date.js");
            Assert.Contains("Verify DateJsFixup: Failed", CrmProgram.Execute("Verify DateJsFixup"));
            Assert.Contains("Run DateJsFixup: Succeeded", CrmProgram.Execute("Run DateJsFixup /o testorg"));
            Assert.Contains("AlvirexPersianDate", File.ReadAllText(date));
            Assert.True(File.Exists(CrmProgram.Web(@"_static/_controls/datetime/date-original-backup.js")));
            Assert.Contains("Verify DateJsFixup: Succeeded", CrmProgram.Execute("Verify DateJsFixup"));
            Assert.Contains("RollBack DateJsFixup: Succeeded", CrmProgram.Execute("RollBack DateJsFixup"));
            Assert.DoesNotContain("AlvirexPersianDate", File.ReadAllText(date));
        }

        [Fact]
        public void AppJsFixupAddsPersianToTheRightToLeftLanguagesAndRollsBack()
        {
            var legacy = CrmProgram.Web(@"uclient/scripts/legacy.js");
            Assert.Contains("Commit AppUIFixup: Succeeded", CrmProgram.Execute("Commit AppUIFixup"));
            Assert.Contains("[1037,1065,1025]", File.ReadAllText(legacy));
            Assert.Contains("RollBack AppUIFixup: Succeeded", CrmProgram.Execute("RollBack AppUIFixup"));
            Assert.DoesNotContain("Alvirex", File.ReadAllText(legacy));
        }

        [Fact]
        public void ProvisionPersianLanguageProvisions1065InTheOrganization()
        {
            CrmProgram.Execute(@"Connect testorg /user dom\admin /pass p");
            Assert.Contains("Succeeded", CrmProgram.Execute("Run ProvisionPersianLanguage /o testorg"));
            Assert.Contains(1065, CrmServerStandIn.Current.Organizations["testorg"].Provisioned);
        }

        [Fact]
        public void StaticFilesWritesTheArchiveStaticsIntoCrmWeb()
        {
            Assert.Contains("Succeeded", CrmProgram.Execute("Run PostDeployStaticFiles /o testorg"));
            Assert.True(File.Exists(CrmProgram.Web(@"_static/_controls/datetime/date-persian.js")));
        }
    }

    [CollectionDefinition("Crm", DisableParallelization = true)]
    public class CrmCollection { }
}
