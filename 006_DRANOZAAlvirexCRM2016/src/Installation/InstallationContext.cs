/*
 * Sets up the installation service context by registering each installer step, health check and
 * helper service with the dependency registrar. Many step types are registered under
 * IInstallerSaga, some keyed by a KnownOperations name and some without a name. GetInstallerTask
 * first scans every resolved IInstallerSaga for a matching Operation and falls back to the keyed
 * registration. The options, translation zips, module and connection test are forwarded to static
 * helpers or to the resolver.
 */
using DRANOZA.Alvirex.CRM2016.Installation.Saga;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    internal class InstallationContext : ServiceContextBase<IInstallationContext>, IInstallationContext
    {
        /// <summary>
        /// A new Guid is generated for each context instance.
        /// </summary>
        public Guid Id = Guid.NewGuid();
        InstallationOptions _InstallationOptions = null;

        public InstallationContext()
        {
        }


        /// <summary>
        /// Calls the base initialization first, then issues the registrations. It returns true once
        /// all of them are made. An exception from the registrar propagates instead of producing
        /// false.
        /// </summary>
        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            bool result = false;
            base.InitializeContext(registrar);

            //Installation Saga Tasks
            registrar.Register<IProvisionPersianLanguageInstallerTask, ProvisionPersianLanguageInstallerTask>();
            // The name is the KnownOperations value as text. GetInstallerTask uses the same text
            // when it looks up a keyed registration.
            registrar.Register<IInstallerSaga, ProvisionPersianLanguageInstallerTask>(name: KnownOperations.ProvisionPersianLanguage.ToString());
            registrar.Register<IInstallerSaga, SqlClrInstallerTask>(name: KnownOperations.PersianDateSqlClr.ToString());

            registrar.Register<IAlvirexModuleSaga, AlvirexModuleSaga>();
            registrar.Register<IInstallerSaga, AlvirexModuleSaga>(name: KnownOperations.PersianDateEnableModule.ToString());

            registrar.Register<IInstallerSaga, UploadTranslationInstallerTask>(name: KnownOperations.UploadTranslation.ToString());
            registrar.Register<IUploadTranslationInstallerTask, UploadTranslationInstallerTask>();

            registrar.Register<ISqlComponentHelper, SqlClrInstallerTask>();

            registrar.Register<IHealthCheckSaga, AlvirexModuleSaga>();

            // A singleton whose factory reads InstallationOptions.Current, the same source that
            // the Options property returns.
            registrar.Register<InstallationOptions, InstallationOptions>(lifetime: DependencyLifetime.Singleton, configure: cfg =>
            {
                cfg.Factory = ctx => InstallationOptions.Current;
            });


            // This has no name, so GetInstallerTask can reach it only through the Operation value
            // that the step itself reports.
            registrar.Register<IInstallerSaga, PostDeployWebResourcesSaga>();
            registrar.Register<IWebResourceSaga, PostDeployWebResourcesSaga>();
            //AppJsFixup
            registrar.Register<IAppJsFixupSaga, AppJsFixupSaga>();
            registrar.Register<IHealthCheckSaga, AppJsFixupSaga>();
            registrar.Register<IInstallerSaga, AppJsFixupSaga>();

            //DateJs FixUp
            registrar.Register<IDateJsFixUpSaga, DateJsFixUpSaga>();
            registrar.Register<IHealthCheckSaga, DateJsFixUpSaga>();
            registrar.Register<IInstallerSaga, DateJsFixUpSaga>();

            //W3P (the CRM web server processes on the native library's channel)
            registrar.Register<IHealthCheckSaga, W3PHealthCheck>();

            //Static Files installation
            registrar.Register<IStaticFilesSaga, StaticFilesSaga>();
            registrar.Register<IInstallerSaga, StaticFilesSaga>();

            //PackageCache 
            registrar.Register<IPackageCacheService, PackageCacheService>();
            //Current Module saga
            registrar.Register<IAlvirexModuleSaga, AlvirexModuleSaga>();


            //Customizations.xml rebuild utility
            registrar.Register<IBuildXmlFilesSaga, BuildXmlFilesSaga>();
            registrar.Register<IInstallerSaga, BuildXmlFilesSaga>();


            result = true;
            return result;
        }


        /// <summary>
        /// Returns the first resolved step whose Operation equals the requested one. Unkown is
        /// never matched by this scan. When nothing matches, it asks for the IInstallerSaga
        /// registered under the operation's name, and the result may still be null.
        /// </summary>
        public  IInstallerSaga GetInstallerTask(KnownOperations operation)
        {
            IInstallerSaga result = null;
            result = this.Resolver.ResolveAll<IInstallerSaga>().Where(x => x.Operation == operation && x.Operation != KnownOperations.Unkown).FirstOrDefault();
            result = result ?? GetService<IInstallerSaga>(operation.ToString());
            return result;
        }


        public  InstallationOptions Options { get { return InstallationOptions.Current; } }

        /// <summary>
        /// Runs the installer's connection test with the current options.
        /// </summary>
        public void Test()
        {
            // Forwards the work to the shared InstallationHelper, configured with the
            // TestConnection operation.
            InstallationHelper.Instance.Execute(x => x.Operation = KnownOperations.TestConnection);
        }

        /// <summary>
        /// The context serves as its own IInstallationServices, so callers that go through
        /// ApplicationServices reach the same members.
        /// </summary>
        public  IInstallationServices ApplicationServices { get { return this; } }


        public TranslationZipFile GetLatestTranslationZip()
        {
            return UtilsEx.GetLatestTranslationZip();
        }

        public TranslationZipFile GetDefaultTranslationZip()
        {
            // Passes true to the helper. The meaning of that flag is decided inside UtilsEx.
            return UtilsEx.GetDefaultTranslationZip(true);
        }

        public IAlvirexModule AlvirexModule
        {
            get
            {
                return DRANOZA.Alvirex.Modules.AlvirexModule.Instance;
            }
        }

        public ICrmModuleUtils Utils
        {
            // Each read of this property resolves the service again from the context.
            get { return GetService<ICrmModuleUtils>(); }
        }
    }
}
