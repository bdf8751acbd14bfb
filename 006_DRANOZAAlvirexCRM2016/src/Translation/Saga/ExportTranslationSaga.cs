/*
 * Builds a zip of CRM translations as a saga step and saves it to a file. DoExecute sends
 * step-change events to the saga dialogue, calls BuildTranslationZip and saves the result under
 * the configured name or CrmTranslations.zip. BuildTranslationZip chooses a target Excel XML
 * translation: the file downloaded from the organization, else the source archive, else the
 * original archive. It can overwrite the target's 1065 labels from the source, fills resource
 * worksheets from known DLLs, drops label rows with no entity name or 1033 text, and
 * auto-translates. It then packs the XML and 1065 web resources into a new archive, and it logs
 * exceptions and returns whatever archive exists at that point.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation.Helpers;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Saga;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation.Saga
{
    class ExportTranslationSaga : SagaAction
    {
        ICrmModuleContext _crmModuleContext;
        protected static ILogger log = typeof(ExportTranslationSaga).GetLogger();

        public ExportTranslationSaga(ICrmModuleContext moduleContext)
        {


            // When no context is passed, the globally registered module context is used.
            _crmModuleContext
                = moduleContext
                ?? GlobalContext.GetContext<ICrmModuleContext>(false);
            this.Name = "BuildTranslationZip";
            this.DisplayName = "Build Translation Zip File";
            // The saga runs this step by calling DoExecute through the Action delegate.
            this.Action = this.DoExecute;
        }


        /// <summary>
        /// This is executed when this action is executed in a moduleAction.
        /// </summary>
        public SagaStatus DoExecute(SagaExecutionContext ctx)
        {
            InstallationOptions installationOptions = ctx.GetInstallationOptions();
            // A blank option means the archive is written as CrmTranslations.zip, a relative path
            // resolved against the process's current directory.
            string outPutFileName = string.IsNullOrWhiteSpace(installationOptions.ExportTranslationOptions.OutPutFileName) ?
               $"CrmTranslations.zip" :
               installationOptions.ExportTranslationOptions.OutPutFileName;

            try
            {
                // Each call adds another handler to the options object, so step messages and
                // progress raised during the build appear in the saga dialogue's status.
                installationOptions.OnStepChange += (o, e) =>
                {
                    ctx.Dialogue.StatusLabel = e.StepMessage;
                    ctx.Dialogue.StatusProgress = e.StepProgess;
                };
                TranslationZipFile archive = BuildTranslationZip(installationOptions, ctx);
                archive.SaveAs(outPutFileName);

                log.NoticeFormat(
                    "Exported Translation Successfully Saved :'{0}'", outPutFileName);

            }
            catch (Exception )
            {

                throw;
            }
            // A failure to build or save the archive is rethrown, so the saga marks this step
            // failed.
            return SagaStatus.Success;

        }


        /// <summary>
        /// It builds the TranslationZip based on InstallationOptions.
        /// </summary>
        public static TranslationZipFile BuildTranslationZip(
            InstallationOptions context,
            SagaExecutionContext ctx)
        {
            TranslationZipFile finalArchive = null;
            var tmpManager = CrmModuleUtils.Instance;

            string stepId = nameof(BuildTranslationZip);

            try
            {



                TranslationZipFile version20Archive = UtilsEx.GetDefaultTranslationZip(false);
                TranslationZipFile customSourceArchive = null;
                var targetTranslation = (ExcelXmlFile)null;
                ExcelXmlFile defaultTranslation = null;
                ExcelXmlFile sourceTranslation = null;


                ExportTranslationOptions exportOptions
                    = context.ExportTranslationOptions;


                // The three flags below come from the same ReplaceOption: labels are replaced for
                // every value except Never, while server web resources that already exist are
                // overwritten only for Always.
                bool importLocalizedLabels =
                    exportOptions.ImportLocalizedLables;

                bool replaceExisting =
                    exportOptions.ReplaceOption
                    != ReplaceOptions.Never;

                bool forceTeplace =
                    exportOptions.ReplaceOption == ReplaceOptions.Always;

                bool extractDlls =
                    exportOptions.ExtractDlls;


                // The source archive is the one named by the options, if it can be loaded; the
                // fallbacks are applied after the original archive is read.
                customSourceArchive
                  = customSourceArchive
                  ?? exportOptions.GetSourceTranslationArchive(false);

                // A named file that could not be loaded is only logged, and the build goes on with
                // the fallback archives.
                if (!string.IsNullOrWhiteSpace(exportOptions.TranslationFileName)
                    && customSourceArchive == null)
                {
                    log.Error(stepId, "'Invalid Translation Archive'. File: '{0}'",
                        exportOptions.TranslationFileName);

                }

                version20Archive = exportOptions.GetOriginalTranslationArchive(false);
                // The default translation comes from the original archive and is null when that
                // archive cannot be obtained.
                defaultTranslation = version20Archive == null ? null : version20Archive.GetExcelXmlFile();
                // If no custom archive was loaded, the base is the default archive when
                // BaseTranslation is Original, and the latest archive otherwise.
                customSourceArchive = customSourceArchive ??
                    (exportOptions.BaseTranslation == BaseTranslationOptions.Original ? version20Archive : exportOptions.GetLatestTranslationArchive(false));

                // The source translation is null only when the chosen source archive is null.
                sourceTranslation = 
                    customSourceArchive == null ? 
                    null :customSourceArchive.GetExcelXmlFile();



                context.Dialogue.SetHeader(ResourceStrings.STEP_DOWNLOAD_TRANSLATION);
                if (ctx != null) ctx.Dialogue.PrimaryCaption = ResourceStrings.OPERATION_EXPORT_TRANSLATION;
                string organzationTranslationFile = string.Empty;
                // The organization is downloaded only when the option is set and the organization
                // also passes the validity check; otherwise the archives supply the target.
                importLocalizedLabels = importLocalizedLabels && context.IsOrganizationValid(true, true);
                if (importLocalizedLabels)
                {
                    /**
                     * Downloading customizations
                     */


                    if (!context.GetOrganizationServiceHelper()
                                      .EnsureCurrentUserLanguageIdIs1033())
                    {
                        log.WarnFormat($"Failed to set User Language Code to 1033. Some dynamics customizations such as import/export of translations, are required to be done under the base language. Failing to set user language may result in unpredicted situations.");
                    }


                    context.Dialogue.SetMessage(ResourceStrings.STEP_DOWNLOAD_TRANSLATION);
                    if (ctx != null) ctx.Dialogue.PrimaryDescription = ResourceStrings.STEP_DOWNLOAD_TRANSLATION;

                    log.InfoFormat("Downloading 'Crm Translation File'. It may take a few minutes. Organiztion Name:{0} ", context.OrganizationName);


                    bool hasLocalLanguage = context.GetOrganizationServiceHelper()
                        .RetrieveProvisionedLanguagePacks().Contains(1065);

                    context.Dialogue.SetMessage(ResourceStrings.STEP_IMPORT_TRANSLATION);

                    // The closure stores the downloaded export in organzationTranslationFile, and
                    // the second callback mirrors the helper's progress value to the dialogue.
                    tmpManager.Run(() =>
                     {
                         organzationTranslationFile
                     = context.GetOrganizationServiceHelper().GetTranslationExportAsString();
                         return true;
                     }, (x, y) =>
                     {
                         context.Dialogue.SecondaryProgress = x;
                         context.RaiseProgress(
                                 $"Downloading Translation...",
                                     x
                                     );
                     }, () => { return false; }, true, 180, 1);

                    // The result counts as valid only if it is non-blank and contains "Worksheet";
                    // otherwise the step is recorded as failed and the exception ends the build,
                    // which the outer handler logs.
                    bool hasValidResult = !string.IsNullOrWhiteSpace(organzationTranslationFile) && organzationTranslationFile.Contains("Worksheet");
                    context.Dialogue.AddStepResult(hasValidResult,
                        String.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_SUCCESS, 1, 2, 3),
                        String.Format(ResourceStrings.STEP_DOWNLOAD_TRANSLATION_FAILED, 1, 2, 3));


                    if (!hasValidResult)
                    {
                        throw new Exception($"Invalid 'CRM Translation File'. We expect a valid Excel Xml File.");
                    }

                    log.InfoFormat($"'CRM Translation' Successfully Downloaded.");

                  targetTranslation = new ExcelXmlFile();
                  targetTranslation.Load(organzationTranslationFile);

                    // A 1065 column is added to both sheets so that later GetLabelCell("1065")
                    // calls on target rows find a cell to write.
                    targetTranslation.LocalizedLabels.AddLanguageColumn("1065");
                    targetTranslation.DisplayStrings.AddLanguageColumn("1065");


                    log.Informantion(stepId, "Translation file downlaod completed. Approximate size:'{0}' bytes.",
                        organzationTranslationFile.Length);

                }
                else
                {
                    log.Debug(stepId, "Download of 'Crm Translation File' bypassed. We will use the default translations.");
                }

                context.RaiseProgress("Ready", 0);


                // The fallback order for the target is the downloaded file, then the source
                // translation, then the default translation.
                targetTranslation = targetTranslation != null ? targetTranslation :
                    (sourceTranslation != null ? sourceTranslation : defaultTranslation);

                if (replaceExisting && targetTranslation != null)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS);
                    int replaced = 0;

                    log.Debug(stepId, "Substituting Strings with default values.");

                    // Replacing labels needs the source labels; without them the build stops here
                    // and the outer handler logs the exception.
                    if (sourceTranslation == null || sourceTranslation.LocalizedLabels == null)
                    {
                        throw new Exception($"Default Translation Not Found. We require the 'Default Translation' for this operation.");
                    }

                    var localizedLabelsWorkSheet = targetTranslation.LocalizedLabels;

                    var sourceLocalizedLabeRows =
                       sourceTranslation == null ?
                       defaultTranslation.LocalizedLabels.Labels :
                       sourceTranslation.LocalizedLabels.Labels;

                    var localizedLabelFallBackSheet =
                        defaultTranslation == null ? null :
                        defaultTranslation.LocalizedLabels;

                    // When source and default are the same object, a fallback lookup could only
                    // return the value already read, so it is turned off.
                    if (object.ReferenceEquals(sourceTranslation, defaultTranslation))
                        localizedLabelFallBackSheet = null;

                    var i = 0;

                    // For each source row, the target row is found by object id, entity name and
                    // column name, and its 1065 label is set to the source's 1065 label. Source
                    // rows with no match in the target are skipped. Progress is i*100/Count, e.g.
                    // row 3 of 200 gives 1.
                    foreach (var row in sourceLocalizedLabeRows)
                    {
                        ++i;
                        context.Dialogue.SecondaryProgress = (i * 100 / sourceLocalizedLabeRows.Count);
                        context.RaiseProgress("Replacing...", i * 100 / sourceLocalizedLabeRows.Count);

                        LocalizedLabelsXmlWorksheet.LocalizedLabelRow targetRow =
                            localizedLabelsWorkSheet
                              .GetByKey(
                                   row.ObjectIdCell.Value,
                                   row.EntityNameCell.Value,
                                   row.ObjectColumnNameCell.Value
                                   );


                        if (targetRow != null)
                        {
                            var labelCell = targetRow.GetLabelCell("1065");

                            if (labelCell == null)
                            {
                                log.Error(stepId, "Unexpected Condition. ValueCell is NULL!");


                            }
                            else
                            {
                                // For a row that is not marked translated, the default sheet's
                                // 1065 value for the same key replaces this one when such a row
                                // exists.
                                string val = row.GetLabelCell("1065").Value;
                                if (!row.IsTranslated)
                                {

                                    var fallBackRow = localizedLabelFallBackSheet == null ?
                                        null :
                                        localizedLabelFallBackSheet.GetByKey(
                                              row.ObjectIdCell.Value,
                                              row.EntityNameCell.Value,
                                              row.ObjectColumnNameCell.Value
                                            );

                                    if (fallBackRow != null)
                                        val = fallBackRow.GetLabelCell("1065").Value;
                                }


                                labelCell.Value = val;

                                replaced++;
                            }

                        }

                    }

                    context.Dialogue.AddStepResult(true, String.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3),
                      String.Format(ResourceStrings.STEP_REPLACING_LOCALIZED_LABELS_SUCCESS, 1, 2, 3));

                    // The log compares the replaced count with all rows in the target sheet, so
                    // unmatched target rows show up as the difference.
                    log.Informantion(stepId, "#{0} of #{1} Strings replaced by default values.", replaced, localizedLabelsWorkSheet.Rows.Count);
                    context.RaiseProgress("Ready", 0);


                }

                /**
                 * SubPart 2
                 * We will reads Assemblies and try to replace the fields based on dlls
                 */

                if (targetTranslation != null)
                {
                    context.Dialogue.SetMessage(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS);

                    // Each known DLL maps a file name to the worksheet that holds its strings.
                    foreach (KnownDllFiles fileName in KnownDllFiles.Map)
                    {

                        context.Dialogue.SetItem(fileName.FileName);

                        context.Raise(null, x => { });


                        string fileNameStr = fileName.FileName;

                        ResourceAssemblyHelper knownAssembly = UtilsEx.Invariant.GetAssembyByFileName(fileNameStr);
                        ResourceAssemblyHelper persianAssembly = null;
                        /**
                         * If option 'Extract Dll From Server' is selected, we will try to open resource file from server
                         * otherwise we will try to find the same dll name from local path.
                         */
                        string fullFileName = fileNameStr.ToLowerInvariant().Replace(".dll", ".resources.dll");
                        // Example: "Abc.dll" becomes "abc.resources.dll". When extraction is on,
                        // the server language-pack 1065\bin folder is used if it exists and holds
                        // that file, else the local source language path.
                        if (extractDlls)
                        {

                            string persianAssemblyServerPath = !string.IsNullOrWhiteSpace(UtilsEx.GetServerLangPackPath()) && Directory.Exists(UtilsEx.GetServerLangPackPath()) ?
                                  Path.Combine(UtilsEx.GetServerLangPackPath(), "1065\\bin\\")
                                  : null;


                            string persianRootPath = UtilsEx.GetSourceLangPath();

                            fullFileName = !string.IsNullOrWhiteSpace(persianAssemblyServerPath)
                                       && File.Exists(Path.Combine(persianAssemblyServerPath, fullFileName)) ?
                                       Path.Combine(persianAssemblyServerPath, fullFileName)
                                       : Path.Combine(UtilsEx.GetSourceLangPath(), fullFileName);

                            if (File.Exists(fullFileName))
                            {


                                // If the assembly cannot be opened, the error is logged and the
                                // assembly is left null, so the worksheets supply the values.
                                try
                                    {
                                        persianAssembly = new ResourceAssemblyHelper();
                                        persianAssembly.Open(fullFileName);
                                        log.Debug(stepId, "Persian Assembly Successfully Opened: '{0}'", fullFileName);

                                    }
                                    catch (Exception exc)
                                    {
                                        log.Error(stepId, "An unexpected error occured while trying to open a required assembly. File:{0} ", fullFileName);

                                        persianAssembly = null;
                                    }
                            }
                        }

                        if (persianAssembly == null && extractDlls)
                        {
                            log.Warning(stepId, "Unable to open assembly. We will use resources in 'Default Translation'");

                        }


                        // The worksheets are read only when the invariant assembly is found.
                        // "source" is targetTranslation's sheet, which receives the values;
                        // "target" is read from sourceTranslation and "dllMinedSource" from
                        // defaultTranslation.
                        ResourceWorksheet source = knownAssembly == null ? null : targetTranslation.GetResourceWorksheet(fileName.ExcelTableName, true);

                        ResourceWorksheet target = (knownAssembly != null && sourceTranslation != null) ?
                            sourceTranslation.GetResourceWorksheet(fileName.ExcelTableName, true) : null;

                        ResourceWorksheet dllMinedSource = (knownAssembly != null && defaultTranslation != null) ?
                            defaultTranslation.GetResourceWorksheet(fileName.ExcelTableName, true) : null;

                        if (source != null)
                        {
                            var i = 0;
                            // With zero strings the loop does not run, so the percentage never
                            // divides by zero.
                            int total = knownAssembly.ResourceTables[0].ResourceStrings.Count;

                            foreach (var r in knownAssembly.ResourceTables[0].ResourceStrings)
                            {
                                ++i;
                                context.Dialogue.SecondaryProgress = i * 100 / total;
                                context.RaiseProgress("Importing DLL Assembly Resources.", i * 100 / total);

                                string newVal = r.Value;

                                // The value order is the 1065 assembly's non-blank string, then
                                // sourceTranslation's 1065 label, then the default's 1065 label,
                                // then the invariant string. Example: with no assembly and an
                                // empty org label, a default label "X" is used.
                                if (persianAssembly == null
                                     || persianAssembly.ResourceTables[0] == null
                                     || string.IsNullOrWhiteSpace(persianAssembly.ResourceTables[0].GetResourceString(r.Key)))
                                {
                                    /**
                                     * Dll Not present. hence we extract values in the following order
                                     * 1. from Org 1065 Languages
                                     * 2. From Defaults
                                     */
                                    var valOrg = !object.ReferenceEquals(null, target) && target != null ?
                                            target.GetByKey(r.Key) : null;
                                    string val1065 = valOrg == null ? null :
                                      (valOrg.GetLabelCell("1065") == null ? null : valOrg.GetLabelCell("1065").Value);


                                    var valDef = !object.ReferenceEquals(null, dllMinedSource) && dllMinedSource != null ?
                                             dllMinedSource.GetByKey(r.Key) : null;
                                    string valBase = valDef == null ? null :
                                        (valDef.GetLabelCell("1065") == null ? null : valDef.GetLabelCell("1065").Value);

                                    newVal = !string.IsNullOrWhiteSpace(val1065) ? val1065 :
                                             !string.IsNullOrWhiteSpace(valBase) ? valBase :
                                       r.Value;
                                }
                                else
                                {
                                    newVal = persianAssembly.ResourceTables[0].GetResourceString(r.Key);
                                }


                                if (string.IsNullOrWhiteSpace(newVal)
                                    ) { newVal = r.Value; }

                                // An error when adding or updating one key is swallowed, so the
                                // other strings of the same DLL are still written.
                                try
                                {
                                    var row = source.AddOrUpdateEx(r.Key, r.Value, newVal);
                                }
                                catch (Exception exc)
                                {

                                }
                            }

                        }
                    }


                   

                    context.Dialogue.AddStepResult(true, String.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_SUCCESS, 1, 2, 3),
                     String.Format(ResourceStrings.STEP_REPLACING_RESOURCE_STRINGS_FAILED, 1, 2, 3));

                }
                else
                {
                    // Reached only when no translation was downloaded and neither archive produced
                    // one.
                    log.Informantion(stepId, "Resource String Replacements bypassed because we are using an existing translation without updates. ");
                }



                /**
                 * Importing translations without the matching DLL may result in errors,
                 * so we delete the unknown entries.
                 */
                var invalidTransRows = new List<ExcelXmlSheetRow>();
                // Rows are gathered first and deleted in a second loop, so the Labels collection
                // does not change while it is enumerated.
                foreach (var localLablesRow in targetTranslation.LocalizedLabels.Labels)
                {
                    // True means the row is kept: it has a non-blank entity name and a non-blank
                    // 1033 label.
                    bool hasInvalidRow = (
                   localLablesRow.EntityNameCell != null && !string.IsNullOrWhiteSpace(localLablesRow.EntityNameCell.Value)
                   && localLablesRow.GetLabelCell("1033") != null && !string.IsNullOrWhiteSpace(localLablesRow.GetLabelCell("1033").Value));

                    if (!hasInvalidRow)
                        invalidTransRows.Add(localLablesRow);
                }

             

                if (invalidTransRows.Count > 0)
                {
                    log.Informantion(stepId, "#{0} Ivalid rows found in Translations. These entries will be deleted.", invalidTransRows.Count);
                    foreach (var row in invalidTransRows)
                    {
                        targetTranslation.LocalizedLabels.DeleteRow(row);
                    }
                }


                /**
                 * Importing additional resx files
                 */
                UtilsEx.ImportResourceResxFiles(context, customSourceArchive, targetTranslation);

                context.Dialogue.SetMessage("Auto Translation");
                /**
                 * Attempt to import
                 */





                tmpManager.Run(() =>
                {
                    targetTranslation.AutoTranslateEx(
                     sourceTranslation,
                     (c) =>
                     {
                         // Progress is reported only every 100 items. The +1 keeps the division
                         // defined when Total is 0; e.g. Processed 500 of Total 999 gives
                         // 500*100/1000 = 50.
                         if (c.Processed % 100 == 0)
                         {
                             var status = $"Auto Translation {c.WorksheetName} {c.WorksheetProcessed} of {c.WorksheetCount} ";
                             int prop = (c.Processed * 100) / (c.Total + 1);
                             context.RaiseProgress(status, prop);
                         }
                     }
                 );

                    return true;
                }, (a, b) =>
                {
                }, () => { return false; }, false, 240, 5);


                /**
                   * Finally, Will export zip.
                   */

                finalArchive = new TranslationZipFile();
                // The translation XML goes into the archive under the fixed entry name
                // CrmTranslations.xml.
                finalArchive.AddFile("CrmTranslations.xml", targetTranslation.XmlDocument.OuterXml);

                log.Informantion(stepId, "Tring to retrieve web resources.");
               // allWebResources (1025) supplies the originals, and allResourceWebResources (1065)
               // is searched for their "1065" counterparts.
               var allWebResources = context.GetOrganizationServiceHelper().RetrieveWebResources(1025);

                /**
                 * Trying to retrieve resx resources
                 */
                var allResourceWebResources =
                    context.GetOrganizationServiceHelper().RetrieveWebResources(1065);

                log.Informantion(stepId, "#{0} WebResources Successfully Retrived.", allResourceWebResources.Count);
                string entryFileName;
                // Only non-resx 1025 resources are processed. Each "1025" in the name is replaced
                // by "1065", e.g. "new_/1025/form.js" gives "new_/1065/form.js" and the archive
                // entry "form.js".
                foreach (var WR1025 in allWebResources.Where(x=> !x.IsResX))
                {

                        entryFileName =
                          WR1025.Name.Replace("1025", "1065");

                    try
                    {

                        string nameOnlyWithNoQualifier = Path.GetFileName(entryFileName);

                        // The 1065 counterpart is matched case-insensitively by comparing
                        // lowercased full names.
                        var actualWebResource =
                             allResourceWebResources.Where(x =>
                             x.Name.ToLowerInvariant() == WR1025.Name.ToLowerInvariant().Replace("1025", "1065"))
                             .FirstOrDefault();

                        // With no 1065 counterpart, or with the Always option, the short-named
                        // entry takes content from the custom archive, else the original archive,
                        // else the 1025 content itself. The 1025 resource is also added under its
                        // full name. Otherwise the existing 1065 content is added.
                        if (actualWebResource == null || forceTeplace)
                        {
                            var importedWebResource =
                                (customSourceArchive == null || customSourceArchive.GetByName(nameOnlyWithNoQualifier) == null) ?
                                null : (customSourceArchive.GetByName(nameOnlyWithNoQualifier));

                            if (importedWebResource == null)
                            {
                                importedWebResource =
                                          (version20Archive == null || version20Archive.GetByName(nameOnlyWithNoQualifier) == null) ?
                               null : (
                               version20Archive.GetByName(nameOnlyWithNoQualifier)
                               );
                            }

                            if (!WR1025.IsResX)
                                finalArchive.AddFile(nameOnlyWithNoQualifier, (importedWebResource == null ? WR1025.UFT8Content : importedWebResource.GetContentString()));

                            if (!WR1025.IsResX)
                                finalArchive.AddFile(WR1025.Name, WR1025.UFT8Content);
                        }
                        else
                        {
                            if (!actualWebResource.IsResX)
                                finalArchive.AddFile(nameOnlyWithNoQualifier, actualWebResource.UFT8Content);
                        }

                        log.Debug(stepId, "'Web Resource':{0} Successfully Added to Archive.", entryFileName
                           );

                    }
                    catch (Exception axc)
                    {
                        // A failure on one web resource is logged, and the loop moves on to the
                        // next.
                        log.Error(stepId, "An error occured while trying to process 'We Resource' : {0}, Err: {1}", entryFileName, axc.Message);
                        continue;
                    }
                }


            }
            catch (Exception exc)
            {
                // Any failure, including the download and validation exceptions above, is only
                // logged here, so the caller receives the archive as it stood.
                log.Error(stepId, "An error occured while trying to 'BuldTranslationZip'. Error:{0}", exc.Message);
            }

            // The result is null if the failure came before the archive was created, and a partly
            // filled archive if it came during the web resource retrieval.
            return finalArchive;
        }
    }
}
