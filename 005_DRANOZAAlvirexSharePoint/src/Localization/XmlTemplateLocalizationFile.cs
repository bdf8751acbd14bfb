/*
 * Moves the text of XML templates through a localization table. FillResourceTable parses this
 * file's content and adds each configuration's Title, Description and DisplayCategory to the
 * table. It keys them by header "Name_ID" of the template and by field plus configuration ID.
 * DoBuild parses the neutral locale file, replaces those fields with matching table entries, and
 * writes the XML as UTF-8 to the fa-IR output path. Both methods build the same keys, so a change
 * to the key format must be made in both.
 */
using System;
using System.IO;
using System.Text;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    internal class XmlTemplateLocalizationFile : LocalizationFile
    {       
        /// <summary>
        /// Returns true only if the output file exists after writing; any exception is logged and
        /// turns into false instead of reaching the caller.
        /// </summary>
        protected override bool DoBuild(Localization.LocalizationBuildOptions options)
        {
            bool result = false;
            try
            {
                string xmlContent = this.GetLocaleFile("neutral", false).GetContent(false);

                XmlParser parser = new XmlParser(xmlContent);

                if (!parser.IsValid)
                {
                    throw new Exception("Invalid Xml. This file is not a valid Xml file.");
                }

                foreach (var item in parser.GetTemplates())
                {
                    foreach (var innerItem in item.GetConfigurations())
                    {
                        // For a template named "T" with ID 2, the header is "T_2"; the same header
                        // is used by every configuration of that template.
                        string header = string.Format("{0}_{1}", item.Name, item.ID);
                        LocalizationEntry localEntry;

                        // For configuration ID 5 the key is "Title_5"; when no entry is found, the
                        // neutral value stays unchanged.
                        localEntry = this._table.GetEntry(this.Name, header, string.Format("{0}_{1}", "Title", innerItem.ID), false);
                        if (localEntry != null) innerItem.Title = localEntry.FarsiOrEnglish;

                        localEntry = this._table.GetEntry(this.Name, header, string.Format("{0}_{1}", "Description", innerItem.ID), false);
                        if (localEntry != null) innerItem.Descriptiom = localEntry.FarsiOrEnglish;

                        localEntry = this._table.GetEntry(this.Name, header, string.Format("{0}_{1}", "DisplayCategory", innerItem.ID), false);
                        if (localEntry != null) innerItem.DisplayCatgory = localEntry.FarsiOrEnglish;
                    }
                }

                string outputFile = this.GetOutputPath("fa-IR", options);
                // The document is serialized once, after every configuration of every template has
                // been processed.
                string resultContent = parser.XmlDocument.OuterXml;
                File.WriteAllText(outputFile, resultContent.ToString(), Encoding.UTF8);
                result = File.Exists(outputFile);


                log.InfoFormat("'Xml Template' successfuliy built. FileName: {0}", outputFile);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to build 'Xml Template'. Name: {0}, Error: {1}", this.Name, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Blank or whitespace content adds no entries and writes no log line. Errors are logged,
        /// not rethrown, so entries added before a failure stay in the table.
        /// </summary>
        protected override void FillResourceTable(ILocaliztionTable table)
        {
            string content = this.GetContent(false);

            try
            {
                if (!string.IsNullOrWhiteSpace(content))
                {
                    XmlParser parser = new XmlParser(content);

                    if (!parser.IsValid)
                    {
                        // Content is never blank inside this block, so invalid XML always throws,
                        // whatever IsCriticalInput returns.
                        if (this.IsCriticalInput() || !string.IsNullOrWhiteSpace(content))
                        {
                            throw new Exception("Invalid Xml. This file is not a valid Xml file.");
                        }
                    }

                    foreach (var item in parser.GetTemplates())
                    {
                        string header = string.Format("{0}_{1}", item.Name, item.ID);

                        foreach (var innerItem in item.GetConfigurations())
                        {
                            // Each entry is tagged with this file's Locale under the same header
                            // and key that DoBuild looks up.
                            table.AddEntry(Name, header, string.Format("{0}_{1}", "Title", innerItem.ID), this.Locale, innerItem.Title);
                            table.AddEntry(Name, header, string.Format("{0}_{1}", "Description", innerItem.ID), this.Locale, innerItem.Descriptiom);
                            table.AddEntry(Name, header, string.Format("{0}_{1}", "DisplayCategory", innerItem.ID), this.Locale, innerItem.DisplayCatgory);
                        }
                    }

                    log.InfoFormat("'XmlTemplate' successfully loaded. Name:{0}", this.Name);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to load 'Xml Template'. Name: {0}, Error: {1}", this.Name, ex.Message);
            }
        }
    }
}
