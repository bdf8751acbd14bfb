/*
 * Holds the display strings and fixed identifiers used by the office module's sagas, dialogs and
 * diagnostics. Most instance fields copy a value from the ParnianOfficeResourceFile class when an
 * instance is constructed. A few are literal strings written inline, some Persian and some
 * English. GetSagaCaptionForOfficeApplication builds a caption from one of these templates. The
 * nested Constants class gathers compile-time names, add-in file names, a class id and numeric
 * error codes for other code in the module.
 */
#region

using DRANOZA.Alvirex.ServiceContext;
using System;

#endregion

namespace DRANOZA.Alvirex.Office
{
    [ContextResources]
    public class ParnianOfficeResources : ContextResources<ParnianOfficeResources,IParnianOfficeContext>
    {
        /// <summary>
        /// Formats the OFFICE_SAGA_ACTION_INSTALL template with the enum member's name. The
        /// template needs a {0} placeholder for the name to appear, and any placeholder above {0}
        /// makes string.Format throw FormatException. The field is declared below this method, but
        /// field initializers run at construction, so the value is always set before the method can
        /// be called.
        /// </summary>
        public string GetSagaCaptionForOfficeApplication(OfficeApplicationNames application)
            => string.Format(OFFICE_SAGA_ACTION_INSTALL, application.ToString());

        /// <summary>
        /// Holds the same ProgID as Constants.ParnianAddinProgID and as the literal checked by
        /// ParnianOfficeUtility.IsParnianComAddinRegistered, so a change must be made in all three
        /// places.
        /// </summary>
        public readonly string ParnianAddinProgID = "Parnian.Connect";

        /// <summary>
        /// Format template consumed by GetSagaCaptionForOfficeApplication.
        /// </summary>
        public readonly string OFFICE_SAGA_ACTION_INSTALL =
             Resources.ParnianOfficeResourceFile.SAGA_OFFICE_APPLICATION;

        /// <summary>
        /// SAGA_OFFICE names the Office action and SAGA_PARNIAN names the whole install saga in
        /// ExecuteDefaultInstallationSaga.
        /// </summary>
        public readonly string SAGA_OFFICE =
            Resources.ParnianOfficeResourceFile.SAGA_OFFICE;

        public readonly string SAGA_PARNIAN =
            Resources.ParnianOfficeResourceFile.SAGA_PARNIAN;

        public readonly string SAGA_PARNIAN_ADDIN_REGISTERATION_DISPLAYNAME =
            Resources.ParnianOfficeResourceFile.SAGA_PARNIAN_ADDIN_REGISTERATION_DISPLAYNAME;

        public readonly string SAGA_PARNIAN_ADDIN_REGISTERATION_DESCRIPTION =
            Resources.ParnianOfficeResourceFile.SAGA_PARNIAN_ADDIN_REGISTERATION_DESCRIPTION;

        /// <summary>
        /// The install saga's BeforeExecute hook shows this caption with the in-progress text
        /// below, and AfterExecute swaps in the success text.
        /// </summary>
        public readonly string INSTALL_PRIMARY_CAPTION =
            Resources.ParnianOfficeResourceFile.INSTALL_PRIMARY_CAPTION;
            
        public readonly string INSTALL_PRIMARY_INPROGRESS =
            Resources.ParnianOfficeResourceFile.INSTALL_PRIMARY_INPROGRESS;

        public readonly string INSTALL_PRIMARY_SUCCESS =
            Resources.ParnianOfficeResourceFile.INSTALL_PRIMARY_SUCCESS;
        
        public readonly string INSTALL_PRIMARY_WARN =
            Resources.ParnianOfficeResourceFile.INSTALL_PRIMARY_WARN;

        public readonly string INSTALL_PRIMARY_FAIL =
            Resources.ParnianOfficeResourceFile.INSTALL_PRIMARY_FAIL;

        public readonly string SAGA_APPLY_SETTINGS_DIALOGE_CAPTION =
            Resources.ParnianOfficeResourceFile.SAGA_APPLY_SETTINGS_DIALOGE_CAPTION;

