using System.Linq;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Modules;
using DRANOZA.Alvirex.Office;
using Xunit;

namespace DRANOZA.Parnian.Tests.Office
{
    [Collection("Office")]
    public class PageTests : OfficeMachine
    {
        [Fact]
        public void SettingsPage_NoDomainIsStoredInverted()
        {
            var settings = new SettingPageController();
            settings.InitializeControls(new WebBrowserControl());

            settings.Controls.NoDomain.ValueAsBool = true;
            settings.Controls.NoDomain.ClickElement();
            Assert.False(GlobalInsance.Default.NativeLibraryServices.RootConfigReadBoolean("NoDomain", true));
        }

        [Fact]
        public void PrimaveraPage_DiagnosticsButtonRunsTheChecks_AndTheDongleIsRefused()
        {
            var browser = new WebBrowserControl();
            new PrimaveraPageController(ParnianOfficeContext.Instance).InitializeControls(browser);
            PrimaveraDiagnosticContext.Default.LicenseChecked = true;

            browser.GetOrAddControlById("BTN_PRIMAVREA_DIAGNOSTICS").ClickElement();

            Assert.False(PrimaveraDiagnosticContext.Default.LicenseChecked);
        }

        [Fact]
        public void RegisterAddinButton_EnablesTheCheckedApplications_AndDisablesTheOthers()
        {
            Install(Word);
            Install(Excel);
            var settings = new SettingPageController();
            settings.InitializeControls(new WebBrowserControl());
            settings.Controls.Word.Value = "True";
            settings.Controls.Excel.Value = "False";

            settings.Controls.RegisterAddin.ClickElement();

            Assert.Equal(AddinLoadBehaviour.LoadAtStartUpAutomatically, Key(OfficeApplicationNames.Word, true).LoadBehavior);
            Assert.Equal(AddinLoadBehaviour.DoNotLoadAutomatically, Key(OfficeApplicationNames.Excel, true).LoadBehavior);
        }

        [Fact]
        public void ApplyWindowsSettingsButton_FollowsTheStartUpCheckbox()
        {
            var settings = new SettingPageController();
            settings.InitializeControls(new WebBrowserControl());
            settings.Controls.WindowsService.Value = "False";
            settings.Controls.ChkWindowsStartUp.ValueAsBool = true;

            settings.Controls.ApplyWindowsSettings.ClickElement();

            Assert.True(ParnianOfficeContext.Instance.StartUpHelper.IsParnianOnStartup());
        }

        class Tray : IParnianApplication, IParnianTrayIcon
        {
            public readonly ContextMenuStrip Menu = new ContextMenuStrip();
            public ContextMenuStrip GetContextMenu() => Menu;
            public IParnianTrayIcon TrayIcon => this;
            public ToolStripMenuItem GetMenuItem(string Name) => Menu.Items.Find(Name, true).OfType<ToolStripMenuItem>().FirstOrDefault();
            public void AddModuleMenuItem(IParnianModule module, ToolStripMenuItem item) => Menu.Items.Add(item);
            public void DisplayBaloonWindow(IParnianModule module, string Caption, string Message, string url, System.Drawing.Bitmap Icon) { }
        }

        [Fact]
        public void TheModuleAddsItsTrayItems_AndTheOfficeSubmenuOnlyOnce()
        {
            var tray = new Tray();
            tray.Menu.Items.Add(new ToolStripMenuItem("Settings") { Name = ParnianModule.MNU_Settings });

            Assert.True(ParnianModule.Instance.InitializeInParnianApplication(tray));
            Assert.True(ParnianModule.Instance.InitializeInParnianApplication(tray));

            Assert.Equal(2, tray.Menu.Items.Find("PRIMAVERA", false).Length);
            Assert.Equal(7, tray.GetMenuItem(ParnianModule.MNU_OfficeModuleMenu).DropDownItems.Count);
            Assert.Single(tray.Menu.Items.Find(ParnianModule.MNU_OfficeModuleMenu, false));
        }
    }
}
