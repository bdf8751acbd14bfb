/*
 * Sets up translation services and builds translation zip files. TranslationContext registers the
 * application services as a singleton and ExportTranslationSaga as transient, then resolves the
 * services on demand. TranslationApplicationServices builds installation options that turn off DLL
 * extraction and translation import, runs ExportTranslationSaga.BuildTranslationZip, and saves the
 * result under the given or default file name. It also opens existing zips, and an extension
 * method fetches an Excel file's "Resx" worksheet.
 */
using System;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
    using DRANOZA.Alvirex.CRM2016.Translation.Saga;

    public static class GN_Alvirex_CRM2016_Translation
    {
        /// <summary>
        /// dontCreate: true asks for the existing "Resx" sheet without adding one.
        /// </summary>
        public static ResourceWorksheet GetResXWorksheet(this ExcelXmlFile This)
        {
            return This.GetResourceWorksheet("Resx", dontCreate: true);
        }



    }

    internal class TranslationContext : ServiceContextBase<TranslationContext, ITranslationContext>, ITranslationContext
    {
        protected static readonly ILogger logger = typeof(TranslationContext).GetLogger();

        /// <summary>
        /// Registrations are made before the base initialization runs.
        /// </summary>
        public override bool InitializeContext(IDependencyRegistrar registrar)
        {
            // Singleton gives one shared services instance; ExportTranslationSaga is transient, so
            // each resolve builds a new one.
            registrar.Register<ITranslationApplicationServices, TranslationApplicationServices>(DependencyLifetime.Singleton);
            registrar.Register<ExportTranslationSaga, ExportTranslationSaga>(DependencyLifetime.Transient);
            

            return base.InitializeContext(registrar);
        }

       
        /// <summary>
        /// Resolved on every access, though as a singleton it is the same instance each time.
        /// </summary>
        public ITranslationApplicationServices ApplicationServices { get { return this.Resolve<ITranslationApplicationServices>(); } }

    }

    

    internal class TranslationApplicationServices : ITranslationApplicationServices
    {
        protected static ILogger logger = typeof(TranslationApplicationServices).GetLogger();

        /// <summary>
        /// Stays null until Initialize supplies it, and is not replaced after that.
        /// </summary>
        private ICrmModuleUtils utils = null;

        public TranslationApplicationServices()
        {
            this.Initialize();
        }

        public TranslationApplicationServices(ICrmModuleUtils utils)
        {
            this.Initialize(utils);
        }

        /// <summary>
        /// Initializes the specified utilities.
        /// </summary>
        /// <param name="utils">The utilities.</param>
        /// <returns>ITranslationApplicationServices.</returns>
        public ITranslationApplicationServices Initialize(ICrmModuleUtils utils = null)
        {
            // The first non-null source wins. Once utils is set, a later Initialize(other) keeps
            // the original, so the constructor's choice sticks.
            this.utils = this.utils ?? utils ?? GlobalContext.GetService<ICrmModuleUtils>();
            return this;
        }

        /// <summary>
        /// Builds the translation zip file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="organizationName">Name of the organization.</param>
        /// <returns>Name of the translation zip file.</returns>
        /// <exception cref="System.Exception">
        /// Invalid Organization. This operation needs a valid organization. Please check organization connetions and try again.
        /// </exception>
        public string BuildTranslationZipFile(string fileName = "CrmTranslation.zip", string organizationName = null)
        {

            // Null, empty or whitespace names fall back to "CrmTranslation.zip", and that name is
            // what gets returned.
            string filename = string.IsNullOrWhiteSpace(fileName)
                ? "CrmTranslation.zip"
                : fileName;

            try
            {
                var options = new InstallationOptions();


                string[] orgnames;
                if (string.IsNullOrWhiteSpace(organizationName))
                {
                    // Without an organization name, the first one the utilities report is used; an
                    // empty list leaves null, which throws below.
                    orgnames = utils.GetCrmOrganizationNames();
                    organizationName = (orgnames.Length > 0) ? orgnames[0] : null;    // If no name provided use first organization.

                }
                // The throw is inside the try, so it is logged and rethrown like any other
                // failure.
                if (string.IsNullOrWhiteSpace(organizationName))
                    throw new Exception(string.Format("Invalid Organization. This operation needs a valid organization. Please check organization connetions and try again."));

                options.OrganizationName = organizationName;
                options.ExportTranslationOptions.ExtractDlls = false;
                // Translations are read from CRM, so import is turned off for the export.
                options.DeployOptions.DoNotImportTranslation = true; // We do NOT need to import translaion as we are supposed to have translation from CRM


                // The zip is built from these options; the second argument is passed as null.
                var translationzip = ExportTranslationSaga.BuildTranslationZip(options, null);

                //Save it
                translationzip.SaveAs(filename);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to 'Build Translation Zip'. Err: '{0}'", ex.Message);
                // Rethrows after logging, so callers still get the original exception.
                throw;
            }
            return filename;
        }

        /// <summary>
        /// Builds the translation zip file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="configure">The configure.</param>
        /// <returns>Name of the translation zip file.</returns>
        public string BuildTranslationZipFile(string fileName , Action<InstallationOptions> configure)
        {

            // This overload does no organization lookup; the organization must come from
            // configure.
            string filename = string.IsNullOrWhiteSpace(fileName)
                ? "CrmTranslation.zip"
                : fileName;

            try
            {
                var options = new InstallationOptions();


                
                options.ExportTranslationOptions.ExtractDlls = false;
                options.DeployOptions.DoNotImportTranslation = true; // We do NOT need to import translaion as we are supposed to have translation from CRM

                // configure runs after the defaults, so it can override ExtractDlls and
                // DoNotImportTranslation; a null configure is skipped.
                configure?.Invoke(options);
                
                var translationzip = ExportTranslationSaga.BuildTranslationZip(options, null);

                //Save it
                translationzip.SaveAs(filename);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to 'Build Translation Zip'. Err: '{0}'", ex.Message);
                throw;
            }
            return filename;
        }

        public TranslationZipFile OpenTranslationZipFile(string fileName)
        {
            TranslationZipFile file = null;
            try
            {
                // Any failure while opening is replaced by a generic message naming the file; the
                // original exception is not attached.
                file = new TranslationZipFile(fileName);
            }
            catch (Exception )
            {
                throw new Exception(string.Format("Invalid or missing file. Name:'{0}'",fileName));
            }

            return file;
        }

        public ISagaAction GetBuildTranslationZipFileSaga(string fileName, Action<InstallationOptions> configure)
        {
            // Returns the export saga from GlobalContext instead of building a zip here.
            return GlobalContext.GetService<ExportTranslationSaga>();
        }
    }
}
