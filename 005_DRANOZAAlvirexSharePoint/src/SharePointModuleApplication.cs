using System;
using System.Linq;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Saga;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using DRANOZA.Alvirex.SharePoint.Installation;
using DRANOZA.Alvirex.SharePoint.Installation.Saga;
using DRANOZA.Alvirex.SharePoint.Localization;
using DRANOZA.Alvirex.SharePoint.Messages;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// The module's application and domain services, and the handler of its console commands.
    /// </summary>
    internal partial class SharePointModuleApplication : ISharePointModuleDomain,
        IMessageHandler<BuildCommand>, IMessageHandler<CheckStatusCommand>, IMessageHandler<HealthCommand>,
        IMessageHandler<TranslationStatusCommand>, IMessageHandler<InstallCommand>, IMessageHandler<ConsoleCommand>,
        IMessageHandler<OpenUICommand>, IMessageHandler<LicenseCommand>, IMessageHandler<SagaCommitCommand>,
        IMessageHandler<SagaRollBackCommand>, IMessageHandler<SagaVerifyCommand>
    {
        static ILogger log = GNExtensions.GetLogger(typeof(SharePointModuleApplication));

        ISharePointModuleContext Context { get { return SharePointModuleContext.Instance; } }

        /// <summary>Resolving the application (as the console's start does) brings up the module's context and its registrations.</summary>
        public SharePointModuleApplication() { GC.KeepAlive(SharePointModuleContext.Instance); }

        #region ISharePointModuleDomain
        public IInstallationServices InstallationHelper { get { return Context.Resolve<IInstallationServices>(); } }
        public IInstallationServices InstallationServices { get { return InstallationHelper; } }
        public IParnianModuleEx ParnianModule { get { return SharePoint2016ParnianModule.Instance; } }
        public ILocalzationServiceContext LocalizationServiceContext { get { return Context.GetContext<ILocalzationServiceContext>(); } }
        public IInstallationContext InstallationContext { get { return Context.Resolve<IInstallationContext>(); } }
        public ILocalizationServices LocalizationServices { get { return Context.Resolve<ILocalizationApplication>(); } }
        #endregion

        #region ISharePointModuleServices
        public bool ExcecuteDefaultInstallationSaga(Action<InstallationOptions> configure)
        {
            var options = InstallationOptions.Instance;
            if (configure != null) configure(options);
            return ExecuteInstallationSaga(InstallationServices.GetSaga(options, "InstallSaga"));
        }

        public void ExcuteCommandLine(string cmdLine)
        {
            GlobalContext.GetService<DRANOZA.Alvirex.Net20.ILib20Application>().ExecuteCommandLine(cmdLine);
        }

        public bool ExecuteInstallationSaga(ISagaAction sagaAction, Action<SagaExecutionContext> configureContext)
        {
            return sagaAction.ExecuteAsBoolean(ctx =>
            {
                if (configureContext != null) configureContext(ctx);
            });
        }

        public bool ExecuteInstallationSaga(ISagaAction sagaAction)
        {
            return ExecuteInstallationSaga(sagaAction, ctx => ctx.UseDefaultInteractiveDialogue());
        }

        /// <summary>The licence state the native module manager reports.</summary>
        public bool CheckLicense()
        {
            var module = ParnianModule;
            module.ReadStatus(true);
            return module.Islicensed;
        }

        /// <summary>No preliminary fixup of this module asks for a restart.</summary>
        public bool ShouldRestartDueToPriliminrayFixups()
        {
            return false;
        }
        #endregion

        #region Console commands
        static void Say(string format, params object[] args)
        {
            System.Console.WriteLine(format, args);
            log.InfoFormat(format, args);
        }

        /// <summary>Builds the language pack with the command's switches.</summary>
        public void Handle(IMessageContext<BuildCommand> context)
        {
            var cmd = context.GetMessage();
            var options = new LocalizationBuildOptions().Defaults();
            options.BuildAssemblies = !cmd.SkipAssemblies;
            options.BuildResxFiles = !cmd.SkipResxFiles;
            options.BuildJsFiles = options.BuildNextSPClientJSFiles = !cmd.SkipJsFiles;
            options.ApplyUserTranslation = !cmd.SkipTranslation;
            options.Deploy = !cmd.SkipDeploy;
            options.UserTranslationFileName = string.IsNullOrEmpty(cmd.TranslationFile) ? options.GetDegaultTranslationFileName() : cmd.TranslationFile;
            if (!string.IsNullOrEmpty(cmd.OutPutFolder)) options.RootFolder = cmd.OutPutFolder;
            if (!string.IsNullOrEmpty(cmd.FileName))
                options.BuildFilter = x => Context.Utils.WildCardMatch(System.IO.Path.GetFileName(x.Name), cmd.FileName) || Context.Utils.WildCardMatch(x.Name, cmd.FileName);
            var result = LocalizationServices.Build(options);
            Say("Build {0}. Output: {1}", result ? "succeeded" : "failed", options.GetOutputFolder());
            context.Reply(result);
        }

        public void Handle(IMessageContext<CheckStatusCommand> context)
        {
            var m = SharePoint2016ParnianModule.Instance;
            m.RecalculateStatus();
            Say("SharePoint module '{0}': Active: {1}, Enabled: {2}, Licensed: {3}, Valid: {4}, Persian calendar: {5}",
                m.Name, m.IsActive, m.IsEnabled, m.Islicensed, m.IsValid, InstallationServices.IsPersinCalendarAdded());
            context.Reply(m.IsActive);
        }

        public void Handle(IMessageContext<HealthCommand> context)
        {
            var report = new DRANOZA.Alvirex.StatusReporting.StatusReport();
            new SharePointHealthCheck(Context).ReportStatus(report);
            Say("{0}", report.ToString());
            context.Reply(report);
        }

        /// <summary>How many strings the user's translation covers.</summary>
        public void Handle(IMessageContext<TranslationStatusCommand> context)
        {
            var options = new LocalizationBuildOptions().Defaults();
            options.UserTranslationFileName = options.GetDegaultTranslationFileName();
            if (System.IO.File.Exists(options.UserTranslationFileName))
            {
                options.UserTranslation = new ExcelTranslationFile();
                options.UserTranslation.Load(System.IO.File.ReadAllText(options.UserTranslationFileName));
            }
            var files = LocalizationServices.GetFiles(null, true);
            files.ForEach(x => ((LocalizationFile)x).Options = options);
            var table = new LocalizationTable();
            files.ForEach(x => table.Merge(x.GetResourceTable(true)));
            var translated = table.Entries.Count(x => !string.IsNullOrEmpty(x.FarsiTranslation) || (!string.IsNullOrEmpty(x.Farsi_InPlace) && x.Farsi_InPlace != x.English));
            Say("Files: {0}, Strings: {1}, Translated: {2}, Untranslated: {3}, Translation file: {4}", files.Count, table.Entries.Count, translated, table.Entries.Count - translated, options.UserTranslationFileName);
            context.Reply(translated);
        }

        /// <summary>Deploys the language pack; with Build it is built in place first.</summary>
        public void Handle(IMessageContext<InstallCommand> context)
        {
            var options = InstallationOptions.Instance;
            options.InPlaceBuild = context.GetMessage().Build;
            var result = InstallationServices.GetSaga(options, "LangPackSaga").ExecuteAsBoolean();
            Say("Deploy {0}.", result ? "succeeded" : "failed");
            context.Reply(result);
        }

        public void Handle(IMessageContext<ConsoleCommand> context)
        {
            new DRANOZA.Alvirex.Controls.ConsoleForm().ShowDialog();
        }

        public void Handle(IMessageContext<OpenUICommand> context)
        {
            SharePoint2016ParnianModule.Instance.Launch("");
        }

        /// <summary>Create writes the licence request to File; otherwise the licence in File is checked.</summary>
        public void Handle(IMessageContext<LicenseCommand> context)
        {
            var cmd = context.GetMessage();
            var result = SharePoint2016ParnianModule.Instance.LicenseCommand(cmd.Create, cmd.File);
            Say("License {0}: {1}", cmd.Create ? "request" : "check", result ? "done" : "failed");
            context.Reply(result);
        }

        InstallationSagaBase GetOperation(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                Say("Valid operations: {0}", string.Join(", ", Installation.InstallationServices.SagaNames));
                return null;
            }
            return ((Installation.InstallationServices)InstallationServices).GetInstallationSaga(InstallationOptions.Instance, name.Trim());
        }

        public void Handle(IMessageContext<SagaCommitCommand> context)
        {
            var saga = GetOperation(context.GetMessage().Args);
            if (saga == null) return;
            var result = saga.Commit(null, InstallationOptions.Instance);
            Say("Commit '{0}': {1}", saga.Name, result ? "succeeded" : "failed");
            context.Reply(result);
        }

        public void Handle(IMessageContext<SagaRollBackCommand> context)
        {
            var saga = GetOperation(context.GetMessage().Args);
            if (saga == null) return;
            var result = saga.Rollback(null, InstallationOptions.Instance);
            Say("RollBack '{0}': {1}", saga.Name, result ? "succeeded" : "failed");
            context.Reply(result);
        }

        public void Handle(IMessageContext<SagaVerifyCommand> context)
        {
            var saga = GetOperation(context.GetMessage().Args);
            if (saga == null) return;
            var result = saga.Verify(null, InstallationOptions.Instance);
            saga.HealthMessages.ForEach(x => Say("\t{0}", x));
            Say("Verify '{0}': {1}", saga.Name, result ? "healthy" : "unhealthy");
            context.Reply(result);
        }
        #endregion
    }
}
