using DRANOZA.Alvirex.CRM2016.Health;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Messages;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.StatusReporting;
using System;
using System.Linq;
using Modules = DRANOZA.Alvirex.Modules;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Application and domain services of the CRM module: builds and runs the installation sagas,
    /// reaches the module's licence and enable state, and handles the module's console commands.
    /// </summary>
    internal partial class CrmModuleApplication : ICrmModuleDomain,
        IMessageHandler<ConnectCommand>,
        IMessageHandler<SagaCommand>,
        IMessageHandler<SagaCommitCommand>,
        IMessageHandler<SagaRollBackCommand>,
        IMessageHandler<SagaVerifyCommand>,
        IMessageHandler<ExportTranslationCommand>,
        IMessageHandler<UploadTranslationCommand>
    {
        protected static readonly ILogger logger = typeof(CrmModuleApplication).GetLogger();

        ICrmModuleContext Context { get { return CrmModuleContext.Instance; } }

        public IInstallationContext InstallationContext { get { return Context.InstallationContext; } }

        public ITranslationContext TranslationContext { get { return Context.TranslationContext; } }

        public ITranslationApplicationServices TranslationServices { get { return TranslationContext.ApplicationServices; } }

        public IInstallationServices InstallationServices { get { return InstallationContext.ApplicationServices; } }

        ISagaFactory SagaFactory { get { return (ISagaFactory)CrmModuleContext.Instance.ObjectFactory; } }

        static GetInstallationSagaOptions GetOptions(Action<GetInstallationSagaOptions> configure)
        {
            var options = new GetInstallationSagaOptions();
            options.ResetToDefaults();
            configure?.Invoke(options);
            if (options.Configure != null) options.Configure(InstallationOptions.Current);
            return options;
        }

        /// <summary>
        /// The steps the options select, in installation order: licence, build, deploy, web statics,
        /// post-deploy (provision, upload translation, web resources, SQL), Persian date, IISRESET.
        /// </summary>
        public ISagaAction GetInstallationSaga(Action<GetInstallationSagaOptions> configure)
        {
            var options = GetOptions(configure);
            var factory = SagaFactory;
            var saga = new SagaAction();
            saga.DisplayName = CrmModuleResources.OPERATION_INSTALL;
            if (options.CheckLicense)
                saga.AddAction(GetCheckLicenseSaga());
            if (options.Build)
                saga.AddAction(factory.GetBuildLangPackSaga(options));
            if (options.Deploy)
            {
                if (options.DeployFiles) saga.AddAction(factory.GetDeployFilesSaga(options));
                if (options.DeployAssemblies) saga.AddAction(factory.GetDeployAssembliesSaga(options));
            }
            if (options.DeployWebStatics)
                saga.AddAction(factory.GetDeployStaticsSaga(options));
            if (options.PostDeploy)
            {
                if (options.PostDeployProvision) saga.AddAction(factory.GetPersianLanguageProvisioningSaga(options));
                if (options.PostDeployUploadTranslation) saga.AddAction(factory.GetUploadTranslationSaga(options));
                if (options.PostDeployWebResources) saga.AddAction(factory.GetDeployWebResources(options));
                if (options.PostDeploySql) saga.AddAction(factory.GetSqlClrSaga(options));
            }
            if (options.PersianDate)
                saga.AddAction(factory.GetPersianDateSaga(options));
            if (options.IISReset)
                saga.AddAction(factory.GetIISResetSaga(options));
            return saga;
        }

        public ISagaAction GetBuildSaga(Action<GetInstallationSagaOptions> configure)
        {
            return SagaFactory.GetBuildLangPackSaga(GetOptions(configure));
        }

        SagaAction GetCheckLicenseSaga()
        {
            var saga = new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_CHECK_LICENSE;
            saga.Action = ctx => CheckLicesne() ? SagaStatus.Success : SagaStatus.Failed;
            return saga;
        }

        public ISagaAction GetGenericSaga(Action<InstallationOptions> configure)
        {
            var saga = new SagaAction();
            saga.Action = ctx =>
            {
                var r = InstallationHelper.Instance.Execute(x =>
                {
                    ctx.ContextObject = x;
                    configure?.Invoke(x);
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Failed;
            };
            return saga;
        }

        public bool ExecuteDefaultInstallationSaga()
        {
            return GetInstallationSaga(null).ExecuteAsBoolean();
        }

        public bool ExecuteDefaultUninstallSaga()
        {
            return GetInstallationSaga(x => { x.Build = false; x.Deploy = false; x.CheckLicense = false; })
                .ExecuteAsBoolean(ctx => ctx.Operation = SagaOperations.Rollback);
        }

        /// <summary>
        /// Strong-name verification skipping must be in place before the delay-signed satellites
        /// load: true when it was just enabled (a restart is needed), false when it already was,
        /// null when it could not be enabled.
        /// </summary>
        public bool? ShouldRestartDueToPriliminrayFixups()
        {
            var utils = Context.Utils;
            if (utils.IsVerificationSkippingEnabled()) return false;
            return utils.EnableVerificationSkipping() ? true : (bool?)null;
        }

        public void DisplayLicenseManagementForm()
        {
            Modules.AlvirexModule.Instance.LicenceManagement();
        }

        public bool CheckLicesne()
        {
            return NativeLibraryHelper.CheckLicense(Modules.AlvirexModule.Instance.Name);
        }

        public bool IsModuleEnabled()
        {
            var module = Modules.AlvirexModule.Instance;
            module.ReadStatus(true);
            return module.IsEnabled;
        }

        public bool EnableModule()
        {
            return Modules.AlvirexModule.Instance.DoEnable();
        }

        public bool DisableModule()
        {
            return Modules.AlvirexModule.Instance.DoDisable();
        }

        public bool ExceuteEnableAlvirexModuleSaga()
        {
            return InstallationContext.GetInstallerTask(KnownOperations.PersianDateEnableModule).Execute(InstallationContext.Options);
        }

        /// <summary>
        /// Saves the latest translation archive, or only its CrmTranslations.xml when zipFile is false.
        /// </summary>
        public bool ExportTranslation(string fileName, bool zipFile = false)
        {
            var zip = UtilsEx.GetLatestTranslationZip();
            if (zip == null) return false;
            if (zipFile)
                zip.SaveAs(fileName);
            else
            {
                var xl = zip.GetExcelXmlFile();
                if (xl == null) return false;
                xl.Save(fileName);
            }
            return System.IO.File.Exists(fileName);
        }

        #region command handlers

        public void Handle(IMessageContext<StatusCommmand> context)
        {
            var report = new StatusReport();
            Context.GetService<ICrmHealth>().ReportStatus(report);
            System.Console.WriteLine(report.GetString());
        }

        public void Handle(IMessageContext<ConnectCommand> context)
        {
            var command = context.GetMessage();
            var options = InstallationOptions.Current;
            if (!string.IsNullOrWhiteSpace(command.Organization)) options.OrganizationName = command.Organization;
            options.UserName = command.User;
            options.Password = command.Pass;
            try
            {
                // With no organization the ask form is offered, as the help says.
                var service = GN_Alvirex_Crm2016.TryGetValidOrganizationService(options, true, string.IsNullOrWhiteSpace(command.Organization));
                if (service != null)
                    System.Console.WriteLine("Connected to organization '{0}' at '{1}'. UserId: {2}", service.OrganizationName, options.ServerUrl, service.GetUserId());
                else
                    System.Console.WriteLine("Failed to connect to organization '{0}' at '{1}'.", options.OrganizationName, options.ServerUrl);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        public void Handle(IMessageContext<SagaCommand> context)
        {
            var command = context.GetMessage();
            RunSaga("Run", string.IsNullOrWhiteSpace(command.O) ? command.Args : command.Args + " /o " + command.O, SagaOperations.Commit, true);
        }

        public void Handle(IMessageContext<SagaCommitCommand> context)
        {
            RunSaga("Commit", context.GetMessage().Args, SagaOperations.Commit, false);
        }

        public void Handle(IMessageContext<SagaRollBackCommand> context)
        {
            RunSaga("RollBack", context.GetMessage().Args, SagaOperations.Rollback, false);
        }

        public void Handle(IMessageContext<SagaVerifyCommand> context)
        {
            RunSaga("Verify", context.GetMessage().Args, SagaOperations.Verify, false);
        }

        /// <summary>
        /// args is "[operation] [/o organization]". No operation lists the registered installer
        /// sagas. Each verb calls the registered saga of the operation; Run also reaches the
        /// installation helper's other operations (TestConnection, BuildLangPack, IISRESET...).
        /// </summary>
        void RunSaga(string verb, string args, SagaOperations operation, bool useHelper)
        {
            var tokens = (args ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var o = tokens.FindIndex(x => x.Equals("/o", StringComparison.OrdinalIgnoreCase));
            string organization = null;
            if (o >= 0)
            {
                organization = o + 1 < tokens.Count ? tokens[o + 1] : null;
                tokens.RemoveRange(o, Math.Min(2, tokens.Count - o));
            }
            var options = InstallationContext.Options;
            if (!string.IsNullOrWhiteSpace(organization)) options.OrganizationName = organization;

            if (tokens.Count == 0)
            {
                System.Console.WriteLine("Valid operations:");
                foreach (var saga in InstallationContext.Resolver.ResolveAll<IInstallerSaga>().GroupBy(x => x.Operation).Select(x => x.First()).OrderBy(x => x.Operation.ToString()))
                    System.Console.WriteLine("\t{0,-26} {1}", saga.Operation, saga.DisplayName);
                return;
            }
            var known = InstallationHelper.Instance.GetOperationFromString(tokens[0]);
            if (known == KnownOperations.Unspecifies)
            {
                System.Console.WriteLine("Operation Not Found: {0}. Enter '{1}' without arguments to get a list of valid operations.", tokens[0], verb);
                return;
            }
            bool result;
            var task = InstallationContext.GetInstallerTask(known);
            if (task == null && useHelper)
                result = InstallationHelper.Instance.Execute(x => { x.Operation = known; x.Module = Modules.AlvirexModule.Instance; }).Success;
            else
            {
                if (task == null)
                {
                    System.Console.WriteLine("Operation Not Found: {0}. Probably it is not correctly registered.", known);
                    return;
                }
                // Through the saga engine, which gives the saga its execution context (Context).
                result = task.ExecuteAsBoolean(ctx => { ctx.Operation = operation; ctx.UseDefaultInteractiveDialogue(); });
            }
            System.Console.WriteLine("{0} {1}: {2}", verb, known, result ? "Succeeded" : "Failed");
        }

        public void Handle(IMessageContext<ExportTranslationCommand> context)
        {
            var command = context.GetMessage();
            var file = TranslationServices.BuildTranslationZipFile(string.IsNullOrWhiteSpace(command.FileName) ? "CrmTranslation.zip" : command.FileName, x =>
            {
                if (!string.IsNullOrWhiteSpace(command.ServerUrl)) x.ServerUrl = command.ServerUrl;
                if (!string.IsNullOrWhiteSpace(command.Organization)) x.OrganizationName = command.Organization;
                if (command.UserName != null) x.UserName = command.UserName;
                if (command.Password != null) x.Password = command.Password;
            });
            System.Console.WriteLine(string.IsNullOrWhiteSpace(file) ? "ExportTranslation: Failed" : string.Format("ExportTranslation: '{0}'", file));
        }

        public void Handle(IMessageContext<UploadTranslationCommand> context)
        {
            var command = context.GetMessage();
            var result = false;
            try
            {
                result = InstallationContext.GetInstallerTask(KnownOperations.UploadTranslation).Execute(x =>
                {
                    if (!string.IsNullOrWhiteSpace(command.ServerUrl)) x.ServerUrl = command.ServerUrl;
                    if (!string.IsNullOrWhiteSpace(command.Organization)) x.OrganizationName = command.Organization;
                    if (command.UserName != null) x.UserName = command.UserName;
                    if (command.Password != null) x.Password = command.Password;
                    if (!string.IsNullOrWhiteSpace(command.TranslationFile)) x.UserTranslationArchive = TranslationServices.OpenTranslationZipFile(command.TranslationFile);
                    if (command.SplitSize > 0) x.DeployOptions.SplitSize = command.SplitSize;
                    x.DeployOptions.SkipRibbonCustomization = command.SkipRibbonCustomization ? 1 : 0;
                });
            }
            catch (Exception ex)
            {
                // A missing or invalid translation file ends as the saga's own failures do.
                logger.ErrorFormat("An error occured while trying to 'UploadTranslation'. Error: '{0}'", ex.Message);
            }
            System.Console.WriteLine("UploadTranslation: {0}", result ? "Succeeded" : "Failed");
        }

        #endregion
    }
}
