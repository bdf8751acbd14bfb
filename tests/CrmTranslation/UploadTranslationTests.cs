using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using Stubs.CrmServer;
using Xunit;

namespace DRANOZA.Parnian.Tests.CrmTranslation
{
    /// <summary>
    /// Runs the console's UploadTranslation once: an organization with Persian provisioned and 150
    /// English-only labels, a translation file giving each a Persian text, and a SplitSize of 50.
    /// </summary>
    public class UploadTranslationRun
    {
        public readonly OrganizationState Organization;
        public readonly Dictionary<string, string> Expected = new Dictionary<string, string>();

        public UploadTranslationRun()
        {
            var english = new Dictionary<string, string>();
            var translation = ExcelXmlFile.Template.Clone();
            for (int i = 0; i < 150; i++)
            {
                string id = new Guid(i + 1, 0, 0, new byte[8]).ToString();
                english["new_entity" + i + "|" + id + "|DisplayName"] = "Label " + i;
                var label = translation.LocalizedLabels.AppendLabel();
                label.EntityNameCell.Value = "new_entity" + i;
                label.ObjectIdCell.Value = id;
                label.ObjectColumnNameCell.Value = "DisplayName";
                label.En = "Label " + i;
                label.Fa = "برچسب " + i;
                Expected["new_entity" + i + "|" + id + "|DisplayName"] = label.Fa;
            }
            Organization = CrmTranslationFixture.NewOrganization(english, 1065);
            var zip = new TranslationZipFile();
            zip.AddFile("CrmTranslations.xml", translation.XmlDocument.OuterXml);
            string file = Path.Combine(CrmTranslationFixture.Root, Organization.Name + "-upload.zip");
            zip.SaveAs(file);

            // The upload works on the organization the console is connected to.
            CrmTranslationFixture.Run($"Connect {Organization.Name} /user CONTOSO\\admin /pass secret");
            CrmTranslationFixture.Run($"UploadTranslation /ServerUrl={CrmTranslationFixture.ServerUrl} /Organization={Organization.Name} /UserName=CONTOSO\\admin /Password=secret /TranslationFile={file} /SplitSize=50");
        }
    }

    [Collection("Crm")]
    public class UploadTranslationTests : IClassFixture<UploadTranslationRun>
    {
        readonly UploadTranslationRun run;

        public UploadTranslationTests(UploadTranslationRun run)
        {
            this.run = run;
        }

        OrganizationState Organization
        {
            get { return CrmServerStandIn.Current.Organizations[run.Organization.Name]; }
        }

        [Fact]
        public void UploadTranslation_ImportsPersianLabelsAndPublishes()
        {
            var org = Organization;
            Assert.All(run.Expected, x => Assert.Equal(x.Value, org.Labels[x.Key][1065]));
            Assert.True(org.PublishCount > 0);
        }

        [Fact]
        public void SplitSizeBelowMinimum_SplitsByOneHundred()
        {
            // 150 labels in parts of 100 (not 50): two imports.
            var imports = typeof(OrganizationState).GetProperty("ImportCount");
            Assert.True(imports != null, "the stand-in counts ImportTranslation requests (OrganizationState.ImportCount)");
            Assert.Equal(2, (int)imports.GetValue(Organization));
        }

        [Fact]
        public void MissingTranslationFile_FailsTheUpload()
        {
            Assert.Contains("UploadTranslation: Failed", CrmTranslationFixture.Run($"UploadTranslation /ServerUrl={CrmTranslationFixture.ServerUrl} /Organization={run.Organization.Name} /UserName=CONTOSO\\admin /Password=secret /TranslationFile=/nonexistent.zip"));
        }
    }
}
