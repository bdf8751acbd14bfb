/*
 * Declares the UploadTranslation command as a data-only class. The Command attribute gives its
 * name, description and help text. Five string properties hold the connection settings and the
 * translation file path. A bool and an int add two options, ribbon skipping and a split size.
 * Every member is a plain auto-property with no checks, so each keeps its type's default until
 * set.
 */
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Attributes;

using Microsoft.Xrm.Sdk;

namespace DRANOZA.Alvirex.CRM2016.Messages
{
    [Command("UploadTranslation", "Uploads a translation file", @"
Uploads user translation file, avoiding the issue with 'RibbonCustomizations.
Where:
    ServerUrl: Url to server.
    Organization: name of the organization.
    UserName: User name that will be used to connect to organization sevices
    Password: Password that will be used to connect to organizatoion sercices
    SkipRibbonCustomization: When selected ribbon customization entries will be skipped (not translated).
")]
    class UploadTranslationCommand
    {
        public string ServerUrl
        {
            get;
            set;
        }

        public string Organization
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string TranslationFile
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to false, so unless it is set, nothing in this class marks ribbon customization
        /// entries to be skipped.
        /// </summary>
        public bool SkipRibbonCustomization
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 0 when never set; no range or sign is enforced here.
        /// </summary>
        public int SplitSize
        {
            get;
            set;
        }
    }
}
