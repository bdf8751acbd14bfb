/*
 * Builds the target-language XML files for language "1065" from the invariant language pack and a
 * translation spreadsheet. OnCommit picks the spreadsheet: the user's archive if it yields an
 * Excel XML file, otherwise the latest translation, otherwise the default. It then calls
 * BuildXmlFiles, which copies the invariant XML folder into the working folder, copies each import
 * file with its path rewritten, reloads the copy as a new language pack, replaces labels by object
 * id, entity and column from the sheet rows, and saves every XML, option set and import file.
 * Cancellation is checked between phases and returns the partly built pack, while errors are
 * logged and rethrown.
 */
using DRANOZA.Alvirex.Saga;
using System;
using System.IO;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    /// <summary>
    /// Process and build XML files.
    /// </summary>
    internal class BuildXmlFilesSaga : InstallationSagaBase, IBuildXmlFilesSaga
    {
        #region [_______Properties_______]
        public override KnownOperations Operation { get { return KnownOperations.BuildXmlFiles; } }


public BuildXmlFilesSaga(IInstallationContext context) : base(context)
        {
            this.DisplayName = CrmModuleResources.STEP_PROCESSING_XMLS;
        }
        #endregion

        #region [_______Methods_______]

        /// <summary>
        /// Loads the translation file and builds the Persian Xml files from it.
        /// </summary>
        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;

            // GetExcelXmlFile is called once to test the user archive and again to take its file.
            // The fallback order is user archive, then latest translation, then default.
            var tanslationFile = (options.UserTranslationArchive == null || GN_Alvirex_Crm2016.GetExcelXmlFile(options.UserTranslationArchive) == null ? UtilsEx.GetLatestTranslation() ?? UtilsEx.GetDefaultTranslationExcelXml() : GN_Alvirex_Crm2016.GetExcelXmlFile(options.UserTranslationArchive));
            var xl = tanslationFile;
            // This exception is not caught in OnCommit, so it reaches the caller of the saga.
            if (xl == null) throw new InvalidProgramException("Failed to load 'Translation Excel File.'");
            // An empty root and a null callback mean progress goes through options.RaiseProgress.
            // Any non-null pack counts as success, including one returned early after
            // cancellation.
            result = BuildXmlFiles(UtilsEx.Invariant, xl, "1065", "", null, options) != null;
            return result;
        }
        
        /// <summary>
        /// Changes Target Language Pack based on translation file.
        /// </summary>
        /// <param name="invariant">Invariant source</param>
        /// <param name="xl">Translation file that used for generating translations</param>
        /// <param name="lang">Target language</param>
        /// <param name="root">Root folders upon which we calculate Xml folder. Leave blank to use default (be aware its not invariant and have actual crm name i.g "InstallationCache/DRANOZA.Alvirex.BeldeTo/...."</param>
        /// <param name="reportProgress">Callback to report realtime progress</param>
        /// <returns>New Target Language Pack</returns>
        public DRANOZA.Alvirex.CRM2016.Translation.LangPack BuildXmlFiles(
            DRANOZA.Alvirex.CRM2016.Translation.LangPack invariant,
            DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks.ExcelXmlFile xl,
            string lang, string root, Func<string, int?, bool> reportProgress, InstallationOptions context)
        {
            // Placeholder that is returned if the copy is canceled; it is replaced at the reload
            // step below.
            var result = new DRANOZA.Alvirex.CRM2016.Translation.LangPack(lang, root);
            // The default callback forwards each message and percentage to the options' progress
            // event and always returns true.
            if (reportProgress == null) reportProgress = (x, y) => { context.RaiseProgress(null, x, y); return true; };
            if (xl == null)
            {
                log.WarnFormat("'ExcelXlmFile' Passed is NULL. We will default to latest/defalut translation.");
                xl = UtilsEx.GetLatestTranslation() ?? UtilsEx.GetDefaultTranslationExcelXml();
            }
            log.InfoFormat("Building Xml Files Starts. Using Translation '{0}'", xl.FileName);
            var methodName = "BuildXmlFiles";

            try
            {
                var resultFolder = UtilsEx.GetXmlFolder(UtilsEx.GetWorkingFolder(), lang);
                // The trailing backslash is trimmed so Path.GetDirectoryName yields the parent
                // folder. Example: "C:\W\1065\" becomes "C:\W\1065", whose directory is "C:\W";
                // untrimmed, the directory would be "C:\W\1065" itself.
                resultFolder = resultFolder.EndsWith(@"\") ? resultFolder.Substring(0, resultFolder.Length - 1) : resultFolder;
                var originalFolder = UtilsEx.GetXmlFolder(invariant.RootPath, invariant.Language);
                originalFolder = originalFolder.EndsWith(@"\") ? originalFolder.Substring(0, originalFolder.Length - 1) : originalFolder;
                log.Debug(methodName, "Preparing destination Xml folder. Source Path: '{0}', Destination Path: '{1}'", originalFolder, resultFolder);
                // Copies the whole parent of the invariant XML folder into the parent of the
                // result folder, but only if the source folder exists or can be created.
                if (UtilsEx.EnsureDirectoryExists(originalFolder)) FileSystemServices.XCopy(Path.GetDirectoryName(originalFolder) + @"\*.*", Path.GetDirectoryName(resultFolder), true, true, x =>
                 {
                     switch (x.Status)
                     {
                         case FileSystemServices.XCopyContext.StatusCodes.Start:
                             break;
                         case FileSystemServices.XCopyContext.StatusCodes.Error:
                             // An error with no current file stops the copy by returning false.
                             // Errors on a named file are logged and the copy goes on.
                             if (string.IsNullOrEmpty(x.CurrentFile)) return false;
                             else log.Warning(methodName, "An error occured and ignored while trying to copy file: '{0}'", x.LastError.Message);
                             break;
                         case FileSystemServices.XCopyContext.StatusCodes.Finished:
                             reportProgress($"Creating: {Path.GetFileName(x.CurrentFile)}", x.PercentComplete);
                             break;
                     }
                     // Returning false when the context is canceled tells XCopy to stop.
                     return !Context.Canceled;
                 });
                //Check if we have canceled copy. must return immediatly.
                if (Context.Canceled) return result;
                //End: Preparing Destination Folder.
                var allXmlFiles = UtilsEx.GetAllImportFiles(invariant.RootPath, invariant.Language);
                // For each import file the path is lower-cased, the invariant root is swapped for
                // the working folder, and the language code is replaced wherever it appears.
                // Example: with root C:\Inv, working folder C:\Work and invariant language 1033,
                // C:\Inv\1033\x.xml becomes C:\Work\1065\x.xml.
                foreach (var xmlFile in allXmlFiles)
                {
                    try
                    {
                        var r = invariant.RootPath.EndsWith(@"\") ? invariant.RootPath.Substring(0, invariant.RootPath.Length - 1) : invariant.RootPath;
                        var s = UtilsEx.GetWorkingFolder().EndsWith(@"\") ? UtilsEx.GetWorkingFolder().Substring(0, UtilsEx.GetWorkingFolder().Length - 1) : UtilsEx.GetWorkingFolder();
                        var dest = xmlFile.ToLowerInvariant().Replace(r.ToLowerInvariant(), s).Replace(invariant.Language, lang);
                        UtilsEx.EnsureDirectoryExists(Path.GetDirectoryName(dest));
                        File.Copy(xmlFile, dest, true);
                        log.Informantion(methodName, "'Import File' Successfully Prepared. FileName:{0}", dest);
                    }
                    catch (Exception ex)
                    {
                        // A failed copy is logged and skipped, so the loop continues with the
                        // remaining import files.
                        log.Error(methodName, "An error occured while trying to prepare 'newimport'. File:{0}, Error:{1}", xmlFile, ex.Message);
                    }
                }
                // The result folder must exist after the copy; otherwise the outer catch logs the
                // error and rethrows it.
                if (!Directory.Exists(resultFolder))
                {
                    throw new DirectoryNotFoundException(resultFolder);
                }


                // Reloaded from the working folder so the pack holds the copied files that the
                // labels will be written into.
                result = new DRANOZA.Alvirex.CRM2016.Translation.LangPack(lang, UtilsEx.GetWorkingFolder());
                
                // Every invariant XML file must have arrived. Otherwise the throw is logged by the
                // outer catch and passed on to the caller.
                if (!(result.GetXmlFiles(false).Count == invariant.XmlFiles.Count))
                {
                    throw new InvalidProgramException(string.Format("Invalid number of Xml Files. Expected:{0}, Actual:{1}", invariant.GetXmlFiles(false).Count, result.GetXmlFiles(false).Count));
                }
                log.Debug(methodName, "#{0} Xml files successfully loaded in target language pack.", result.GetXmlFiles(false).Count);
                DRANOZA.Alvirex.CRM2016.Translation.XmlDictionary dictionary = null;
                var crmUtils = GlobalContext.Current.GetService<ICrmModuleUtils>();
                // The dictionary is built inside crmUtils.Run with a 240 timeout, and Run's
                // progress values are shown as the dialogue's secondary progress.
                crmUtils.Run(() => { dictionary = result.GetDictionary(false); return true; }, (x, y) => context.Dialogue.SecondaryProgress = x, timeOut: 240);
                //Update Lookup Entries with new target language code.
                foreach (var entry in dictionary.GetAllEntries())
                {
                    // Every item and import label is retagged with the target language, so the
                    // saved files carry the new code.
                    if (entry.Item != null) entry.Item.LanguageCode = lang;
                    if (entry.ImportLabel != null) entry.ImportLabel.LanguageCode = lang;
                }
                if (Context.Canceled) return result;
                var sheetRecords = xl.LocalizedLabels;
                var failedLabels = new System.Collections.Generic.List<DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks.LocalizedLabelsXmlWorksheet.LocalizedLabelRow>();
                if (sheetRecords != null)
                {
                    log.Debug(methodName, "#{0} labels selected for build process.", sheetRecords.Labels.Count);
                    int counter = 0;
                    foreach (var row in sheetRecords.Labels)
                    {
                        if (Context.Canceled)
                        {
                            break;
                        }


                        try
                        {
                            // Progress is reported at counters 0, 100, 200 and so on. Example:
                            // with 1000 labels, the report at counter 500 shows 50.
                            if (counter % 100 == 0) //reduce number of progress reports.
                            {
                                reportProgress("Building Lables...", (counter * 100) / sheetRecords.Labels.Count);
                            }
                            counter++;
                            var en = row.EntityNameCell == null ? null : row.EntityNameCell.Value;
                            var oId = row.ObjectIdCell == null ? null : row.ObjectIdCell.Value;
                            var oCName = row.ObjectColumnNameCell == null ? null : row.ObjectColumnNameCell.Value;
                            // Uses the cell for the target-language column and falls back to the
                            // "1033" column when that value is null or whitespace.
                            var lang1033 = row.GetLabelCell(lang) == null ? null : row.GetLabelCell(lang).Value;
                            var lang1065 = row.GetLabelCell("1033") == null ? null : row.GetLabelCell("1033").Value;
                            var translatedValue = string.IsNullOrWhiteSpace(lang1033) ? lang1065 : lang1033;
                            Guid id;
                            // Rows whose object id does not parse as a Guid are logged and skipped
                            // without being added to failedLabels.
                            if (Guid.TryParse(oId, out id))
                            {
                                // Replace returning 0 means no entry matched the id, entity and
                                // column. Such rows are collected only so they can be counted in
                                // the summary log.
                                var result2 = dictionary.Replace(id, en, oCName, translatedValue);
                                if (result2 == 0)
                                {
                                    log.Debug(methodName, "Failed to update value. Id:'{0}', Entity:'{1}', Column:'{2}.", id, en, oCName);
                                    failedLabels.Add(row);
                                }
                            }
                            else log.Warning("", "Invalid object id :{0}", oId);
                        }
                        catch (Exception ex)
                        {
                            log.Error(methodName, "An error occured while trying to build this label. Id:{0}, Err:{1}", row.ObjectIdCell == null ? "" : row.ObjectIdCell.Value, ex.Message);
                        }
                    }
                }
                else throw new Exception(string.Format("Invalid 'Localized Labels WorkSheet'. We failed to find the 'Localized Labels' worksheet in the 'Translation File'."));
                if (Context.Canceled) return result;

                log.InfoFormat("Finished Building Labels. #{0} Lables Processed. #{1} Lables Missed (Not found in any of target Xml Files'.", sheetRecords.Labels.Count, failedLabels.Count);
                // More than 100 misses only triggers a warning; the build still goes on to save
                // the files.
                if (failedLabels.Count > 100) log.WarnFormat("Failed to replace '{0}' items in target Xml Files. Probably there is something wrong with build 'Dictionary'  or some of Xml Files are not correctly loaded.", failedLabels.Count);
                int index = 0;
                var total = result.GetXmlFiles(false).Count;
                foreach (var xmlFile in result.GetXmlFiles(false))
                {
                    if (Context.Canceled) return result;

                    log.DebugFormat("Saving XmlFile: '{0}'", xmlFile.FileName);
                    // Example: with a total of 40 files, the eleventh save (index 10) reports 25.
                    reportProgress($"Saving: {Path.GetFileName(xmlFile.FileName)}", (index * 100) / total);
                    index++;
                    xmlFile.Save();
                }
                // Option set and import files are saved after the main XML files, without any
                // progress reports.
                foreach (var xmlFile in result.GetOptionSetFiles(false))
                {
                    if (Context.Canceled) return result;

                    log.DebugFormat("Saving OptionSet XmlFile: '{0}'", xmlFile.FileName);
                    xmlFile.Save();
                }
                foreach (var xmlFile in result.GetImportFiles(false))
                {
                    if (Context.Canceled) return result;
                    log.DebugFormat("Saving Import XmlFile: '{0}'", xmlFile.FileName);
                    xmlFile.Save();
                }
                log.InfoFormat("'BuildXmlFiles Successfully Completed.'. #{0} files processed.", total);
                    reportProgress($"BuildXmlFiles Successfully Completed.", 100);
                
            }
            catch (Exception ex)
            {
                // Errors are logged and then passed on to the caller.
                log.ErrorFormat("An error occured while trying to 'BuildXmlFiles'. Error: '{0}'", ex.Message);
                // The original exception is rethrown with its stack trace intact after logging.
                throw;
            }

            return result;

        }
        #endregion
        protected static DRANOZA.ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(BuildXmlFilesSaga));
    }
}
