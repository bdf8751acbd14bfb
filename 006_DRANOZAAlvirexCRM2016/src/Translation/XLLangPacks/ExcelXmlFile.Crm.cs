using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    /// <summary>
    /// The CRM translation workbook (CrmTranslations.xml): sheets "Information", "Display Strings",
    /// "Localized Labels" and the resource sheets, with language columns named by LCID.
    /// </summary>
    public partial class ExcelXmlFile
    {
        private static readonly DRANOZA.ILogger log = typeof(ExcelXmlFile).GetLogger();

        private const string LOCALIZED_LABELS = "Localized Labels";
        private const string DISPLAY_STRINGS = "Display Strings";

        private LocalizedLabelsXmlWorksheet m_LocalizedLabels;
        private DisplayStringsXmlWorksheet m_DisplayStrings;
        private Dictionary<string, ResourceWorksheet> m_ResourceWorksheets = new Dictionary<string, ResourceWorksheet>();

        partial void OnLoaded()
        {
            m_LocalizedLabels = null;
            m_DisplayStrings = null;
            m_ResourceWorksheets = new Dictionary<string, ResourceWorksheet>();
        }

        /// <summary>
        /// A translation archive (CrmTranslation.zip) holds the workbook as its CrmTranslations.xml entry.
        /// </summary>
        partial void ReadArchive(string fileName, ref string xml)
        {
            if (TranslationZipFile.IsZip(fileName))
                xml = new TranslationZipFile(fileName).GetByName(UtilsEx.CrmTranslationFileName).GetContentString();
        }

        /// <summary>
        /// An empty CRM translation workbook; callers take a Clone() of it.
        /// </summary>
        public static ExcelXmlFile Template
        {
            get
            {
                ExcelXmlFile file = new ExcelXmlFile();
                file.Load(TEMPLATE);
                return file;
            }
        }

        public LocalizedLabelsXmlWorksheet LocalizedLabels
        {
            get
            {
                if (m_LocalizedLabels == null)
                {
                    ExcelXmlWorksheet sheet = GetWorksheet(LOCALIZED_LABELS);
                    m_LocalizedLabels = sheet == null ? null : new LocalizedLabelsXmlWorksheet(sheet);
                }
                return m_LocalizedLabels;
            }
        }

        public DisplayStringsXmlWorksheet DisplayStrings
        {
            get
            {
                if (m_DisplayStrings == null)
                {
                    ExcelXmlWorksheet sheet = GetWorksheet(DISPLAY_STRINGS);
                    m_DisplayStrings = sheet == null ? null : new DisplayStringsXmlWorksheet(sheet);
                }
                return m_DisplayStrings;
            }
        }

        /// <summary>
        /// The resource sheet named sheetName (key in column 0, then "1033" and "1065"). The callers
        /// that write pass dontCreate = true and get a new sheet when it is missing; the callers that
        /// only look pass false and get null when it is missing.
        /// </summary>
        public ResourceWorksheet GetResourceWorksheet(string sheetName, bool dontCreate)
        {
            ResourceWorksheet result;
            if (m_ResourceWorksheets.TryGetValue(sheetName, out result))
                return result;
            ExcelXmlWorksheet sheet = GetWorksheet(sheetName);
            if (sheet == null && dontCreate)
            {
                sheet = AddWorksheet(sheetName);
                ExcelXmlSheetRow header = sheet.AppendRow();
                header.Cells[0].Value = "Key";
                sheet.AddLanguageColumn("1033");
                sheet.AddLanguageColumn("1065");
            }
            if (sheet == null)
                return null;
            result = new ResourceWorksheet(sheet);
            m_ResourceWorksheets[sheetName] = result;
            return result;
        }

        public bool Validate(bool Throw = true)
        {
            if (LocalizedLabels == null)
            {
                if (Throw)
                    throw new InvalidProgramException("Invalid translation file. There is no 'Localized Labels' sheet.");
                return false;
            }
            return LocalizedLabels.Validate(Throw);
        }

        /// <summary>
        /// The Persian text of the first translated label whose English text is english; null when
        /// there is none.
        /// </summary>
        public string Translate(string english)
        {
            if (string.IsNullOrWhiteSpace(english) || LocalizedLabels == null)
                return null;
            LocalizedLabelsXmlWorksheet.LocalizedLabelRow row = LocalizedLabels.GetByEnglish(english);
            return row == null ? null : row.Fa;
        }

        /// <summary>
        /// Fills the untranslated labels from the translated labels of source with the same English
        /// text. The call back can stop the run through Cancel.
        /// </summary>
        public void AutoTranslateEx(ExcelXmlFile source, Action<AutoTranslationCallBackArgs> callBack, DRANOZA.ILogger log = null)
        {
            if (source == null || source.LocalizedLabels == null || LocalizedLabels == null)
                return;
            AutoTranslationCallBackArgs args = new AutoTranslationCallBackArgs();
            args.WorksheetCount = 1;
            args.WorksheetName = LOCALIZED_LABELS;
            args.Total = LocalizedLabels.Labels.FindAll(x => !x.IsTranslated).Count;
            args.AutoTranslated = LocalizedLabels.AutoTranslate(source.LocalizedLabels, (percent, translated) =>
            {
                args.Processed++;
                args.AutoTranslated = translated;
                if (callBack != null)
                    callBack(args);
                return !args.Cancel;
            }, log ?? ExcelXmlFile.log);
            args.WorksheetProcessed = 1;
        }

        private const string TEMPLATE = @"<?xml version=""1.0"" encoding=""utf-8""?>
<?mso-application progid=""Excel.Sheet""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet"" xmlns:o=""urn:schemas-microsoft-com:office:office"" xmlns:x=""urn:schemas-microsoft-com:office:excel"" xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"" xmlns:html=""http://www.w3.org/TR/REC-html40"">
<Worksheet ss:Name=""Information""><Table>
<Row><Cell><Data ss:Type=""String"">Organization Id</Data></Cell><Cell><Data ss:Type=""String""></Data></Cell></Row>
<Row><Cell><Data ss:Type=""String"">Organization Name</Data></Cell><Cell><Data ss:Type=""String""></Data></Cell></Row>
<Row><Cell><Data ss:Type=""String"">Export Date</Data></Cell><Cell><Data ss:Type=""String""></Data></Cell></Row>
<Row><Cell><Data ss:Type=""String"">Base Language Id</Data></Cell><Cell><Data ss:Type=""String"">1033</Data></Cell></Row>
<Row><Cell><Data ss:Type=""String"">Solution Name</Data></Cell><Cell><Data ss:Type=""String"">Default</Data></Cell></Row>
</Table></Worksheet>
<Worksheet ss:Name=""Display Strings""><Table>
<Row><Cell><Data ss:Type=""String"">Entity Name</Data></Cell><Cell><Data ss:Type=""String"">Display String Key</Data></Cell><Cell><Data ss:Type=""String"">1033</Data></Cell><Cell><Data ss:Type=""String"">1065</Data></Cell></Row>
</Table></Worksheet>
<Worksheet ss:Name=""Localized Labels""><Table>
<Row><Cell><Data ss:Type=""String"">Entity Name</Data></Cell><Cell><Data ss:Type=""String"">Object Id</Data></Cell><Cell><Data ss:Type=""String"">Object Column Name</Data></Cell><Cell><Data ss:Type=""String"">1033</Data></Cell><Cell><Data ss:Type=""String"">1065</Data></Cell></Row>
</Table></Worksheet>
</Workbook>";
    }
}
