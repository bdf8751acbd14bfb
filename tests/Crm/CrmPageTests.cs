using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Modules;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>The module page, bound through its controller by element id.</summary>
    [Collection("Crm")]
    public class CrmPageTests
    {
        [Fact]
        public void ModulePageCheckLicenseReportsTheRefusal()
        {
            CrmProgram.Execute("help");
            var module = AlvirexModule.Instance;
            module.InitializeControls();
            var box = module.Browser.GetOrAddControlById("ID_MESSAGE_BOX");
            box.Visible = false;
            module.Browser.GetOrAddControlById("ID_CHECK_LICENSE").ClickElement();
            Assert.True(box.Visible);
            Assert.Equal("MSGBOX_LICENSE_FAILED", module.Browser.GetOrAddControlById("ID_MESSAGE_BOX_TEXT").Value);
        }
    }
}
