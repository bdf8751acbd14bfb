using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using Xunit;

namespace DRANOZA.Parnian.Tests.Library
{
    public class WebControlTests
    {
        [Fact]
        public void ControllerBindsItsButtonByIdAndTheClickOpensTheLicenceForm()
        {
            var browser = new WebBrowserControl();
            browser.Module = new TestModule();
            new LicenseManagementControler().InitializeControls(browser);

            LicenseManagementForm opened = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (x, y) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is LicenseManagementForm) { opened = (LicenseManagementForm)f; f.Close(); timer.Stop(); return; }
            };
            timer.Start();
            browser.GetOrAddControlById(LicenseManagementControler.ID_LICENCE_MANAGEMENT).ClickElement();
            timer.Stop();

            Assert.NotNull(opened);
            Assert.Equal("TESTMODULE", opened.ModuleName);
        }
    }
}
