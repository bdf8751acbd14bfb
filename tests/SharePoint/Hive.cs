using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint;

namespace DRANOZA.Parnian.Tests.SharePoint
{
    /// <summary>
    /// A small SharePoint 16 hive in a temp folder (the layout the module reads), with the user's
    /// translation in LangPack\SPTranslation.xml, and the module pointed at it.
    /// </summary>
    public class Hive : IDisposable
    {
        public readonly string Root, ProgramFiles, Layouts;

        public Hive()
        {
            Root = Path.Combine(Path.GetTempPath(), "sphive-" + Guid.NewGuid().ToString("N"));
            ProgramFiles = Path.Combine(Root, "ProgramFiles");
            var h = Path.Combine(ProgramFiles, "Common Files", "microsoft shared", "Web Server Extensions", "16");
            Layouts = Path.Combine(h, "TEMPLATE", "LAYOUTS");
            Write(Path.Combine(Layouts, "1033", "core.js"), "Type.registerNamespace(\"Strings\");\r\nStrings.STS.L_Save = \"Save\";\r\nStrings.STS.L_Close = \"Close\";\r\nStrings.STS.L_Ok = \"OK\";\r\n");
            Write(Path.Combine(Layouts, "1033", "help.htm"), "<html>Help</html>");
            Write(Path.Combine(Layouts, "Next", "spclient", "en-US", "sp-strings.js"), "define(\"sp-strings\", [], function () { return { newItem: \"New item\", upload: \"Upload\" }; });");
            Write(Path.Combine(Layouts, "Next", "spclient", "default", "sp-strings.js"), "define(\"sp-strings\", [], function () { return { newItem: \"New item\" }; });");
            Write(Path.Combine(Layouts, "Next", "spclient", "fa-IR", "hero.js"), "x.style.transform=\"translate(-50%,-50%)\";");
            Write(Path.Combine(Layouts, "NintexForms", "Hijri-AR.js"), "var hijri = 1;");
            Write(Path.Combine(Layouts, "SP.DateTimeUtil.js"), "var dtu = 1;");
            Write(Path.Combine(Layouts, "SP.DateTimeUtil.debug.js"), "var dtu = 1;");
            Write(Path.Combine(h, "TEMPLATE", "1033", "XML", "WEBTEMP.XML"), "<?xml version=\"1.0\"?><Templates><Template Name=\"STS\" ID=\"1\"><Configuration ID=\"0\" Title=\"Team Site\" Description=\"Work\" DisplayCategory=\"Collaboration\" /></Template></Templates>");
            Directory.CreateDirectory(Path.Combine(h, "Resources", "en-US"));
            using (var w = new ResXResourceWriter(Path.Combine(h, "Resources", "core.resx")))
                w.AddResource("SiteSettings", "Site Settings");
            WriteSatellite(Path.Combine(h, "Resources", "en-US"));
            Write(Path.Combine(Root, "LangPack", "SPTranslation.xml"), Workbook(
                new[] { "Save", "ذخیره" }, new[] { "New item", "مورد جدید" }, new[] { "Team Site", "سایت تیمی" },
                new[] { "Site Settings", "تنظیمات سایت" }, new[] { "Hello", "سلام" }, new[] { "OK", "\"تایید\"" }));
            Environment.SetEnvironmentVariable("PARNIAN_SP_PROGRAMFILES", ProgramFiles);
            SimpleConfiguration<SharePointModuleConfiguration>.Current.ProgramFilesFolder = ProgramFiles;
            Environment.CurrentDirectory = Root;
            DRANOZA.Alvirex.SharePoint.Installation.InstallationOptions.Instance = new DRANOZA.Alvirex.SharePoint.Installation.InstallationOptions();
            // The current build options (what the program's run uses) follow this hive's folder.
            var current = SimpleConfiguration<DRANOZA.Alvirex.SharePoint.Localization.LocalizationBuildOptions>.Current;
            current.RootFolder = null;
            current.BuildFilter = null;
            current.Recalculate();
        }

        public string Read(params string[] path) => File.ReadAllText(Path.Combine(Layouts, Path.Combine(path)));

        public static void Write(string file, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        static string Workbook(params string[][] rows)
        {
            Func<string, string> cell = x => "<Cell><Data ss:Type=\"String\">" + x + "</Data></Cell>";
            var xml = "<?xml version=\"1.0\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Strings\"><Table>";
            xml += "<Row>" + cell("File") + cell("Table") + cell("Key") + cell("En") + cell("Fa") + cell("Prs") + "</Row>";
            foreach (var r in rows) xml += "<Row>" + cell("") + cell("") + cell("") + cell(r[0]) + cell(r[1]) + cell("") + "</Row>";
            return xml + "</Table></Worksheet></Workbook>";
        }

        /// <summary>An en-US satellite assembly "strings.resources.dll" with one string table.</summary>
        static void WriteSatellite(string folder)
        {
            var name = new AssemblyName("strings.resources") { CultureInfo = new System.Globalization.CultureInfo("en-US"), Version = new Version(16, 0, 0, 0) };
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            var module = builder.DefineDynamicModule("strings.resources.dll", "strings.resources.dll");
            var writer = module.DefineResource("Strings.en-US.resources", "");
            writer.AddResource("Greeting", "Hello");
            writer.AddResource("Bye", "Goodbye");
            builder.Save("strings.resources.dll");
        }

        public void Dispose()
        {
            try { Environment.CurrentDirectory = Path.GetTempPath(); Directory.Delete(Root, true); } catch { }
        }
    }
}
