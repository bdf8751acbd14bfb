using System.IO;
using System.Linq;
using System.Text;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using Xunit;

namespace DRANOZA.Parnian.Tests.CrmTranslation
{
    [Collection("Crm")]
    public class BuildLangPackTests
    {
        [Fact]
        public void BuildLangPack_TakesTheLabelsOfTheServersTranslationArchive()
        {
            var translation = ExcelXmlFile.Template.Clone();
            var label = translation.LocalizedLabels.AppendLabel();
            label.EntityNameCell.Value = "contact";
            label.ObjectIdCell.Value = "608861bc-50a4-4c5f-a02c-21fe1943e2cf";
            label.ObjectColumnNameCell.Value = "DisplayName";
            label.En = "Contact";
            label.Fa = "مخاطب ما";
            translation.GetResourceWorksheet("Reporting", true).AddOrUpdateEx("Reporting.Report", "Report", "گزارش ما");
            var zip = new TranslationZipFile();
            zip.AddFile("CrmTranslations.xml", translation.XmlDocument.OuterXml);
            string archive = Path.Combine(CrmTranslationFixture.Root, "LangPacks", "CrmTranslation.zip");
            zip.SaveAs(archive);
            try
            {
                Assert.Contains("Run BuildLangPack: Succeeded", CrmTranslationFixture.Run("Run BuildLangPack /o testorg"));
                var built = Directory.GetFiles(Path.Combine(CrmTranslationFixture.Root, "LangPacks"), "*", SearchOption.AllDirectories).Where(x => x.Contains("1065")).ToList();
                Assert.Contains("description=\"مخاطب ما\"", File.ReadAllText(built.Single(x => x.EndsWith("contact.xml"))));
                var satellite = File.ReadAllBytes(built.Single(x => x.EndsWith("Microsoft.Crm.Reporting.resources.dll")));
                Assert.Contains("گزارش ما", Encoding.UTF8.GetString(satellite));
            }
            finally
            {
                File.Delete(archive);
            }
        }
    }
}
