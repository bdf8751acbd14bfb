/*
 * Collects the installer's fixed settings and display text in one place. The nested Constants
 * class holds the product version, registry locations, registry value names and the translation
 * file name. The static fields copy strings, mostly from the generated Properties.Resources class,
 * so callers can refer to step captions, dialog labels, status messages and script fragments by
 * field name.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    using DRANOZA.Alvirex.ServiceContext;
    using System;
    using DRANOZA.Alvirex.CRM2016.Properties;
    using S = DRANOZA.Alvirex.CRM2016.Properties.Resources;

    public class CrmModuleResources : ContextResources<CrmModuleResources, ICrmModuleContext>, ICrmModuleResources
    {
        /// <summary>
        /// Every member here is static or const, so callers read them through the Constants type
        /// name. Changed const values reach other assemblies only after those assemblies are
        /// recompiled.
        /// </summary>
        public class Constants
        {
            /// <summary>
            /// This is static readonly rather than const because a Version object cannot be a
            /// compile-time constant.
            /// </summary>
            public static readonly Version Version = new Version(8, 0, 2, 79);
            /// <summary>
            /// The verbatim string keeps the backslashes as literal registry path separators, with
            /// no escaping.
            /// </summary>
            public const string CRMLocationRegistryPath = @"Software\Microsoft\MSCRM";
            public const string REGKEY_WebSitePath = "WebSitePath";
            public const string REGKEY_InstallationPath = "CRM_Server_InstallDir";
            public const string REGKEY_ServerUrl = "ServerUrl";
            public const string REGKEY_VERIFICATION = @"Software\Microsoft\StrongName\Verification";
            public const string CrmTranslationFileName = "CrmTranslations.xml";
        }

        class _Resources : Properties.Resources
        {
          
        }
        public Constants GlobalConstants = new Constants();
        
       
        
     
        /// <summary>
        /// These initializers run once, when the type is first initialized, and read resources
        /// under the culture in effect at that moment. A later change of UI culture does not update
        /// text that has already been captured.
        /// </summary>
        public static readonly string STEP_PROCESSING_XMLS = Properties.Resources.STEP_PROCESSING_XMLS;

        /// <summary>
        /// Field names often differ from the resource keys they read. For example,
        /// OPERATION_INSTALL reads OPERATION_INSTALL_PARNAIN_CRM, so edit the text under the key on
        /// the right-hand side.
        /// </summary>
        public static readonly string OPERATION_INSTALL = Properties.Resources.OPERATION_INSTALL_PARNAIN_CRM;
        public static readonly string SAGA_BuildAssemblyFiles = Properties.Resources.STEP_PROCESSING_DLLS;
        public static readonly string SAGA_BuildLangPack = Properties.Resources.OPERATION_BUILD;
        public static readonly string SAGA_DeployFiles = Properties.Resources.STEP_COPY_FILES;
        public static readonly string SAGA_Deploy = Properties.Resources.OPERATION_DEPLOY;
        /// <summary>
        /// This caption is a literal and stays in English whatever culture the resources use.
        /// </summary>
        public static readonly string SAGA_DeployStatics = "Deploy Static Files";
        public static readonly string SAGA_DeployWebResources = Properties.Resources.STEP_PEOCCESSING_WEB_RESOURCE;
        /// <summary>
        /// This field reads the same STEP_PROVISION resource as the STEP_PROVISION field below, so
        /// both always hold identical text.
        /// </summary>
        public static readonly string SAGA_ProvisonPersianLanguage = Properties.Resources.STEP_PROVISION;
        public static readonly string SAGA_DeployAssemblies = Properties.Resources.STEP_ASSEMBLY_DEPLOY;
        public static readonly string SAGA_EnablePersianDate = Properties.Resources.OPERATION_ENABLE_PERSIAN_DATE;
        public static readonly string SAGA_PersianDate_EnableAlvirexModule = Properties.Resources.STEP_PERSIAN_DATE_ENABLE_MODULE;
        public static readonly string SAGA_PersianDate_FixDateJs = Properties.Resources.STEP_PERSIAN_DATE_FIXJS;
        public static readonly string SAGA_PersianDate_IISRESET = Properties.Resources.STEP_IIS_RESET;
        public static readonly string SAGA_PersianDate_SqlClr = Properties.Resources.STEP_INSTALL_SQL_CLR_COMPONENTS;
        public static readonly string SAGA_POST_DEPLOY = Properties.Resources.SAGA_POST_DEPLOY;
        /// <summary>
        /// The SQL connection prompt reads its caption from ASK_SQL_CAPTION, and the user name and
        /// password labels read the shared LBL_USERNAME and LBL_PASSWORD keys.
        /// </summary>
        public static readonly string LBL_SqlInstanceRequired = Properties.Resources.ASK_SQL_CAPTION;
        public static readonly string LBL_SQL_SERVER_NAME = Properties.Resources.LBL_SQL_SERVER_NAME;
        public static readonly string LBL_SQL_USER_NAME = Properties.Resources.LBL_USERNAME;
        public static readonly string LBL_SQL_Password = Properties.Resources.LBL_PASSWORD;
        public static readonly string LBL_OK = Properties.Resources.LBL_OK;
        public static readonly string LBL_Cancel = Properties.Resources.LBL_CANCEL;
        public static readonly string LBL_TestConnection = Properties.Resources.LBL_TEST;

        public static readonly string LBL_Organization_Name_Required = Properties.Resources.LBL_ORGANIZATION_REQUIRED;
        public static readonly string LBL_Organization_Name = Properties.Resources.LBL_ORGANIZATION_NAME;

        public static readonly string LBL_Organization_Name_SUCCESS = Properties.Resources.LBL_ORGANIZATION_NAME_SUCCESS;
        public static readonly string LBL_Organization_Name_FAILED = Properties.Resources.LBL_ORGANIZATION_NAME_FAILED;
        public static readonly string SAGA_ANALYZE_SERVER = Properties.Resources.STEP_ANALYZE_SERVER;

        public static readonly string MSG_SQL_CONNECTION_FAILED = Properties.Resources.MSG_SQL_CONNECTION_FAILED;
        public static readonly string MSG_SQL_CONNECTION_SUCCESS = Properties.Resources.MSG_SQL_CONNECTION_SUCCESS;

        public static readonly string STEP_PROVISION = Properties.Resources.STEP_PROVISION;
        public static readonly string MSG_PLEASE_RESTAR_SETUP = Properties.Resources.MSG_RESTART_SETUP;
        public static readonly string SAGA_INSTALL_PRIMARY_CAPTION = Properties.Resources.SAGA_INSTALL_PRIMARY_CAPTION;
        public static readonly string SAGA_INSTALL_PRIMARY_DESCRIPTION = Properties.Resources.SAGA_INSTALL_PRIMARY_DESCRIPTION;

        public static readonly string SAGA_INSTALL_SUCCESS = Properties.Resources.SAGA_INSTALL_SUCCESS;
        public static readonly string SAGA_INSTALL_SUCESS_WITH_WARNING = Properties.Resources.SAGA_INSTALL_SUCESS_WITH_WARNING;
        public static readonly string SAGA_INSTALL_FAILED = Properties.Resources.SAGA_INSTALL_FAILED;
        public static readonly string SAGA_INSTALL_CANCELED = Properties.Resources.SAGA_INSTALL_CANCELED;

        public static readonly string SAGA_UPLOAD_TRANSLATION = Properties.Resources.STEP_IMPORT_TRANSLATION;



        public static readonly string SAGA_CHECK_LICENSE = Properties.Resources.SAGA_CHECK_LICENSE;
        public static readonly string SAGA_CHECK_LICENSE_DESCIPTION = Properties.Resources.SAGA_CHECK_LICENSE_DESCRIPTION;


        /// <summary>
        /// These resources hold script text, which is read as plain strings like the captions
        /// above.
        /// </summary>
        public static readonly string LegacyFixupJs = Properties.Resources.app_legacy_fixup;
        public static readonly string AppJsFixup = Properties.Resources.app_js_fixup;
       
        public static readonly string Alvirex_DateJs_CodeFragment = Properties.Resources.parnian_fragment;
        public static readonly string Alvirex_DateJs_Coe = Properties.Resources.date_persian;
        /// <summary>
        /// This message is a literal and is never localized, unlike most fields here.
        /// </summary>
        public static readonly string INSTALLATION_FAILED_WARNING = "Some of the installation tasks failed. Nevertherless the installation will be considered complete. These issues may be fixed using the installed components.";
      

    }
}
