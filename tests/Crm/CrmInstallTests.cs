using System;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.CRM2016;
using Stubs.CrmServer;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>The installation steps that build files or write into the CRM server, and the installer's custom action.</summary>
    [Collection("Crm")]
    public class CrmInstallTests
    {
        [Fact]
        public void BuildXmlFilesBuildsThePersianPackFromTheEnglishOne()
        {
            var account = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alvirex.CRM", "LangPacks", "1065", "sql", "8", "Metadata", "xml", "account.xml");
            File.Delete(account);
            Assert.Contains("Run BuildXmlFiles: Succeeded", CrmProgram.Execute("Run BuildXmlFiles /o testorg"));
            var xml = File.ReadAllText(account);
            Assert.Contains("languagecode=\"1065\"", xml);
            Assert.Contains("description=\"حساب\"", xml);
        }

        [Fact]
        public void PostDeployWebResourcesAddsPersianCopiesOfTheArabicResources()
        {
            Assert.Contains("Run PostDeployWebResources: Succeeded", CrmProgram.Execute("Run PostDeployWebResources /o testorg"));
            var resources = CrmServerStandIn.Current.Organizations["testorg"].Table("webresource").Values;
            Assert.Contains(resources, x => x.GetAttributeValue<string>("name") == "new_/scripts/labels.1065.js" && x.GetAttributeValue<int>("languagecode") == 1065);
            Assert.Contains(resources, x => x.GetAttributeValue<string>("name") == "Main_system_library.1065.resx");
        }

        [Fact]
        public void DeployAssembliesPutsTheDelaySignedSatellitesInTheGac()
        {
            Assert.Contains("Run BuildAssemblies: Succeeded", CrmProgram.Execute("Run BuildAssemblies /o testorg"));
            Assert.Contains("Run DeployFiles: Succeeded", CrmProgram.Execute("Run DeployFiles /o testorg"));
            Assert.Contains("Run DeployAssemblies: Succeeded", CrmProgram.Execute("Run DeployAssemblies /o testorg"));
        }

        [Fact]
        public void RunEndsWhenTheJobEndsAndReportsNoTimeout()
        {
            CrmProgram.Execute("help");
            object reported = null;
            Action<int, object> progress = (p, s) => { if (s is Exception) reported = s; };
            Assert.False(CRMUtility.Instance.Run(() => false, progress, null, false, 10, 1));
            Assert.Null(reported);
            Assert.False(CrmModuleUtils.Instance.Run(() => { throw new IOException(); }, progress, null, true, 10, 1));
            Assert.False(CRMUtility.Instance.Run(() => { throw new IOException(); }, progress, null, true, 10, 1));
            Assert.Null(reported);
        }

        [Fact]
        public void XCopyWithoutACallbackReportsAFileItCouldNotCopy()
        {
            var source = Path.Combine(CrmProgram.Root, "xcopy-source");
            var target = Path.Combine(CrmProgram.Root, "xcopy-target");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "a");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "sub"), "x"); // a file where the folder should go
            Assert.False(FileSystemServices.XCopy(Path.Combine(source, "*.*"), target + "/"));
        }

        [Fact]
        public void VerifyReportsTheModuleThatIsNotEnabled()
        {
            Assert.Contains("Verify PersianDateEnableModule: Failed", CrmProgram.Execute("Verify PersianDateEnableModule"));
        }

        [Fact]
        public void TheSetupCustomActionStopsAtTheRefusedLicence()
        {
            CrmProgram.Execute("help");
            var directory = Environment.CurrentDirectory;
            try { Assert.Throws<InstallException>(() => GN_Alvirex_Crm2016.DOInstall()); }
            finally { Environment.CurrentDirectory = directory; }
        }
    }
}
