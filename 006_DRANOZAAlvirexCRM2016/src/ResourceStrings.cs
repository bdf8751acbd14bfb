/*
 * Gathers the progress and result messages for operations and their steps into static readonly
 * string fields, so that callers refer to a field instead of a resource key or literal text. Most
 * fields copy an entry of the generated Properties.Resources class and so follow its localized
 * values. The rest are hard-coded English strings, several of them composite format strings with
 * numbered placeholders and HTML line breaks. Fields mostly come in threes: a caption, then a
 * _SUCCESS and a _FAILED variant. All values are fixed once the class is initialized.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly; it has no
    /// instance members and is used only through its static fields.
    /// </summary>
    class ResourceStrings
    {




        #region STEPS
        
        /// <summary>
        /// Each resource-backed field is read when the type initializer runs, which happens once
        /// before first use, so a UI culture change after that point does not alter the text held
        /// here.
        /// </summary>
        public static readonly string STEP_TEST_CRMCONNECTION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_CRMCONNECTION_SUCCESS;
        public static readonly string STEP_TEST_CRMCONNECTION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_CRMCONNECTION_FAILED;
        public static readonly string STEP_TEST_CRMCONNECTION = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_CRMCONNECTION;


        

        /// <summary>
        /// Unlike the neighbouring fields, these three are plain English literals, so they stay the
        /// same under every culture. The success text carries a {0} placeholder that a formatting
        /// call must fill; passing it to string.Format with no argument throws FormatException.
        /// </summary>
        public static readonly string STEP_IS_CRM_INSTALLED = "IS CRM INSTALLED";
        public static readonly string STEP_IS_CRM_INSTALLED_SUCCESS = "IS CRM INSTALLED SUCCESS: {0}";
        public static readonly string STEP_IS_CRM_INSTALLED_FAILED = "IS CRM INSTALLED FAILED.";


        /// <summary>
        /// The admin-access messages follow the same caption, success and failure pattern as the
        /// connection test above, each value copied from the resource entry of the same name.
        /// </summary>
        public static readonly string STEP_TEST_ADMIN_ACCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_ADMIN_ACCESS;
        public static readonly string STEP_TEST_ADMIN_ACCESS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_ADMIN_ACCESS_SUCCESS;
        public static readonly string STEP_TEST_ADMIN_ACCESS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_ADMIN_ACCESS_FAILED;


        //OPERATIONS
        public static readonly string OPERATION_TEST_CAPTION = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DIAGNOSTICS;
        /// <summary>
        /// Generic success and failure texts not tied to one operation, unlike the
        /// operation-specific _SUCCESS and _FAILED fields further down.
        /// </summary>
        public static readonly string OPERATION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_SUCCESS;
        public static readonly string OPERATION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_FAILED;



        /// <summary>
        /// The server, language pack and date test groups below each pair a field with the resource
        /// key of exactly the same name, so renaming a key in the resource file means changing the
        /// matching line here.
        /// </summary>
        public static readonly string STEP_TEST_CRM_SERVER = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_CRM_SERVER;
        public static readonly string STEP_TEST_CRM_SERVER_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_CRM_SERVER_SUCCESS;
        public static readonly string STEP_TEST_CRM_SERVER_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_CRM_SERVER_FAILED;

        public static readonly string STEP_TEST_PERSIAN_LANGPACK = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_PERSIAN_LANGPACK;
        public static readonly string STEP_TEST_PERSIAN_LANGPACK_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_PERSIAN_LANGPACK_SUCCESS;
        public static readonly string STEP_TEST_PERSIAN_LANGPACK_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_PERSIAN_LANGPACK_FAILED;

        public static readonly string STEP_TEST_PERSIAN_DATE = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_PERSIAN_DATE;
        public static readonly string STEP_TEST_PERSIAN_DATE_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_PERSIAN_DATE_SUCCESS;
        public static readonly string STEP_TEST_PERSIAN_DATE_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_TEST_PERSIAN_DATE_FAILED;

        
        /// <summary>
        /// Export-translation messages: three resource-backed fields followed by one literal result
        /// template and the download-step messages.
        /// </summary>
        public static readonly string OPERATION_EXPORT_TRANSLATION = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_EXPORT_TRANSLATION;
        public static readonly string OPERATION_EXPORT_TRANSLATION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_EXPORT_TRANSLATION_SUCCESS;
        public static readonly string OPERATION_EXPORT_TRANSLATION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_EXPORT_TRANSLATION_FAILED;
        /// <summary>
        /// Literal template whose {0} takes a location and whose body contains HTML markup, a line
        /// break and a button with the id ID_OPEN_FILE. The button only appears if the surface
        /// showing the text renders HTML. For example, formatting it with C:\out.xml yields File
        /// Successfully Created at :C:\out.xml followed by the break and the button.
        /// </summary>
        public static readonly string OPERATION_EXPORT_TRANSLATION_RESULT = "File Successfully Created at :{0}<br/><button id='ID_OPEN_FILE'>Open</button>";
        public static readonly string STEP_DOWNLOAD_TRANSLATION = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_DOWNLOAD_TRANSLATION;
        public static readonly string STEP_DOWNLOAD_TRANSLATION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_DOWNLOAD_TRANSLATION_SUCCESS;
        public static readonly string STEP_DOWNLOAD_TRANSLATION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_DOWNLOAD_TRANSLATION_FAILED;


        /// <summary>
        /// Message triples for the label, resource-string, XML and DLL processing steps, each
        /// copied from the resource entry of the same name.
        /// </summary>
        public static readonly string STEP_REPLACING_LOCALIZED_LABELS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_REPLACING_LOCALIZED_LABELS;
        public static readonly string STEP_REPLACING_LOCALIZED_LABELS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS;
        public static readonly string STEP_REPLACING_LOCALIZED_LABELS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_REPLACING_LOCALIZED_LABELS_FAILED;
        public static readonly string STEP_REPLACING_RESOURCE_STRINGS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_REPLACING_RESOURCE_STRINGS;
        public static readonly string STEP_REPLACING_RESOURCE_STRINGS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_REPLACING_RESOURCE_STRINGS_SUCCESS;
        public static readonly string STEP_REPLACING_RESOURCE_STRINGS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_REPLACING_RESOURCE_STRINGS_FAILED;
        public static readonly string STEP_PROCESSING_XMLS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROCESSING_XMLS;
        public static readonly string STEP_PROCESSING_XMLS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROCESSING_XMLS_SUCCESS;
        public static readonly string STEP_PROCESSING_XMLS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROCESSING_XMLS_FAILED;
        public static readonly string STEP_PROCESSING_DLLS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROCESSING_DLLS;
        public static readonly string STEP_PROCESSING_DLLS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROCESSING_DLLS_SUCCESS;
        public static readonly string STEP_PROCESSING_DLLS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROCESSING_DLLS_FAILED;


        /// <summary>
        /// Deploy, build and provision operation messages and the copy, assembly-deploy and
        /// provision step messages, all resource-backed with field names equal to their keys.
        /// </summary>
        public static readonly string OPERATION_DEPLOY = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DEPLOY;
        public static readonly string OPERATION_DEPLOY_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DEPLOY_SUCCESS;
        public static readonly string OPERATION_DEPLOY_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DEPLOY_FAILED;
        public static readonly string OPERATION_BUILD = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_BUILD;
        public static readonly string OPERATION_BUILD_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_BUILD_SUCCESS;
        public static readonly string OPERATION_BUILD_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_BUILD_FAILED;
        public static readonly string OPERATION_PROVISION = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_PROVISION;
        public static readonly string OPERATION_PROVISION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_PROVISION_SUCCESS;
        public static readonly string OPERATION_PROVISION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_PROVISION_FAILED;
        public static readonly string STEP_COPY_FILES = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_COPY_FILES;
        public static readonly string STEP_COPY_FILES_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_COPY_FILES_SUCCESS;
        public static readonly string STEP_COPY_FILES_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_COPY_FILES_FAILED;
        public static readonly string STEP_ASSEMBLY_DEPLOY = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_ASSEMBLY_DEPLOY;
        public static readonly string STEP_ASSEMBLY_DEPLOY_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_ASSEMBLY_DEPLOY_SUCCESS;
        public static readonly string STEP_ASSEMBLY_DEPLOY_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_ASSEMBLY_DEPLOY_FAILED;
        public static readonly string STEP_PROVISION = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROVISION;
        public static readonly string STEP_PROVISION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROVISION_SUCCESS;
        public static readonly string STEP_PROVISION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PROVISION_FAILED;

        /// <summary>
        /// Import-translation step messages, following the same triple pattern.
        /// </summary>
        public static readonly string STEP_IMPORT_TRANSLATION = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_IMPORT_TRANSLATION;
        public static readonly string STEP_IMPORT_TRANSLATION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_IMPORT_TRANSLATION_SUCCESS;
        public static readonly string STEP_IMPORT_TRANSLATION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_IMPORT_TRANSLATION_FAILED;



        /// <summary>
        /// Messages for the enable operation and for its assembly-install, module, script-fix, IIS
        /// reset, web resource, publish and locales steps; the field names keep the spelling of
        /// their resource keys, such as INSTALLL and PEOCCESSING, so the two must change together.
        /// </summary>
        public static readonly string OPERATION_ENABLE_PERSIAN_DATE = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_ENABLE_PERSIAN_DATE;
        public static readonly string OPERATION_ENABLE_PERSIAN_DATE_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_ENABLE_PERSIAN_DATE_SUCCESS;
        public static readonly string OPERATION_ENABLE_PERSIAN_DATE_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_ENABLE_PERSIAN_DATE_FAILED;

        public static readonly string STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES;
        public static readonly string STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_SUCCESS;
        public static readonly string STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_INSTALLL_ASSEMBLIES_FAILED;

        public static readonly string STEP_PERSIAN_DATE_ENABLE_MODULE = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_ENABLE_MODULE;
        public static readonly string STEP_PERSIAN_DATE_ENABLE_MODULE_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_ENABLE_MODULE_SUCCESS;
        public static readonly string STEP_PERSIAN_DATE_ENABLE_MODULE_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_ENABLE_MODULE_FAILED;

        public static readonly string STEP_PERSIAN_DATE_FIXJS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_FIXJS;
        public static readonly string STEP_PERSIAN_DATE_FIXJS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_FIXJS_SUCCESS;
        public static readonly string STEP_PERSIAN_DATE_FIXJS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PERSIAN_DATE_FIXJS_FAILED;

        public static readonly string STEP_IIS_RESET = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_IIS_RESET;
        public static readonly string STEP_IIS_RESET_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_IIS_RESET_SUCCESS;
        public static readonly string STEP_IIS_RESET_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_IIS_RESET_FAILED;

        public static readonly string STEP_PEOCCESSING_WEB_RESOURCE = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PEOCCESSING_WEB_RESOURCE;
        public static readonly string STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS;
        public static readonly string STEP_PEOCCESSING_WEB_RESOURCE_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PEOCCESSING_WEB_RESOURCE_FAILED;


        public static readonly string STEP_PUBLISH_ALL_CUSTOMIZATION = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PUBLISH_ALL_CUSTOMIZATION;
        public static readonly string STEP_PUBLISH_ALL_CUSTOMIZATION_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PUBLISH_ALL_CUSTOMIZATION_SUCCESS;
        public static readonly string STEP_PUBLISH_ALL_CUSTOMIZATION_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_PUBLISH_ALL_CUSTOMIZATION_FAILED;


        public static readonly string STEP_FIX_INSTALLED_LOCALES_JS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_FIX_INSTALLED_LOCALES_JS;
        public static readonly string STEP_FIX_INSTALLED_LOCALES_JS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_FIX_INSTALLED_LOCALES_JS_SUCCESS;
        public static readonly string STEP_FIX_INSTALLED_LOCALES_JS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_FIX_INSTALLED_LOCALES_JS_FAILED;


        /// <summary>
        /// A single resource-backed text with no success or failure variants.
        /// </summary>
        public static readonly string MSGBOX_INSTALL = DRANOZA.Alvirex.CRM2016.Properties.Resources.MSGBOX_INSTALL;



        /// <summary>
        /// Step messages for installing the SQL CLR components, resource-backed like the groups
        /// above.
        /// </summary>
        public static readonly string STEP_INSTALL_SQL_CLR_COMPONENTS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_INSTALL_SQL_CLR_COMPONENTS;
        public static readonly string STEP_INSTALL_SQL_CLR_COMPONENTS_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_INSTALL_SQL_CLR_COMPONENTS_SUCCESS;
        public static readonly string STEP_INSTALL_SQL_CLR_COMPONENTS_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.STEP_INSTALL_SQL_CLR_COMPONENTS_FAILED;


        /// <summary>
        /// Field names and resource keys differ here: the success and failure fields omit DATE
        /// while the keys they read include it, so code must use the field names as written.
        /// </summary>
        public static readonly string OPERATION_DISABLE_PERSIAN_DATE = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DISABLE_PERSIAN_DATE;
        public static readonly string OPERATION_DISABLE_PERSIAN_SUCCESS = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DISABLE_PERSIAN_DATE_SUCCESS;
        public static readonly string OPERATION_DISABLE_PERSIAN_FAILED = DRANOZA.Alvirex.CRM2016.Properties.Resources.OPERATION_DISABLE_PERSIAN_DATE_FAILED;

        /// <summary>
        /// Plain literal, so its text is shown as written, whatever the culture; the field name and
        /// the literal differ, the literal ending in FOUND.
        /// </summary>
        public static readonly string MSGBOX_DANGLE_SUCCESS ="MSGBOX_DANGLE_FOUND";


        /// <summary>
        /// Literal with an HTML line break before a {0} placeholder, so formatting needs one
        /// argument; the failure variant has no placeholder and needs none.
        /// </summary>
        public static readonly string MSGBOX_LICENSE_SUCCESS = "MSGBOX_LICENSE_SUCCESS <br/> {0}";
        public static readonly string MSGBOX_LICENSE_FAILED = "MSGBOX_LICENSE_FAILED";


        /// <summary>
        /// Literal compare-operation texts. The success text takes three arguments: {0} the count,
        /// {1} the source and {2} the target; formatting it with 3, A and B gives Compare Finished
        /// Successfully. 3 Changes Discovered. then Source: A and Target:B on separate HTML lines.
        /// The failure text takes only source and target, as {0} and {1}, so the argument lists
        /// differ between the two.
        /// </summary>
        public static readonly string OPERATION_SYNCH = "Compare Operations";
        public static readonly string OPERATION_SYNCH_SUCCESS = "Compare Finished Successfully. {0} Changes Discovered. <br/>Source: {1}<br/>Target:{2}";
        public static readonly string OPERATION_SYNCH_FAILED = "Compare Operations Failed: <br/>Source: {0}<br/>Target:{1}";


        /// <summary>
        /// Read-step literals: the caption takes one argument, the source, placed inside quotes.
        /// The success text takes the loaded count as {0} and the source as {1}, so 12 and db1 give
        /// 12 Items Succcessfully Loaded From: db1. The failure text takes the source alone.
        /// </summary>
        public static readonly string STEP_SYNCH_READ = "Loading from : '{0}'";
        public static readonly string STEP_SYNCH_READ_SUCCESS = "{0} Items Succcessfully Loaded From: {1} ";
        public static readonly string STEP_SYNCH_READ_FAILED = "Failed to Load From: {0}";


        /// <summary>
        /// Compare-step literals with no placeholders, so they can be shown as they are without a
        /// formatting call.
        /// </summary>
        public static readonly string STEP_SYNCH_COMPARE = "Comparing";
        public static readonly string STEP_SYNCH_COMPARE_SUCCESS = "Comapre Step Finished Successfully. ";
        public static readonly string STEP_SYNCH_COMPARE_FAILED = "Compare STep Failed";



        /// <summary>
        /// Empty nested subclass of the generated resource class. Inside ResourceStrings the simple
        /// name Resources now refers to this type. Static members of the base class stay reachable
        /// through it because C# allows a static member to be named through a derived type. The
        /// fields above use fully qualified names, so they do not depend on this class.
        /// </summary>
        class Resources : Properties.Resources
        {
        }
        #endregion
    }
}
