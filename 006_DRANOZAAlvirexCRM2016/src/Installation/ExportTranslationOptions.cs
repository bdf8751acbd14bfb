/*
 * Holds the settings for exporting a CRM translation archive, and lazily opens, caches and hands
 * out the translation zip files that the export works from. ExportTranslationOptions keeps three
 * cached archives. The first is the default (original) one, the second is opened from
 * TranslationFileName, and the third is the latest one, which falls back to the original when none
 * is found. Each getter opens its archive only on first use or when refresh is true, so later
 * calls get the same instance back. A second type, NullDialogue, is an installer dialogue that
 * ignores every call.
 */
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Security.Principal;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public class ExportTranslationOptions
    {
        /// <summary>
        /// Filled by GetOriginalTranslationArchive and also handed out by
        /// GetLatestTranslationArchive when no latest archive exists.
        /// </summary>
        TranslationZipFile m_OriginalZip;
        /// <summary>
        /// Stays null while TranslationFileName is blank, so GetSourceTranslationArchive can return
        /// null.
        /// </summary>
        TranslationZipFile m_SourceZip;
        TranslationZipFile m_LatestZip;
        string _outputFileName;
        public string TranslationFileName { get; set; }
        public string OutPutFileName
        {
            get
            {
                // The default name is built once and stored, so repeated reads return the same
                // name as the clock moves on. Setting null or whitespace makes the next read build
                // a fresh one.
                if (string.IsNullOrWhiteSpace(_outputFileName))
                {
                    var crmPath = GlobalContext.GetService<ICrmModuleUtils>().GetCRMInstallationPath();
                    var root = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    var cal = new System.Globalization.PersianCalendar();
                    var now = DateTime.Now;
                    // Date and time parts come from the Persian calendar and are zero-padded, so
                    // month 5 and second 7 appear as 05 and 07. The time parts are joined by
                    // hyphens because a colon cannot appear in a Windows file name.
                    var fn = string.Format("CrmTranslation[{0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}].zip", cal.GetYear(now), cal.GetMonth(now), cal.GetDayOfMonth(now),cal.GetHour(now), cal.GetMinute(now), cal.GetSecond(now));
                    _outputFileName = Path.Combine(root, fn);
                }
                return _outputFileName;
            }
            set
            {
                _outputFileName = value;
            }
        }
        public BaseTranslationOptions BaseTranslation { get; set; }

        public ReplaceOptions ReplaceOption { get; set; }

        public bool ExtractDlls { get; set; }

        public bool ImportLocalizedLables { get; set; }

        public ExcelXmlFile Source { get; set; }

        public TranslationZipFile GetOriginalTranslationArchive(bool refresh = false)
        {
            if (m_OriginalZip == null || refresh)
            {
                // On refresh the archive is reloaded and the cached instance replaced.
                m_OriginalZip = UtilsEx.GetDefaultTranslationZip(false);
            }
            return m_OriginalZip;
        }

        public TranslationZipFile GetSourceTranslationArchive(bool refresh = false)
        {
            if (m_SourceZip == null || refresh)
            {
                // With a blank file name nothing is opened and any archive cached earlier is kept,
                // even when refresh is true.
                if (!string.IsNullOrWhiteSpace(TranslationFileName))
                {
                    m_SourceZip = TranslationZipFile.TryOpen(TranslationFileName, false);
                }
            }
            return m_SourceZip;
        }

        public TranslationZipFile GetLatestTranslationArchive(bool refresh = false)
        {
            if (m_LatestZip == null || refresh)
            {
                m_LatestZip = UtilsEx.GetLatestTranslationZip();
                // When no latest archive is found, the original one is used, which may load and
                // cache m_OriginalZip as a side effect. A later refresh tries the latest lookup
                // again first.
                if (m_LatestZip == null)
                    m_LatestZip = GetOriginalTranslationArchive();
            }
            return m_LatestZip;
        }

        /// <summary>
        /// Defaults are to always replace and to import localized labels. ExtractDlls starts false,
        /// and BaseTranslation and Source start null.
        /// </summary>
        public ExportTranslationOptions()
        {
            ReplaceOption = ReplaceOptions.Always;
            ImportLocalizedLables = true;
        }
    }



    /// <summary>
    /// Implements IInstallerDialogue with no effect. Every setter and Display do nothing,
    /// GetMessage returns an empty string and GetControl returns null. The three progress counters
    /// are plain stored properties, so this can be passed wherever a dialogue is required but
    /// nothing should be shown.
    /// </summary>
    public class NullDialogue : IInstallerDialogue
    {
        public void SetContent(string header, string message, string detail, string item)
        {
        }

        public void SetHeader(string header)
        {
        }

        public void SetMessage(string message)
        {
        }

        public void SetDetail(string detail)
        {
        }

        public void SetItem(string item)
        {
        }

        public void Display()
        {
        }

        public string GetMessage()
        {
            return "";
        }
        public void AddStepResult(bool success, string successMessage, string failedMessage, Exception err = null)
        {
        }


        public int PrimaryProgress
        {
            get;
            set;
        }

        public int SecondaryProgress
        {
            get;
            set;
        }

        public int NumberOfSteps
        {
            get;
            set;
        }

        public DRANOZA.Alvirex.Library.Controls.WebControl GetControl(string id)
        {
            return null;
        }

    }
}