        public readonly string SAGA_APPLY_SETTINGS_DIALOGE_DEESCRIPTION =
            Resources.ParnianOfficeResourceFile.SAGA_APPLY_SETTINGS_DIALOGE_DEESCRIPTION;

        public readonly string SAGA_APPLY_SETTINGS_SUCCESS =
            Resources.ParnianOfficeResourceFile.SAGA_APPLY_SETTINGS_SUCCESS;

        public readonly string SAGA_APPLY_SETTINGS_FAILED =
            Resources.ParnianOfficeResourceFile.SAGA_APPLY_SETTINGS_FAILED;

        /// <summary>
        /// Unlike the neighbouring fields, the internal name repeats its own field name as a
        /// literal, and the display name and description are fixed literal text rather than
        /// resource lookups.
        /// </summary>
        public readonly string WINDOWS_SERVICE_SAGA_NAME
            = "WINDOWS_SERVICE_SAGA_NAME";

        public readonly string WINDOWS_SERVICE_SAGA_DISPLAY_NAME
            = "سرويس ويندوز";

        public readonly string WINDOWS_SERVICE_SAGA_DESCRIPTION
            = "نصب سرويس تقويم شمسي ويندوز";

        /// <summary>
        /// Same pattern as the Windows service strings: a literal internal name plus literal
        /// display text.
        /// </summary>
        public readonly string APPLY_GENERAL_SETTINGS_SAGA_NAME
            = "APPLY_GENERAL_SETTINGS_SAGA_NAME";

        public readonly string APPLY_GENERAL_SETTINGS_SAGA_DISPLAY_NAME
            = "تنظيمات عمومي";

        public readonly string APPLY_GENERAL_SETTINGS_SAGA_DESCRIPTION
            = "انجام تنظيمات عمومي مربوط به فارسي ساز ويندوز";

        public readonly string APPLY_OFFICE_SETTINGS_CAPTION =
            Resources.ParnianOfficeResourceFile.APPLY_OFFICE_SETTINGS_CAPTION;

        public readonly string APPLY_OFFICE_SETTINGS_DESCRIPTION =
            Resources.ParnianOfficeResourceFile.APPLY_OFFICE_SETTINGS_DESCRIPTION;

        public readonly string SAGA_APPLY_OFFICE_SETTINGS_DISPLAYNAME =
            Resources.ParnianOfficeResourceFile.SAGA_APPLY_OFFICE_SETTINGS_DISPLAYNAME;

        public readonly string SAGA_APPLY_OFFICE_SETTINGS_DESCRIPTION =
            Resources.ParnianOfficeResourceFile.SAGA_APPLY_OFFICE_SETTINGS_DESCRIPTION;

        public readonly string SAGA_CHECK_LICENSE_FOR_MODULE_DISPLAYNAME =
            Resources.ParnianOfficeResourceFile.SAGA_CHECK_LICENSE_FOR_MODULE_DISPLAYNAME;

        public readonly string SAGA_CHECK_LICENSE_FOR_MODULE_DESCRIPTION =
            Resources.ParnianOfficeResourceFile.SAGA_CHECK_LICENSE_FOR_MODULE_DESCRIPTION;

        public readonly string SAGA_CHECK_LICENSE_CAPTION =
            Resources.ParnianOfficeResourceFile.SAGA_CHECK_LICENSE_CAPTION;

        public readonly string SAGA_CHECK_LICENSE_DESCRIPTION =
            Resources.ParnianOfficeResourceFile.SAGA_CHECK_LICENSE_DESCRIPTION;

        public readonly string SAGA_ENABLE_WINDOWS_MODULE
            = Resources.ParnianOfficeResourceFile.SAGA_ENABLE_WINDOWS_MODULE;

        public readonly string SAGA_WINDOWS_PERSIAN_DATE
            = Resources.ParnianOfficeResourceFile.SAGA_WINDOWS_PERSIAN_DATE;

        /// <summary>
        /// One English literal serves as both the startup saga name and its description.
        /// </summary>
        public readonly string SAGA_PARNIAN_STARTUP
            = "Configure Parnian Startup";

