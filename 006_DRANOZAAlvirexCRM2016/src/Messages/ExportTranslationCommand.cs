/*
 * Declares the ExportTranslation command as a data-only class. The Command attribute gives its
 * name, description and help text. The five string properties hold the server URL, organization,
 * credentials and a file name. All of them are plain auto-properties, so nothing is checked or
 * defaulted here; each stays null until set.
 */
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Attributes;

using Microsoft.Xrm.Sdk;

namespace DRANOZA.Alvirex.CRM2016.Messages
{
    [Command("ExportTranslation", "Exports a translation (zip) file", @"
Uploads user translation file, avoiding the issue with 'RibbonCustomizations.
Where:
    ServerUrl: Url to server.
    Organization: name of the organization.
    UserName: User name that will be used to connect to organization sevices
    Password: Password that will be used to connect to organizatoion sercices
    SkipRibbonCustomization: When selected ribbon customization entries will be skipped (not translated).
")]
    class ExportTranslationCommand
    {
        /// <summary>
        /// Kept as a raw string here, not parsed or checked as a URL.
        /// </summary>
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

        /// <summary>
        /// Unlike the other four, this value is not named in the help text.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }
    }
}
