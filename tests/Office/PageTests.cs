using System.IO;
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
        static string Page(string name)
        {
            using (var s = typeof(ParnianModule).Assembly.GetManifestResourceStream("DRANOZA.Alvirex.Office.Pages." + name))
                return new StreamReader(s).ReadToEnd();
        }

        [Fact]
        public void SettingsPage_BindsEveryElementOfItsPage_AndNoDomainIsStoredInverted()
        {
            var browser = new WebBrowserControl();
            var settings = new SettingPageController();
            settings.InitializeControls(browser);

            var page = Page("Settings.htm");
            Assert.All(browser.WebControls, x => Assert.Contains("id=\"" + x.Id + "\"", page));
            Assert.Equal(19, browser.WebControls.Count);

            settings.Controls.NoDomain.ValueAsBool = true;
            settings.Controls.NoDomain.PerformClick();
            Assert.False(GlobalInsance.Default.NativeLibraryServices.RootConfigReadBoolean("NoDomain", true));
        }

        [Fact]
        public void PrimaveraPage_BindsItsDiagnosticsButton()
        {
            var browser = new WebBrowserControl();
            new PrimaveraPageController(ParnianOfficeContext.Instance).InitializeControls(browser);

            Assert.Equal("BTN_PRIMAVREA_DIAGNOSTICS", browser.WebControls.Single().Id);
            Assert.Contains("id=\"BTN_PRIMAVREA_DIAGNOSTICS\"", Page("primavera.htm"));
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

            settings.Controls.RegisterAddin.PerformClick();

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

            settings.Controls.ApplyWindowsSettings.PerformClick();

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