        public readonly string SAGA_PARNIAN_STARTUP_DESCRIPTION
            = "Configure Parnian Startup";


        /// <summary>
        /// Display names and descriptions for the diagnostics sagas registered in
        /// ParnianOfficeContext.Initialize.
        /// </summary>
        public readonly string PRIMAVERA_DIAG_SAGA
            = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_SAGA;

        public readonly string PRIMAVERA_DIAG_SAGA_DESCRIPTION
            = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_SAGA_DESCRIPTION;

        public readonly string PRIMAVERA_DIAG_SAGA_INSTALATION
            = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_INSTALLATION_SAGA;

        public readonly string PRIMAVERA_DIAG_SAGA_INSTALATION_DESCRIPTION
            = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_INSTALLATION_SAGA_DESCRIPTION;

        public readonly string PRIMAVERA_DIAG_SAGA_LICENSE
           = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_SAGA_LICENSE;

        public readonly string PRIMAVERA_DIAG_SAGA_LICENSE_DESCRIPTION
            = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_SAGA_LICENSE_DESCRIPTION;

        public readonly string PRIMAVERA_DIAG_SAGA_MODULE
           = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_MODULE_SAGA;

        public readonly string PRIMAVERA_DIAG_SAGA_MODULE_DESCRIPTION
            = Resources.ParnianOfficeResourceFile.PRIMAVERA_DIAGNOSTICS_MODULE_SAGA_DESCRIPTIOM;

        /// <summary>
        /// Menu caption read from the resource class.
        /// </summary>
        public readonly string PRIMAVERA_MNU
            = Resources.ParnianOfficeResourceFile.MNU_PRIMAVERA;

        /// <summary>
        /// Field initializers run before this empty body, so every field is filled when the
        /// constructor returns.
        /// </summary>
        public ParnianOfficeResources()
        {
            
        }

        /// <summary>
        /// These const values are compiled into every referencing assembly, so changing one
        /// requires rebuilding its users. ParnianAddinCLSId is static readonly and is read at run
        /// time instead.
        /// </summary>
        public class Constants
        {

            public const string ParnianAddinProgID = "Parnian.Connect";

            public const string LOAD_BEHAVIOR = "LoadBehavior";

            public const string FORCE_LOAD_BEHAVIOR = "ForceLoadBehavior";

            public const string FRIENDLY_NAME = "FriendlyName";

            public const string DESCRIPTION = "Description";

            /// <summary>
            /// The 64-bit and 32-bit add-in file names are combined with the assembly's directory
            /// when registering. Unregistering passes the bare names.
            /// </summary>
            public const string AddinFileName64 = "DRANOZA.Parnian.Office64.dll";

            public const string AddinFileName32 = "DRANOZA.Parnian.Office32.dll";

            public const string PanianExe = "Parnian32.exe";

            /// <summary>
            /// Primavera Control
            /// </summary>
            public const string PrimaveraControlName = "primavera.htm";

            public const string PrimaveraDongleModuleId = "PRIMAVERA17";

            /// <summary>
            /// Parsed once, when the Constants type is first initialized.
            /// </summary>
            public static readonly System.Guid ParnianAddinCLSId = new System.Guid("{00E66C14-6A56-4B8A-A731-7BA000524A47}");

            /// <summary>
            /// Numeric error codes kept as static int fields.
            /// </summary>
            public class Exceptions
            {
                public Exceptions()
                {
                }

                //Parnian Add-in Installer Class Registeration Failure
                public static int ERR_PARNIAN_ADDIN_REGISTERATION_FAILED = 7340032; //0x700000
                /// <summary>
                /// One above the registration failure code: 7340033 is 0x700001.
                /// </summary>
                public static int ERR_LOADBEHAVIOUR = 7340033;
            }
        }

        /// <summary>
        /// Requires the resource class to be inheritable and to have an accessible constructor.
        /// </summary>
        class _Resources : Resources.ParnianOfficeResourceFile
        {
            public _Resources()
            {
            }
        }
    }
}
