/*
 * Static extension helpers for a CRM 2016 installer and tools. They read and change a user's UI
 * language through the usersettings record, and query webresource and customcontrolresource
 * records. Most of them build installation saga steps, where each step runs one InstallationHelper
 * operation and passes its progress to the saga dialogue. Others read the CRM server location from
 * the local machine registry, get a connected organization service (prompting with a form if
 * needed), and load Microsoft.Xrm and Microsoft.Crm assemblies from the working directory once
 * normal probing fails. The static constructor hooks that loader, and GetLogger caches a logger in
 * the one static field.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    using DRANOZA.Alvirex.Collections;
    using DRANOZA.Alvirex.CRM2016.Helpers;
    using DRANOZA.Alvirex.CRM2016.Installation;
    using DRANOZA.Alvirex.CRM2016.Installation.Saga;
    using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
    using DRANOZA.Alvirex.DI;
    using DRANOZA.Alvirex.Library.Services;
    using DRANOZA.Alvirex.Modules;
    using DRANOZA.Alvirex.Saga;
    using DRANOZA.Alvirex.ServiceContext;
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    public static class GN_Alvirex_Crm2016
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE that IsCrmInstalled, GetServerUrl and
        /// GetCRMWebSitePath open; the REGKEY_ value names below are read beneath it.
        /// </summary>
        public const string CRMLocationRegistryPath = @"Software\Microsoft\MSCRM";
        public const string REGKEY_WebSitePath = "WebSitePath";
        public const string REGKEY_InstallationPath = "CRM_Server_InstallDir";
        public const string REGKEY_ServerUrl = "ServerUrl";
        public const string REGKEY_VERIFICATION = @"Software\Microsoft\StrongName\Verification";
        /// <summary>
        /// Logger cached by GetLogger; the other methods that log take their logger as a parameter
        /// instead.
        /// </summary>
        private static DRANOZA.ILogger logger;

        /// <summary>
        /// The runtime runs this once, before the first use of any member of the class. So the
        /// assembly resolver is registered as soon as any helper here is touched, and it is only
        /// asked for assemblies that normal probing could not find.
        /// </summary>
        static GN_Alvirex_Crm2016()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }


        /// <summary>
        /// Reads the whole usersettings row of the user and returns its uilanguageid.
        /// GetAttributeValue&lt;int&gt; yields 0 when the attribute is absent, so 0 means "not set"
        /// rather than an error.
        /// </summary>
        public static int GetUserLanguageId(
            this DRANOZA.Alvirex.CRM2016.IOrganizationServiceEx This,
            Guid? userId
            )
        {
            // A null userId means the connection's current user; if that cannot be found either,
            // the call fails instead of querying with an empty id.
            userId = userId ?? This.GetUserId();
            if (!userId.HasValue)
                throw new Exception("Cannot find current UserId. Probably something is wrong with the CRM connection.");

            var userSettings = This.TryGetService(true, true)
                .Retrieve("usersettings", userId.Value, new Microsoft.Xrm.Sdk.Query.ColumnSet(true));

            int uilanguageid = userSettings.GetAttributeValue<int>("uilanguageid");

            return uilanguageid;
        }

        /// <summary>
        /// Writes uilanguageid only when it differs from the stored value, which saves an Update
        /// round trip when nothing changes. It then reads the value back, so the returned id is
        /// what the server holds, not just the id that was requested.
        /// </summary>
        public static int SetUserLanguageId(
            this DRANOZA.Alvirex.CRM2016.IOrganizationServiceEx This,
            Guid? userId,
            Int32 languageId
            )
        {
            userId = userId ?? This.GetUserId();
            if (!userId.HasValue)
                throw new Exception("Cannot find current UserId. Probably something is wrong with the CRM connection.");

            var userSettings = This.TryGetService(true, true)
                .Retrieve("usersettings", userId.Value, new Microsoft.Xrm.Sdk.Query.ColumnSet(true));

            int current_uilanguageid = userSettings.GetAttributeValue<int>("uilanguageid");

            if (current_uilanguageid != languageId)
            {
                // The entity was retrieved with all columns, so the Update below sends every
                // retrieved attribute back, with only uilanguageid changed.
                userSettings["uilanguageid"] = languageId;
                This.TryGetService(true, true)
                .Update(userSettings);
            }

            // Re-reading through GetUserLanguageId lets callers such as
            // EnsureCurrentUserLanguageIdIs1033 compare the result to the requested id to see
            // whether the change took effect.
            return This.GetUserLanguageId(userId);
        }

        /// <summary>
        /// Returns true only when the user's language, as read back from the server, ends up as
        /// 1033. It first reads, and writes only when the value differs. Any exception, such as a
        /// lost connection or an unknown user, is swallowed and leaves the result false, so callers
        /// must treat false as "not confirmed" rather than as a specific failure.
        /// </summary>
        public static bool EnsureCurrentUserLanguageIdIs1033(
            this IOrganizationServiceEx This
            )
        {
            bool result = false;
            try
            {
                result = This.GetUserLanguageId(null) == 1033;
                if (!result)
                {
                    result = This.SetUserLanguageId(null, 1033) == 1033;
                }
            }
            catch (Exception ex)
            {
            }
            return result;
        }
        /// <summary>
        /// Retrieves every webresource record with all columns and wraps each one in an
        /// XrmWebResource, with no filter applied.
        /// </summary>
        public static IEnumerable<Translation.XrmWebResource> GetAllWebResources(
            this IOrganizationServiceEx This,
            int langCode
            )
        {
            List<Translation.XrmWebResource> result = new List<Translation.XrmWebResource>();


            Microsoft.Xrm.Sdk.IOrganizationService service = This.TryGetService(true, true) as Microsoft.Xrm.Sdk.IOrganizationService;

            Microsoft.Xrm.Sdk.Query.QueryExpression q = new Microsoft.Xrm.Sdk.Query.QueryExpression
            {
                ColumnSet = new Microsoft.Xrm.Sdk.Query.ColumnSet(true),
                EntityName = "webresource",
            };

            var res = service.RetrieveMultiple(q);
            result = res.Entities.Select(x => new Translation.XrmWebResource(x)).ToList();
            return result;
        }

        /// <summary>
        /// Returns web resources tied to one language code, matched in either of two ways joined by
        /// OR. For example, with langCode 1234 a resource named "x_1234_strings.js" matches by its
        /// name, and one whose languagecode is 1234 matches by that field, whatever its name.
        /// </summary>
        public static IEnumerable<Translation.XrmWebResource> GetWebResourcesByLanguageId(
            this IOrganizationServiceEx This,
            int langCode
            )
        {
            List<Translation.XrmWebResource> result = new List<Translation.XrmWebResource>();


            Microsoft.Xrm.Sdk.IOrganizationService service = This.TryGetService(true, true) as Microsoft.Xrm.Sdk.IOrganizationService;

            Microsoft.Xrm.Sdk.Query.QueryExpression q = new Microsoft.Xrm.Sdk.Query.QueryExpression
            {
                ColumnSet = new Microsoft.Xrm.Sdk.Query.ColumnSet(true),
                EntityName = "webresource",
                Criteria = new Microsoft.Xrm.Sdk.Query.FilterExpression(Microsoft.Xrm.Sdk.Query.LogicalOperator.Or),
            };
            // Like with the pattern %…% is a substring match on the decimal text of the code, so
            // any name containing those digits in any position is returned.
            q.Criteria.AddCondition("name", Microsoft.Xrm.Sdk.Query.ConditionOperator.Like, String.Format("%{0}%", langCode));
            q.Criteria.AddCondition("languagecode", Microsoft.Xrm.Sdk.Query.ConditionOperator.Equal, langCode);

            var res = service.RetrieveMultiple(q);
            result = res.Entities.Select(x => new Translation.XrmWebResource(x)).ToList();


            return result;
        }


        /// <summary>
        /// Substring match on the web resource name using Like with the pattern %name%. A % or _
        /// inside name acts as a wildcard, and an empty name becomes "%%", which matches every
        /// record.
        /// </summary>
        internal static IEnumerable<Translation.XrmWebResource> GetWebResourcesByName(this IOrganizationServiceEx This,
           string name)
        {
            List<Translation.XrmWebResource> result = new List<Translation.XrmWebResource>();


            Microsoft.Xrm.Sdk.IOrganizationService service = This.TryGetService(true, true) as Microsoft.Xrm.Sdk.IOrganizationService;

            Microsoft.Xrm.Sdk.Query.QueryExpression q = new Microsoft.Xrm.Sdk.Query.QueryExpression
            {
                ColumnSet = new Microsoft.Xrm.Sdk.Query.ColumnSet(true),
                EntityName = "webresource",
                Criteria = new Microsoft.Xrm.Sdk.Query.FilterExpression(),
            };
            q.Criteria.AddCondition("name", Microsoft.Xrm.Sdk.Query.ConditionOperator.Like, String.Format("%{0}%", name));

            var res = service.RetrieveMultiple(q);


            result = res.Entities.Select(x => new Translation.XrmWebResource(x)).ToList();
            return result;
        }

        /// <summary>
        /// Looks up the customcontrolresource rows linked to one web resource and returns the first
        /// as an XrmCustomControlResource, or null when there is none. No ordering is requested, so
        /// with several matches which one comes first is up to the server.
        /// </summary>
        internal static Translation.XrmCustomControlResource GetCustomControlResourceForWebResource(
            this IOrganizationServiceEx This,
            Guid webResourceId
            )
        {
            Translation.XrmCustomControlResource result = null;

            Microsoft.Xrm.Sdk.IOrganizationService service = This.TryGetService(true, true) as Microsoft.Xrm.Sdk.IOrganizationService;

            Microsoft.Xrm.Sdk.Query.QueryExpression q = new Microsoft.Xrm.Sdk.Query.QueryExpression
            {
                ColumnSet = new Microsoft.Xrm.Sdk.Query.ColumnSet(true),
                EntityName = "customcontrolresource",
                Criteria = new Microsoft.Xrm.Sdk.Query.FilterExpression(),
            };
            q.Criteria.AddCondition("webresourceid", Microsoft.Xrm.Sdk.Query.ConditionOperator.Equal, webResourceId);

            var res = service.RetrieveMultiple(q);
            // The wrapper is built from the entity's attribute collection rather than from the
            // entity itself, unlike the XrmWebResource wrappers above.
            result = res.Entities.Select(x => new Translation.XrmCustomControlResource(x.Attributes)).ToList().FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Sends a ProvisionLanguageRequest for langId and returns true when Execute hands back a
        /// response object. Failures are logged and then rethrown, so a caller sees either true,
        /// false for a null response, or the original exception.
        /// </summary>
        internal static bool ProvisionLanguage(this Microsoft.Xrm.Sdk.IOrganizationService This, int langId, ILogger logger)
        {
            bool result = false;
            try
            {


                ProvisionLanguageRequest provisionLanguageRequest = new ProvisionLanguageRequest();

                provisionLanguageRequest.Language = langId;


                result = This.Execute(provisionLanguageRequest) != null;
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost exception, so the log shows the root fault
                // rather than a wrapper's message.
                logger.ErrorFormat("An error occured while trying to 'Provision Persian Language'. Error:{0}", ex.GetBaseException().Message);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Fills a given or new SagaAction whose Action runs InstallationHelper with the
        /// PostDeployStaticFiles operation. The helper call only happens when the saga executes,
        /// not when it is built. The helper's Success flag maps to SagaStatus.Success, and any
        /// other result maps to SagaStatus.Error. The build, deploy, IIS reset and date-fix
        /// builders below follow this same shape with other operations.
        /// </summary>
        internal static SagaAction GetDeployStaticsSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;
            // Passing an existing saga lets a caller decorate a node it already holds; otherwise a
            // fresh one is made.
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_DeployStatics;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    // Puts the object being configured on the saga context so code that holds ctx
                    // can reach the running operation.
                    ctx.ContextObject = x;
                    // Forwards each step change of the operation to the saga dialogue's status
                    // label and progress bar.
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.PostDeployStaticFiles;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// Saga step that runs the DeployAssemblies operation through InstallationHelper and maps
        /// its Success flag to the saga status.
        /// </summary>
        internal static SagaAction GetDeployAssembliesSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_DeployAssemblies;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.DeployAssemblies;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// The XML build step is not built here; it comes whole from the factory's resolver as
        /// IBuildXmlFilesSaga.
        /// </summary>
        internal static ISagaAction ConfigureBuildXmlSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            return This.Resolver.Resolve<IBuildXmlFilesSaga>();
        }

        /// <summary>
        /// Saga step that runs the BuildAssemblies operation. Unlike its neighbours it sets no
        /// Description.
        /// </summary>
        internal static SagaAction GetBuildAssembliesSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_BuildAssemblyFiles;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.BuildAssemblies;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// Composite step: it adds the XML build child when options.BuildXmlFiles is set and the
        /// assembly build child when options.BuildAssemblies is set, in that order. With both flags
        /// false the returned saga has a display name and no children.
        /// </summary>
        internal static SagaAction GetBuildLangPackSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_BuildLangPack;
            if (options.BuildXmlFiles)
            {
                saga.AddAction(This.ConfigureBuildXmlSaga(options));
            }
            if (options.BuildAssemblies)
                saga.AddAction(This.GetBuildAssembliesSaga(options));


            return saga;
        }

        /// <summary>
        /// Saga step that runs the DeployFiles operation through InstallationHelper.
        /// </summary>
        internal static SagaAction GetDeployFilesSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_DeployFiles;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.DeployFiles;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// The translation upload step is the IUploadTranslationInstallerTask service obtained from
        /// the resolver.
        /// </summary>
        internal static ISagaAction GetUploadTranslationSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            return This.Resolver.GetService<IUploadTranslationInstallerTask>();
        }

        /// <summary>
        /// Builds the same kind of step as GetDeployAssembliesSaga, with the same display name and
        /// the DeployAssemblies operation.
        /// </summary>
        internal static SagaAction GetDeployAssembliesSaga1(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_DeployAssemblies;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.DeployAssemblies;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// The language provisioning step is the IProvisionPersianLanguageInstallerTask service
        /// obtained from the resolver.
        /// </summary>
        internal static ISagaAction GetPersianLanguageProvisioningSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            return This.Resolver.GetService<IProvisionPersianLanguageInstallerTask>();
        }

        /// <summary>
        /// The web resource deployment step is the IWebResourceSaga resolved from the container.
        /// </summary>
        internal static ISagaAction GetDeployWebResources(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            return This.Resolver.Resolve<IWebResourceSaga>();
        }

        /// <summary>
        /// Unlike the other builders, this step chooses its work from the saga operation in effect
        /// for this node. Verify and Uninstall go straight to ISqlComponentHelper. Every other
        /// operation runs the PersianDateSqlClr operation through InstallationHelper.
        /// </summary>
        internal static SagaAction GetSqlClrSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {

            var result = saga ?? new SagaAction();
            var helper = InstallationHelper.Instance;
            // The SQL helper is resolved once when the saga is built, and the Action closure then
            // reuses it on every run.
            var sql_helper = This.Resolver.GetService<ISqlComponentHelper>();

            result.DisplayName = CrmModuleResources.SAGA_PersianDate_SqlClr;
            result.Description = String.Empty;
            result.Level = SagaImportanceLevel.Warning2;
            result.Action = (ctx) =>
            {
                // The node itself is passed so the context can report the operation that applies
                // to this particular step.
                switch (ctx.GetOperation(result))
                {
                    case SagaOperations.Verify:
                        return sql_helper.VerifySqlComponents() ? SagaStatus.Success : SagaStatus.Error;
                    case SagaOperations.Uninstall:
                        return sql_helper.Uninstall() ? SagaStatus.Success : SagaStatus.Error;
                    default:
                        var r = helper.Execute(x =>
                        {
                            ctx.ContextObject = x;
                            x.OnStepChange += (o, e) =>
                            {
                                ctx.Dialogue.StatusLabel = e.StepMessage;
                                ctx.Dialogue.StatusProgress = e.StepProgess;
                            };
                            x.Operation = KnownOperations.PersianDateSqlClr;
                        });

                        return r.Success ? SagaStatus.Success : SagaStatus.Error;
                }
            };
            return result;
        }

        /// <summary>
        /// Same shape as the other helper-driven steps, but it also sets the helper's Module to a
        /// new AlvirexModule before choosing the PersianDateEnableModule operation.
        /// </summary>
        internal static SagaAction GetEnableAlvirexModuleSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;

            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_PersianDate_EnableAlvirexModule;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    // The module is set before the operation, so it is already in place when the
                    // operation is chosen.
                    x.Module = new AlvirexModule();
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.PersianDateEnableModule;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// Saga step that runs the PersianDateFixDateJs operation through InstallationHelper.
        /// </summary>
        internal static SagaAction GetFixDateJsSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;

            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_PersianDate_FixDateJs;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.PersianDateFixDateJs;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// Saga step that runs the IISRESET operation through InstallationHelper, reporting
        /// progress like the other steps.
        /// </summary>
        internal static SagaAction GetIISResetSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            var helper = InstallationHelper.Instance;

            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_PersianDate_IISRESET;
            saga.Description = String.Empty;
            saga.Action = (ctx) =>
            {
                var r = helper.Execute(x =>
                {
                    ctx.ContextObject = x;
                    x.OnStepChange += (o, e) =>
                    {
                        ctx.Dialogue.StatusLabel = e.StepMessage;
                        ctx.Dialogue.StatusProgress = e.StepProgess;
                    };
                    x.Operation = KnownOperations.IISRESET;
                });
                return r.Success ? SagaStatus.Success : SagaStatus.Error;
            };
            return saga;
        }

        /// <summary>
        /// Composite step for the date feature. Its children are added in this order: enable
        /// module, fix the date script, then the IAppJsFixupSaga step taken from the resolver.
        /// </summary>
        internal static SagaAction GetPersianDateSaga(this ISagaFactory This, GetInstallationSagaOptions options, SagaAction saga = null)
        {
            saga = saga ?? new SagaAction();
            saga.DisplayName = CrmModuleResources.SAGA_EnablePersianDate;
            saga.AddAction(This.GetEnableAlvirexModuleSaga(options));
            saga.AddAction(This.GetFixDateJsSaga(options));
            saga.AddAction(This.Resolver.Resolve<IAppJsFixupSaga>());


            return saga;
        }

        /// <summary>
        /// The get crm installation context.
        /// </summary>
        /// <param name="This">
        /// The this.
        /// </param>
        /// <returns>
        /// The <see cref="ICrmModuleContext"/>.
        /// </returns>

        public static ICrmModuleContext Crm2016(this IContextExtension This)
        {
            // The shared CrmModuleContext singleton is returned whatever This is; the as-cast
            // yields null if that instance does not implement ICrmModuleContext.
            return CrmModuleContext.Instance as ICrmModuleContext;
        }

        /// <summary>
        /// The get installation options.
        /// </summary>
        /// <param name="This">
        /// The this.
        /// </param>
        /// <returns>
        /// The <see cref="InstallationOptions"/>.
        /// </returns>
        public static InstallationOptions GetInstallationOptions(this SagaExecutionContext This)
        {
            // Asks the context's object store to get or create the InstallationOptions entry, with
            // a null key. Its constructor returns InstallationOptions.Current, and it is marked
            // not persistable.
            return This.Objects.Get<InstallationOptions>(null, x =>
            {
                x.Construtor = () =>
                {
                    return InstallationOptions.Current;
                };
                x.IsPersistable = false;
                x.Operation = GetOperations.GetOrCreate;
            });
        }

        /// <summary>
        /// Finds the CrmTranslations.xml entry in the translation zip and loads its text into an
        /// ExcelXmlFile. It returns null for a null zip, a missing entry, or any exception while
        /// reading or parsing, so callers cannot tell these cases apart.
        /// </summary>
        public static ExcelXmlFile GetExcelXmlFile(this TranslationZipFile This)
        {
            ExcelXmlFile result = null;
            try
            {
                if (This != null)
                {
                    var target = This.GetByName("CrmTranslations.xml");
                    if (target != null)
                    {
                        var xml = target.GetContentString();

                        result = new ExcelXmlFile();
                        result.Load(xml);
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Unpacks compressedFile into outputDir through CompressionHelper; This is only the
        /// extension anchor.
        /// </summary>
        public static void Decompress(this IUtilityExtension This, string compressedFile, string outputDir)
        {
            CompressionHelper.DecompressToDirectory(compressedFile, outputDir);
        }

        /// <summary>
        /// The is crm installed.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool IsCrmInstalled(ILogger logger, String CRMLocationRegistryPath)
        {
            bool result = false;
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                result = localKey.OpenSubKey(CRMLocationRegistryPath, true) != null;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured checking Microsoft.CRM installation: '{0}'", ex.Message);
            }
            return result;
        }

        public static void DoThat(this IContextApplication<IInstallationContext> This)
        {
        }

        /// <summary>
        /// Same check as the overload above against the class's CRMLocationRegistryPath, but it
        /// swallows any error silently and needs no logger.
        /// </summary>
        public static bool IsCrmInstalled()
        {
            bool result = false;
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                result = localKey.OpenSubKey(CRMLocationRegistryPath, true) != null;

            }
            catch
            {
            }
            return result;
        }
        public static String GetServerUrl()
        {
            string result = null;
            string descriptionString = "GetCRMConfiguredVersion";
            var serverVersion = String.Empty;
            try
            {
                if (GN_Alvirex_Crm2016.IsCrmInstalled())
                {
                    RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

                    RegistryKey regKey = localKey.OpenSubKey(GN_Alvirex_Crm2016.CRMLocationRegistryPath, false);
                    result = regKey != null ? regKey.GetValue(GN_Alvirex_Crm2016.REGKEY_ServerUrl).ToString() : null;
                    if (!String.IsNullOrWhiteSpace(result))
                    {
                        result = Uri.IsWellFormedUriString(result, UriKind.Absolute)
                            ? String.Format("{0}://{1}", new Uri(result).Scheme, new Uri(result).Host)
                            : null;
                    }
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Returns the WebSitePath registry value, or an empty string rather than null when CRM is
        /// not detected, the key is missing, or reading fails.
        /// </summary>
        public static String GetCRMWebSitePath()
        {
            string descriptionString = "GetCRMConfiguredVersion";
            var serverVersion = String.Empty;
            string result = String.Empty;
            try
            {
                if (GN_Alvirex_Crm2016.IsCrmInstalled())
                {
                    RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

                    RegistryKey regKey = localKey.OpenSubKey(GN_Alvirex_Crm2016.CRMLocationRegistryPath, false);
                    if (regKey != null) result = regKey.GetValue(GN_Alvirex_Crm2016.REGKEY_WebSitePath).ToString();
                }
            }
            catch (Exception)
            { }
            return result;
        }

        /// <summary>
        /// Returns the shared IOrganizationServiceEx if it is connected, or null otherwise. When it
        /// is not connected, or refresh is set, it is re-initialized from utils.GetServerUrl() and
        /// the options' organization, user and password. If that still fails, ask is true and the
        /// process is interactive, a modal form lets the user edit those values before one more
        /// attempt.
        /// </summary>
        internal static IOrganizationServiceEx TryGetValidOrganizationService(this DRANOZA.Alvirex.CRM2016.Installation.InstallationOptions This, Boolean refresh = false, Boolean ask = false)
        {
            var utils = GlobalContext.Current.GetService<ICrmModuleUtils>();
            IOrganizationServiceEx result = GlobalContext.Current.GetService<IOrganizationServiceEx>();

            result.TryGetService();
            if (!result.IsConnected() || refresh)
            {
                result = result.init(utils.GetServerUrl(), This.OrganizationName, This.UserName, This.Password);
                result.TryGetService(true);
                if (
                    !result.IsConnected()
                    &&
                    ask == true
                    &&
                    Environment.UserInteractive
                    )
                {
                    // The generic form's controls are repurposed. TextBox1 is hidden and the combo
                    // box takes its place for the organization name, staying disabled until Test
                    // Connection fills it. TextBox2 holds the URL, TextBox3 the user name, and
                    // TextBox4 the password, masked.
                    GenericAskForm frm = new GenericAskForm();
                    frm.Text = "Ask Organization";
                    frm.CaptionLabel.Text = CrmModuleResources.LBL_Organization_Name_Required;
                    frm.Label1.Text = CrmModuleResources.LBL_Organization_Name;
                    frm.TextBox1.RightToLeft = RightToLeft.No;
                    frm.TextBox1.Visible = false;
                    frm.ComboBox1.Top = frm.TextBox1.Top;
                    frm.ComboBox1.Left = frm.TextBox1.Left;
                    frm.ComboBox1.Width = frm.TextBox1.Width;
                    frm.ComboBox1.Visible = true;
                    frm.ComboBox1.Enabled = false;
                    frm.ComboBox1.Text = This.OrganizationName;
                    frm.Label2.Text = "Url";
                    frm.TextBox2.Text = This.ServerUrl;
                    frm.TextBox2.Enabled = true;
                    frm.TextBox3.RightToLeft = RightToLeft.No;
                    frm.Label3.Text = CrmModuleResources.LBL_SQL_USER_NAME;
                    frm.Label4.Text = CrmModuleResources.LBL_SQL_Password;
                    frm.TextBox4.RightToLeft = RightToLeft.No;
                    frm.TextBox4.UseSystemPasswordChar = true;
                    frm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    frm.TopMost = true;
                    frm.Button1.Text = CrmModuleResources.LBL_OK;
                    frm.Button2.Text = CrmModuleResources.LBL_TestConnection;
                    frm.Button3.Text = CrmModuleResources.LBL_Cancel;
                    // OK copies the form values into the options. The URL is taken only when it is
                    // an absolute well-formed URI, and in that case it is also handed to
                    // utils.SetUserSuppliedServerUrl. The form then closes.
                    frm.Button1.Click += (x, y) =>
                    {
                        This.OrganizationName = frm.ComboBox1.Text;
                        This.UserName = frm.TextBox3.Text;
                        This.Password = frm.TextBox4.Text;
                        if (Uri.IsWellFormedUriString(frm.TextBox2.Text, UriKind.Absolute))
                        {
                            This.ServerUrl = frm.TextBox2.Text;
                            utils.SetUserSuppliedServerUrl(This.ServerUrl);
                        }
                        frm.Close();
                    };
                    // Test Connection copies the values, re-initializes the service against the
                    // typed URL, and lists the organizations it can see while dots are added to
                    // the message label as progress. The combo box keeps its text if that name is
                    // listed, otherwise it switches to the first name, or blank when none came
                    // back.
                    frm.Button2.Click += (x, y) =>
                    {
                        frm.MessageLabel.Text = "Connecting";
                        This.OrganizationName = frm.ComboBox1.Text;
                        This.UserName = frm.TextBox3.Text;
                        This.Password = frm.TextBox4.Text;
                        if (Uri.IsWellFormedUriString(frm.TextBox2.Text, UriKind.Absolute))
                        {
                            This.ServerUrl = frm.TextBox2.Text;
                        }
                        // This assigns the captured outer variable, so the service returned by the
                        // method is the one last initialized here, until the lines after the
                        // dialog replace it again.
                        result = result.init(This.ServerUrl, This.OrganizationName, This.UserName, This.Password);
                        List<String> names = new List<String>();
                        CrmModuleContext.Instance.Utils
                            .Run(() =>
                            {
                                names = result.GetOrganizationNames().ToList();
                                return true;
                            }, (p, q) =>
                            {
                                frm.MessageLabel.Text += ".";
                            });
                        frm.ComboBox1.Items.Clear();
                        frm.ComboBox1.Items.AddRange(names.ToArray());
                        if (!names.Contains(frm.ComboBox1.Text)) frm.ComboBox1.Text = names.Count > 0 ? names[0] : "";
                        frm.ComboBox1.Enabled = names.Count > 0;
                        frm.MessageLabel.Text = names.Count <= 0 ? CrmModuleResources.LBL_Organization_Name_FAILED : CrmModuleResources.LBL_Organization_Name_SUCCESS;
                    };
                    frm.Button3.Click += (x, y) =>
                    {
                        frm.Close();
                    };
                    // ShowDialog blocks until one of the buttons closes the form. Cancel does not
                    // undo values already copied into the options by Test Connection.
                    frm.ShowDialog();
                }
                // The final attempt uses utils.GetServerUrl() rather than This.ServerUrl, so a URL
                // typed into the form reaches this call only through what utils reports.
                result = result.init(utils.GetServerUrl(), This.OrganizationName, This.UserName, This.Password);
                result.TryGetService(true);
            }

            return result.IsConnected() ? result : null;
        }

        /// <summary>
        /// Creates the class logger on first call and returns the same instance afterwards.
        /// </summary>
        internal static ILogger GetLogger()
        {
            if (logger == null)
            {
                logger = typeof(GN_Alvirex_Crm2016).GetLogger();
            }
            return logger;
        }

        /// <summary>
        /// Runs MSIInstaller.Install with an empty argument dictionary.
        /// </summary>
        public static void DOInstall()
        {
            var ntx = new MSIInstaller();
            ntx.Install(new Dictionary<String, Object>());
        }

        public static void Initialize_Microsoft_Xrm_Sdk_AssemblyResolver()
        {
        }
        /// <summary>
        /// Loads a failed Microsoft.Xrm* or Microsoft.Crm* assembly from a DLL of that name. The
        /// simple name is the part of the display name before the first comma, with quotes removed.
        /// For example, "Microsoft.Xrm.Sdk, Version=…, Culture=neutral" becomes
        /// "Microsoft.Xrm.Sdk.dll", which LoadFrom resolves against the current directory. Other
        /// names, or a failed load, return null, and the runtime then reports its own load failure.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            Assembly result = null;
            string dllName = args.Name == null ? "" : args.Name.Split(',')[0];
            dllName = dllName.Replace("\"", "");
            if (dllName.StartsWith("Microsoft.Xrm") || dllName.StartsWith("Microsoft.Crm"))
            {
                try
                {
                    result = Assembly.LoadFrom(dllName + ".dll");
                }
                catch
                {
                    result = null;
                }
            }
            return result;
        }

        public static bool IsAlvirexActiveInW3P(this ICrmModuleUtils This, INativeLibraryService nativeLib, ILogger logger)
        {
            var result = false;
            IAlvirexProcessMonitor procMonitor = GlobalContextNet20.Current.GetService<IAlvirexProcessMonitor>(null);
            // NeverTryInject is set on the shared monitor before it lists processes, and it stays
            // set for later users of that monitor.
            procMonitor.NeverTryInject = true;
            nativeLib =
                nativeLib ?? GlobalContextNet20.Current.GetService<INativeLibraryService>();
            var processes = procMonitor.GetProcesses(true);
            // Only processes that have not exited are queried, each through GetRemoteInfo2 with a
            // limit of 3000.
            foreach (var process in processes
                .Where(x => !x.HasExited()))
            {
                var remoteInfo = process.GetRemoteInfo2(3000);
                if (remoteInfo != null)
                {
                    var ActiveModule = remoteInfo.ActiveModule;
                }
            }
            return result;
        }

        /// <summary>
        /// string.Format over the string, as the step messages use it.
        /// </summary>
        public static string fmt(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Reads the Win32 version resource of the file the assembly was loaded from, via its
        /// Location path.
        /// </summary>
        public static System.Diagnostics.FileVersionInfo GetFileVersionInfo(this System.Reflection.Assembly assembly)
        {
            System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);

            return fileVersion;
        }
        /// <summary>
        /// The directory exists.
        /// </summary>
        /// <param name="This">
        /// The this.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="create">
        /// The create.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool DirectoryExists(this IUtilityExtension This, string path, bool create = false)
        {
            // When create is true, a missing directory is created, and any failure to create it is
            // ignored. The return value reflects whether the directory exists after that attempt,
            // and it is false for a null or blank path.
            if (!String.IsNullOrWhiteSpace(path))
            {
                if (!Directory.Exists(path) && create)
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                    }
                }
            }
            return !String.IsNullOrWhiteSpace(path) && Directory.Exists(path);
        }
        /// <summary>
        /// This must also be an ISagaFactory, since the cast below throws otherwise. The call
        /// returns whatever init produces for the given URL, organization and credentials.
        /// </summary>
        public static IOrganizationServiceEx CreateOrganizationServices(this IObjectFactory This,
            String url, String organizationName, String userName, String password)
        {
            return ((ISagaFactory)This).Resolver.GetService<IOrganizationServiceEx>().init(url, organizationName, userName, password);
        }
    }
}
