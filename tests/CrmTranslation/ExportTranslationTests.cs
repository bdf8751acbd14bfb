using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Saga;
using Microsoft.Xrm.Sdk;
using Stubs.CrmServer;
using Xunit;

namespace DRANOZA.Parnian.Tests.CrmTranslation
{
    /// <summary>
    /// Runs the console's ExportTranslation once against an organization without the Persian
    /// language: one label the default translation knows, one it does not, and one without an entity.
    /// </summary>
    public class ExportTranslationRun
    {
        public const string ProjectKey = "new_project|5b7c1d2e-0a41-4b43-9e3e-6f0d0c1a2b3c|DisplayName";
        public const string OrphanId = "0f9d7c88-1111-4e6a-8a51-1c0a9e3e2f10";
        public readonly ExcelXmlFile Result;

        public ExportTranslationRun()
        {
            var org = CrmTranslationFixture.NewOrganization(new Dictionary<string, string>
            {
                { "account|" + CrmTranslationFixture.AccountId + "|DisplayName", "Account" },
                { ProjectKey, "Project" },
                { "|" + OrphanId + "|DisplayName", "Orphan" },
            });
            string file = Path.Combine(CrmTranslationFixture.Root, org.Name + ".zip");
            CrmTranslationFixture.Run($"ExportTranslation /ServerUrl={CrmTranslationFixture.ServerUrl} /Organization={org.Name} /UserName=CONTOSO\\admin /Password=secret /FileName={file}");
            Result = CrmTranslationFixture.ReadArchive(file);
        }
    }

    [Collection("Crm")]
    public class ExportTranslationTests : IClassFixture<ExportTranslationRun>
    {
        readonly ExcelXmlFile result;

        public ExportTranslationTests(ExportTranslationRun run)
        {
            result = run.Result;
        }

        [Fact]
        public void ExportTranslation_FillsPersianColumnFromDefaultTranslationAndResourceAssemblies()
        {
            var account = result.LocalizedLabels.GetByKey(CrmTranslationFixture.AccountId, "account", "DisplayName");
            Assert.Equal("حساب", account.Fa);
            var strings = result.GetResourceWorksheet("Application.Components.Strings", false);
            Assert.Equal("ذخیره", strings.GetByKey("Web.Save").Fa);
            // A resource string no translation knows keeps its invariant text.
            Assert.Equal("Refresh", strings.GetByKey("Web.Refresh").Fa);
        }

        [Fact]
        public void LanguageColumn_IsAddedToSheetsThatLackIt()
        {
            // The organization has no Persian language, so its export had no 1065 column.
            Assert.NotNull(result.LocalizedLabels.GetColumnNumber("1065"));
            Assert.NotNull(result.DisplayStrings.GetColumnNumber("1065"));
            int width = result.LocalizedLabels.Rows[0].Cells.Count;
            Assert.All(result.LocalizedLabels.Labels, x => Assert.Equal(width, x.XmlNode.ChildNodes.Count));
        }

        [Fact]
        public void RowWithoutTranslation_StaysUntranslated()
        {
            var project = result.LocalizedLabels.GetByKey(ExportTranslationRun.ProjectKey.Split('|')[1], "new_project", "DisplayName");
            Assert.Equal("Project", project.En);
            Assert.False(project.IsTranslated);
        }

        [Fact]
        public void RowWithoutEntityName_IsDropped()
        {
            Assert.DoesNotContain(result.LocalizedLabels.Labels, x => x.ObjectId == ExportTranslationRun.OrphanId);
        }

        [Fact]
        public void ExportSaga_FailsWhenTheArchiveCannotBeSaved()
        {
            // The settings page's export saga, writing into a folder that does not exist.
            CrmTranslationFixture.Run("help");
            var export = InstallationOptions.Current.ExportTranslationOptions;
            try
            {
                export.OutPutFileName = Path.Combine(CrmTranslationFixture.Root, "no-such-folder", "out.zip");
                var saga = DRANOZA.GlobalContext.GetService<ITranslationApplicationServices>().GetBuildTranslationZipFileSaga(null, null);
                saga.Execute(x => x.UseDefaultInteractiveDialogue());
                Assert.Equal(SagaStatus.Failed, saga.Status);
            }
            finally
            {
                export.OutPutFileName = null;
            }
        }

        [Fact]
        public void CreateTranslationArchive_KeepsThe1065WebResourcesOfTheOrganization()
        {
            // As the module window runs it with Force Replace unchecked.
            var org = CrmTranslationFixture.NewOrganization(new Dictionary<string, string> { { "account|" + CrmTranslationFixture.AccountId + "|DisplayName", "Account" } });
            foreach (var lcid in new[] { 1025, 1065 })
                org.Table("webresource")[Guid.NewGuid()] = new Entity("webresource") { ["name"] = "new_/labels." + lcid + ".js", ["languagecode"] = lcid, ["webresourcetype"] = new OptionSetValue(3), ["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("var lcid = " + lcid + ";")) };
            CrmServerStandIn.Current.Save();
            string file = Path.Combine(CrmTranslationFixture.Root, org.Name + "-archive.zip");
            var export = InstallationOptions.Current.ExportTranslationOptions;
            try
            {
                export.ReplaceOption = ReplaceOptions.Auto;
                export.OutPutFileName = file;
                CrmTranslationFixture.Run($"Connect {org.Name} /user CONTOSO\\admin /pass secret");
                Assert.Contains("Run CreateTranslationArchive: Succeeded", CrmTranslationFixture.Run($"Run CreateTranslationArchive /o {org.Name}"));
                Assert.Equal("var lcid = 1065;", new TranslationZipFile(file).GetByName("labels.1065.js").GetContentString());
            }
            finally
            {
                export.ReplaceOption = ReplaceOptions.Always;
                export.OutPutFileName = null;
            }
        }
    }
}
