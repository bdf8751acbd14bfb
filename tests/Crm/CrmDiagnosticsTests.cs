using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Modules;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>The module's diagnostic items, run as the Diagnostics form runs them.</summary>
    [Collection("Crm")]
    public class CrmDiagnosticsTests
    {
        [Fact]
        public void TheItemsFindTheCrmServerInstallAndRemoveFaDateAndReportTheLicenceRefused()
        {
            CrmProgram.Execute("help");
            var items = AlvirexModule.Instance.DiagnosticItems.ToDictionary(x => x.GetType().Name, x => x);
            Assert.True(items["IsMicrosoftCRMInstalled"].Install());
            Assert.True(items["Is_faDate_JS_Installed"].Install());
            Assert.True(File.Exists(CrmProgram.Web(@"_static/_controls/datetime/fadate.js")));
            Assert.True(items["Is_faDate_JS_Installed"].Uninstall());
            Assert.False(File.Exists(CrmProgram.Web(@"_static/_controls/datetime/fadate.js")));
            Assert.False(items["IsCRMLicenseValid"].Install());
        }
    }
}
