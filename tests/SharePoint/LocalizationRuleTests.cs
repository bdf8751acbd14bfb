using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRANOZA.Alvirex.SharePoint;
using DRANOZA.Alvirex.SharePoint.Localization;
using Xunit;

namespace DRANOZA.Parnian.Tests.SharePoint
{
    [Collection("SharePoint")]
    public class LocalizationRuleTests
    {
        static ILocalizationServices Localization => SharePointModuleContext.Instance.ApplicationServices.LocalizationServices;

        [Fact]
        public void EachJsParser_TranslatesItsOwnLayout()
        {
            using (var hive = new Hive())
            {
                // A webpack bundle goes to the SPClient reader, whatever else it holds.
                Hive.Write(Path.Combine(hive.Layouts, "Next", "spclient", "en-US", "bundle.js"),
                    "/* WEBPACK */ define(\"x\",[],function(){ (window.webpackJsonp=[]).push([[1],{2:function(e){e.exports={save:\"Save\",\"up\":\"Upload\"}}}]); });");
                var ok = Localization.Build(o => { o.BuildFilter = f => f.FileType != LocalizationFileTypes.ResourceAssembly; });
                Assert.True(ok);
                var bundle = hive.Read("Next", "spclient", "fa-IR", "bundle.js");
                Assert.Contains("save:\"ذخیره\"", bundle);
                Assert.Contains("\"up\":\"Upload\"", bundle);
                Assert.Contains("Strings.STS.L_Save=\"ذخیره\"", hive.Read("1065", "core.js"));
                Assert.Contains("newItem: \"مورد جدید\"", hive.Read("Next", "spclient", "fa-IR", "sp-strings.js"));
            }
        }

        [Fact]
        public void SettingsPageExport_WritesTheStringsOfEveryKindOfFile()
        {
            using (var hive = new Hive())
            {
                var file = Path.Combine(hive.Root, "export.xml");
                var browser = new DRANOZA.Alvirex.Library.Controls.WebBrowserControl();
                new DRANOZA.Alvirex.SharePoint.UI.SettingsPageController().InitializeControls(browser);
                browser.GetOrAddControlById("ID_TRANSLATION_OUTFILE").Value = file;
                var timer = new Timer { Interval = 500 };   // closes the "exported" message
                timer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
                timer.Start();
                browser.GetOrAddControlById("ID_EXPORT_TRANSLATION").ClickElement();
                timer.Stop();
                var exported = File.ReadAllText(file);
                foreach (var text in new[] { "L_Close", "upload", "Team Site", "Site Settings", "Goodbye" })
                    Assert.Contains(text, exported);
            }
        }

        [Fact]
        public void MalformedFarsiJs_FailsVerification_AndTryFixPutsTheInvariantBack()
        {
            using (var hive = new Hive())
            {
                Hive.Write(Path.Combine(hive.Layouts, "1065", "core.js"), "Strings.STS.L_Save = \"ذخیره\"; var x = {a:1;");
                var file = Localization.GetFiles(x => x.Name.EndsWith("core.js"), true).Single();
                Assert.False(file.Verify(false));
                Assert.True(file.Verify(true));
                Assert.Equal(File.ReadAllText(Path.Combine(hive.Layouts, "1033", "core.js")), hive.Read("1065", "core.js"));
            }
        }
    }
}
