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
            browser.GetOrAddControlById(LicenseManagementControler.ID_LICENCE_MANAGEMENT).PerformClick();
            timer.Stop();

            Assert.NotNull(opened);
            Assert.Equal("TESTMODULE", opened.ModuleName);
        }

        [Fact]
        public void ControlsAreKeptPerIdAndIndex()
        {
            var browser = new WebBrowserControl();
            var a = browser.GetOrAddControlById("row");
            Assert.Same(a, browser.GetOrAddControlById("row"));
            Assert.Equal("row_2", browser.GetOrAddControlById("row", true, 2).Id);
            Assert.Null(browser.GetOrAddControlById("missing", false));
        }

        [Fact]
        public void ClickAssignmentReplacesAndResetDropsHandlers()
        {
            var control = new WebControl("ID_X");
            int first = 0, second = 0, events = 0;
            control.Click = x => first++;
            control.Click = x => second++;
            control.OnClick += (s, e) => events++;
            control.PerformClick();
            Assert.Equal(new[] { 0, 1, 1 }, new[] { first, second, events });

            control.Reset().PerformClick();
            Assert.Equal(new[] { 0, 1, 1 }, new[] { first, second, events });
        }

        [Fact]
        public void StateIsKeptWithoutAnElement()
        {
            var control = new WebControl("ID_X");
            control.ValueAsBool = true;
            Assert.Equal("True", control.Value);
            control.Value = "false";
            Assert.False(control.ValueAsBool);
            control.Visible = false;
            control.Enabled = false;
            Assert.False(control.Visible);
            Assert.False(control.Enabled);
        }
    }
}
