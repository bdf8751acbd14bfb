using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Modules;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>The module page and the settings page, bound through their controllers by element id.</summary>
    [Collection("Crm")]
    public class CrmPageTests
    {
        static string Page(string name)
        {
            var assembly = typeof(AlvirexModule).Assembly;
            using (var s = assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().Single(x => x.EndsWith("." + name))))
                return new StreamReader(s).ReadToEnd();
        }

        [Fact]
        public void ModulePageBindsItsElementsAndCheckLicenseReportsTheRefusal()
        {
            CrmProgram.Execute("help");
            var module = AlvirexModule.Instance;
            module.InitializeControls();
            var page = Page("Default.htm");
            Assert.All(module.Browser.WebControls, x => Assert.Contains("id=\"" + x.Id + "\"", page));

            var box = module.Browser.GetOrAddControlById("ID_MESSAGE_BOX");
            box.Visible = false;
            module.Browser.GetOrAddControlById("ID_CHECK_LICENSE").PerformClick();
            Assert.True(box.Visible);
            Assert.Equal("MSGBOX_LICENSE_FAILED", module.Browser.GetOrAddControlById("ID_MESSAGE_BOX_TEXT").Value);
        }

        [Fact]
        public void SettingsPageBindsItsElementsAndShowsTheLicenceFailed()
        {
            CrmProgram.Execute("help");
            var browser = new WebBrowserControl();
            var controller = (BrowserControllerBase)AlvirexModule.Instance.GetController("settings.htm");
            controller.InitializeControls(browser);
            var page = Page("settings.htm");
            Assert.All(browser.WebControls, x => Assert.Contains("id=\"" + x.Id + "\"", page));

            browser.GetOrAddControlById("ID_CHECK_LICENSE").PerformClick();
            Assert.True(browser.GetOrAddControlById("ID_LICENSE_FAILED").Visible);
            Assert.False(browser.GetOrAddControlById("ID_LICENSE_OK").Visible);
        }
    }
}
