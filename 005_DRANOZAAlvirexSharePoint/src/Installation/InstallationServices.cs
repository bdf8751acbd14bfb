using System;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.Installation.Saga;
using DRANOZA.Alvirex.SharePoint.Localization;

namespace DRANOZA.Alvirex.SharePoint.Installation
{
    /// <summary>
    /// Builds the installation sagas by name: the single steps (EnableSharePointModule, JsFiles,
    /// HeroWebPart, NintexForms, SPDateUtils, AdvancedOperations) and the operations made of them
    /// (PersianCalendar, RemovePersianCalendar, LangPackSaga, AddPersianLanguageSaga, InstallSaga,
    /// VerificationSaga).
    /// </summary>
    internal class InstallationServices : IInstallationServices
    {
        static ILogger log = GNExtensions.GetLogger(typeof(InstallationServices));

        public static readonly string[] SagaNames = { "EnableSharePointModule", "JsFiles", "HeroWebPart", "NintexForms", "SPDateUtils", "AdvancedOperations", "PersianCalendar", "RemovePersianCalendar", "LangPackSaga", "AddPersianLanguageSaga", "InstallSaga", "VerificationSaga" };

        static ISharePointModuleContext Context { get { return SharePointModuleContext.Instance; } }

        public ISagaAction GetSaga(InstallationOptions context, string sagaName)
        {
            return GetInstallationSaga(context ?? InstallationOptions.Instance, sagaName);
        }

        internal InstallationSagaBase GetInstallationSaga(InstallationOptions options, string sagaName)
        {
            var ctx = Context;
            switch ((sagaName ?? "").ToLowerInvariant())
            {
                case "enablesharepointmodule": return new EnableModuleSaga(options, ctx);
                case "jsfiles": return new JsFilesSaga(options, ctx);
                case "herowebpart": return new HeroWebPartSaga(options, ctx);
                case "nintexforms": return new NintexFormsFixupSaga(options, ctx);
                case "spdateutils": return new DateUtilsJsFixUpSaga(options, ctx);
                case "advancedoperations": return new AdvancedOperationsSaga(options, ctx);
                case "persiancalendar": return PersianCalendar(options, "PersianCalendar");
                case "removepersiancalendar":
                    var remove = PersianCalendar(options, "RemovePersianCalendar");
                    remove.Reverse = true;
                    return remove;
                case "langpacksaga":
                case "addpersianlanguagesaga":
                    return new LangPackSaga(options, ctx) { Name = sagaName };
                case "installsaga":
                    var install = new CompositeInstallationSaga("InstallSaga", options, ctx);
                    if (options.InstallLangPack || options.InPlaceBuild) install.Add(new LangPackSaga(options, ctx));
                    if (options.InstallPersianDate) foreach (var step in PersianCalendar(options, "PersianCalendar").Steps) install.Add(step);
                    return install;
                case "verificationsaga":
                    var verify = new CompositeInstallationSaga("VerificationSaga", options, ctx)
                        .Add(new EnableModuleSaga(options, ctx)).Add(new JsFilesSaga(options, ctx))
                        .Add(new HeroWebPartSaga(options, ctx)).Add(new NintexFormsFixupSaga(options, ctx)).Add(new DateUtilsJsFixUpSaga(options, ctx));
                    verify.Action = x => verify.Verify(x, options) ? SagaStatus.Success : SagaStatus.Failed;
                    return verify;
            }
            throw new ArgumentException(string.Format("Unknown operation '{0}'. Valid operations: {1}", sagaName, string.Join(", ", SagaNames)));
        }

        CompositeInstallationSaga PersianCalendar(InstallationOptions options, string name)
        {
            var ctx = Context;
            return new CompositeInstallationSaga(name, options, ctx)
                .Add(new EnableModuleSaga(options, ctx))
                .Add(new DateUtilsJsFixUpSaga(options, ctx))
                .Add(new NintexFormsFixupSaga(options, ctx))
                .Add(new HeroWebPartSaga(options, ctx));
        }

        public bool Install(InstallationOptions options)
        {
            return GetSaga(options, "InstallSaga").ExecuteAsBoolean();
        }

        public bool AddPersianCalendarToSPDateUtil()
        {
            var helper = new SPDateUtilsHelper(Context);
            return helper.OverrideWithLatestPatch(false) & helper.OverrideWithLatestPatch(true);
        }

        public bool RemovePersianCalendarToSPDateUtil()
        {
            var helper = new SPDateUtilsHelper(Context);
            return helper.UnOverrideWithLatestPatch(false) & helper.UnOverrideWithLatestPatch(true);
        }

        public bool IsPersinCalendarAdded()
        {
            return new SPDateUtilsHelper(Context).IsPatched(false);
        }

        public bool FixWorkflowActions()
        {
            log.WarnFormat("Workflow actions fix is not available on this host.");
            return false;
        }

        public bool VerifyLocalizationSourceFolder(InstallationOptions options)
        {
            var folder = Path.Combine((options ?? InstallationOptions.Instance).GetInstallationSourceFolder(), "Program Files");
            return Directory.Exists(folder) && Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Any();
        }
    }

    /// <summary>
    /// The language pack: built in place with the options' build settings (and deployed), or taken
    /// from the shipped pack archive, then its JavaScript files deployed. Roll back puts back the
    /// hive files the deployment replaced.
    /// </summary>
    internal class LangPackSaga : InstallationSagaBase
    {
        static ILogger log = GNExtensions.GetLogger(typeof(LangPackSaga));

        public LangPackSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "LangPackSaga";
            DisplayName = "Persian Language Pack";
            Description = "Builds and deploys the Persian language pack.";
        }

        ILocalizationServices Localization { get { return Context.ApplicationServices.LocalizationServices; } }

        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var build = options.InPlaceBuildOpions;
            if (context != null && context.Dialogue != null)
                build.ProgressCallBack = (a, b) => { context.Dialogue.StatusLabel = a; context.Dialogue.StatusProgress = b; return true; };
            if (options.InPlaceBuild)
            {
                build.Deploy = options.DeployJs || options.DeployResx || options.DeployAssemblies;
                return Localization.Build(build);
            }
            var zip = SimpleConfiguration<LocalizationConfiguration>.Current.GetLangPackZipFileName(build.LangCode);
            if (File.Exists(zip))
            {
                Directory.CreateDirectory(build.GetOutputFolder());
                CompressionHelper.DecompressToDirectory(zip, build.GetOutputFolder(), null);
            }
            if (!Context.DomainServices.InstallationHelper.VerifyLocalizationSourceFolder(options))
            {
                log.ErrorFormat("Language pack not found: {0}", zip);
                return false;
            }
            return !options.DeployJs || new JsFilesSaga(options, Context).Commit(context, options);
        }

        protected override bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var restored = 0;
            foreach (LocalizationFile file in Localization.GetFiles(null, true))
                if (file.RestoreBackup(options.InPlaceBuildOpions.LangCode)) restored++;
            log.InfoFormat("{0} localized files restored from their backups.", restored);
            return true;
        }

        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var files = Localization.GetFiles(null, false);
            var missing = files.Where(x => !File.Exists(((LocalizationFile)x).GetInputPath(options.InPlaceBuildOpions.LangCode))).ToList();
            if (missing.Count == 0) Healthy(string.Format("{0} localized files found.", files.Count));
            else Unhealthy(string.Format("{0} of {1} localized files missing, e.g. {2}", missing.Count, files.Count, missing[0].Name));
            return missing.Count == 0;
        }
    }
}
