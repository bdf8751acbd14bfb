using System;
using System.Collections.Generic;
using System.Linq;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using static DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks.LocalizedLabelsXmlWorksheet;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    /// <summary>
    /// we simply export translations and then re-import. it is a time consuming task but has good sideeffects
    /// </summary>
    class UploadTranslationInstallerTask : InstallationSagaBase, IUploadTranslationInstallerTask
    {
        protected ICrmModuleUtils _CrmModuleUtils;
        protected static ILogger log = GNExtensions.GetLogger(typeof(UploadTranslationInstallerTask));

        public UploadTranslationInstallerTask(IInstallationContext context)
            : base(context, null, null)
        {
            DisplayName = CrmModuleResources.SAGA_UPLOAD_TRANSLATION;
            Description = "";
            Initialize();
        }


        /// <summary>
        /// Resolves the shared module utilities used for every timed Run below. The constructor
        /// calls this, so the field is set before any step executes.
        /// </summary>
        public IUploadTranslationInstallerTask Initialize()
        {
            _CrmModuleUtils = CrmModuleContext.Instance.Utils;
            return this;
        }

        bool applyMSLibraryNotFoundFixUp = false;

        /// <summary>
        /// Runs the whole export, fill and import cycle up to max_trials times, stopping at the
        /// first success. Only a false result is retried: an exception thrown by ExcuteEx ends all
        /// trials. Every trial passes true, so goal and metric labels are skipped on each attempt.
        /// </summary>
        public bool Excute(InstallationOptions context)
        {
            lastError = null;
            bool success = false;
            int max_trials = 2;
            //
            // [2018-07-09 last] It fails sometime some languages during export/import of translations. what a crap of an issue!
            // [2019-01-12 last] After all the efforts, still it was being reported that the process of uploading translation fails occassionally. 
            // ... Now, we first make sure that we can replace the update involved and after that, we should recover them, only once.
            //
            for (var i = 0; i < max_trials; i++)
            {
                success = ExcuteEx(context, true);
                if (success)
                    break;
                log.WarnFormat("Uploading Translation Failed. We will try {0} more times.", max_trials - i - 1);
            }

            return success;
        }



        /// <summary>
        /// Holds the last exception from a failed part upload. It is reset at the start of Excute.
        /// </summary>
        Exception lastError = null;


        /// <summary>
        /// To return the delta between two xls objects
        /// </summary>
        /// <param name="target"></param>
        /// <param name="prev"></param>
        /// <returns></returns>
        ExcelXmlFile Diff(InstallationOptions context, ExcelXmlFile target, ExcelXmlFile prev)
        {
            {
                var prev_labels = prev.LocalizedLabels.Labels;
                var labels = target.LocalizedLabels.Labels;

                target = LocalizedLabelsSplitter.DeleteLocalizedLabelRowsEx(target, r =>
                {
                    // Row Index counts from 1, so Index 5 is compared with label [4]. Because of
                    // the i > 0 test, the row with Index 1 is never dropped. A row with no
                    // counterpart in either list is kept.
                    var i = r.Index - 1;

                    try
                    {
                        return i > 0 && i < prev_labels.Count && i < labels.Count && prev_labels[i].Fa == labels[i].Fa;
                    }
                    catch { }
                    return false;
                });
            }

            return target;
        }


        bool Upload(InstallationOptions context, ExcelXmlFile target)
        {
            // The part size is never below 100. A SplitSize of 50 gives 100, and 250 stays 250.
            int size = context.DeployOptions.SplitSize > 100 ? context.DeployOptions.SplitSize : 100;

            int cc = target.LocalizedLabels.Labels.Count;
            // This starts as a single part, so the full set is still uploaded when splitting fails
            // or the Run does not complete.
            var parts = new List<ExcelXmlFile>() { target };
            log.InfoFormat("UploadingTranslation Starts.Size:{0}", size);

            _CrmModuleUtils.Run(() =>
            {
                try
                {
                    parts = LocalizedLabelsSplitter.Split(target, size, x => context.RaiseProgress($"Splitting LocalizedLables Size={size}", x));
                }
                catch (Exception exx)
                {
                    log.ErrorFormat("An error occured while trying to split localized lables: {0}", exx.Message);
                    parts = new List<ExcelXmlFile> { target };
                }
                return true;
            }, (x, y) => { }, timeOut: 240);

            // A single part is expected for small sets. The warning is only raised when more than
            // 1000 labels are left unsplit.
            if (parts.Count == 1 && target.LocalizedLabels.Labels.Count > 1000)
                log.WarnFormat($"We failed to split localized lables. We will upload all localized labels. This may fail due to sql timeouts.");
            else
                log.InfoFormat("LocalizedLables Successfully Splited. Count:{0}", parts.Count);

            var rt = true;
            var partNumber = 0;
            var uploadedLabels = 0;

            var max_trials = 3;

            foreach (var p in parts)
            {
                partNumber++;

                var _p = p;

                // Display strings stay only in part 1. Later parts keep just the first display
                // string row, which makes those imports smaller.
                if (partNumber > 1)
                {
                    // just changed on [2018-05-20 SM] to speed up import, to be sure that we have no problem.
                    _p = LocalizedLabelsSplitter.DeleteDisplayStringRows(p, (b) => b.Index > 1);
                    log.InfoFormat($"Display Strings Removed From This Part");
                }

                // Captured so the progress callback can show which attempt is running.
                int _trial = 0;
                var uploaded = _CrmModuleUtils.Run(() =>
                {
                    // Each part gets up to three import attempts within one 480 second Run. A part
                    // that fails all three is skipped, and the loop moves on to the other parts.
                    for (int ttrial = 0; ttrial < max_trials; ttrial++)
                    {
                        _trial = ttrial;
                        try
                        {
                            log.InfoFormat("Uploading LocalizedLables Trial:{0}, Part:{1} of {2}", ttrial, partNumber, parts.Count);

                            // it's important to have this synhronusly as it may take a while to upload translation. we must wait. /////////////////////////////
                            var ps = context.GetOrganizationServiceHelper().ImportCrmTranslation(_p.XmlDocument.OuterXml);
                            /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
                            return ps; // this time, it succeeded.
                        }
                        catch (Exception exx) // we simply skip any error as we have no way to go. let's just go on. [17/11/2018]
                        {
                            lastError = exx;
                            log.ErrorFormat("An error occured while trying to upload translation. Trial={0}, Part:{1}, Error: '{2}'", ttrial, partNumber, exx.Message);

                            continue;
                        };
                    }

                    return false;
                }, (x, y) => context.RaiseProgress($"Uploading Translation Trial {_trial} Part {partNumber} of {parts.Count}", x), timeOut: 480);

                if (uploaded)
                {
                    log.InfoFormat("Part {0} Successfully Uploaded.", partNumber);
                    // Counts the labels of the part as split, not of the trimmed copy that was
                    // sent.
                    uploadedLabels += p.LocalizedLabels.Labels.Count;
                }
            }

            if (uploadedLabels < target.LocalizedLabels.Labels.Count)
            {
                log.WarnFormat("Failed to upload some of the localized labels. Total:{0}, Succcess:{1}", target.LocalizedLabels.Labels.Count, uploadedLabels);
            }
            else
                log.InfoFormat("{0} of {1} localized labels successfully uploaded.", uploadedLabels, target.LocalizedLabels.Labels.Count);


            // The upload counts as successful when more than half of the labels went up. With 1000
            // labels, 501 passes and 500 fails. With 1001 labels the threshold is still 500, so
            // 501 is needed.
            rt = uploadedLabels > (target.LocalizedLabels.Labels.Count / 2);

            return rt;
        }

        /// <summary>
        /// Fills untranslated labels of target from source. The count of missing labels is taken
        /// before translating, so the final log compares successes against that starting number.
        /// </summary>
        public void AutoTranslation(InstallationOptions context, ExcelXmlFile target, ExcelXmlFile source)
        {
            var missings = target.LocalizedLabels.Labels.Where(x => !x.IsTranslated).ToList();

            {
                int success_count = 0;

                bool completed = false;
                bool done = false;

                log.NoticeFormat("Trying to Auto-Translate {0} missing items.", missings.Count);
                int current = 0;
                _CrmModuleUtils.Run(() =>
                {
                    target.LocalizedLabels.AutoTranslate(source.LocalizedLabels, (x, y) =>
                    {
                        // Progress is only raised after more than 10 points of advance, which
                        // limits UI updates.
                        if (x - current > 10)
                        {
                            current = x;
                            context.RaiseProgress($"Auto Translation %{x}", x);
                        }

                        success_count = y;

                        // Once the Run returns, including by its 600 second timeout, done becomes
                        // true. This callback then tells AutoTranslate to stop.
                        return !done;
                    }, log);
                    completed = true;
                    return true;
                }, (x, y) => { }, () => completed, timeOut: 600);
                // From here any late progress callback returns false.
                done = true;

                log.NoticeFormat("{0} out of {1} items auto translated.", success_count, missings.Count);

            }
        }



        public bool ExcuteEx(InstallationOptions context, bool applyFixupForDependencyIssue)
        {
            var rt = false;

            try
            {
                // The reference translation comes from the options first, then from the latest
                // saved one, then from the built-in default.
                var enTranslation = context.Xl ?? UtilsEx.GetLatestTranslation() ?? UtilsEx.GetDefaultTranslationExcelXml();
                var SkipRibbonCustomization = context.DeployOptions.SkipRibbonCustomization == 1 || !UtilsEx.IsItSafeForRibbonCustomization();
                if (SkipRibbonCustomization)
                {
                    log.WarnFormat("RibbonCustomization translation entries will be skipped. Alvirex should be activated for this feature.");
                }


                if (context.IsOrganizationValid(false, context.AskForOrganizationDataByDefault))
                {
                    // Failure here is only logged. The export and import still go ahead under
                    // whatever language the user has.
                    if (!context.GetOrganizationServiceHelper().EnsureCurrentUserLanguageIdIs1033())
                        log.WarnFormat("Failed to set User Language Code to 1033. Some dynamics customizations such as import/export of translations, are required to be done under the base language. Failing to set user language may result in unpredicted situations.");

                    //
                    // [2018-05] once we have issues with ribbonCustomization entries that are tranlsated through autotranslation, it seems that the main issue lies in this.// this should be done almost 1/4 ~ 20% of time and so on. 
                    // The most important problem is this accurancy of operation. We should keep records of repetitive works so that we never reach such a situation where we have to redo a combination of operations.
                    // 
                    log.NoticeFormat("Downloading Translation Starts at : '{0}'", DateTime.Now);
                    string organzationTranslationFile = string.Empty;
                    _CrmModuleUtils.Run(() =>
                    {
                        organzationTranslationFile = context.GetOrganizationServiceHelper().GetTranslationExportAsString();
                        return true;
                    }, (x, y) => context.RaiseProgress("Downloading Translation...", x), () => false, true, 360, 4);

                    // A non-blank export that contains no "Worksheet" is treated as invalid. The
                    // throw is caught below, logged and rethrown, so Excute makes no further
                    // trials.
                    var isItValidTranslation = !string.IsNullOrWhiteSpace(organzationTranslationFile) && organzationTranslationFile.Contains("Worksheet");

                    if (!isItValidTranslation)
                    {
                        throw new InvalidOperationException("Downloaded Translation is not VALID!");
                    }

                    // just for presaving for the sake of backup
                    var pc = new System.Globalization.PersianCalendar();
                    var now = DateTime.Now;
                    // The name is built from zero-padded Persian calendar year, month, day, hour,
                    // minute and second, so backups sort by name. The file is written before any
                    // edits and holds the organization's untouched export.
                    var backFile = string.Format("BackupTranslation[{0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}].xml", pc.GetYear(now), pc.GetMonth(now), pc.GetDayOfMonth(now), pc.GetHour(now), pc.GetMinute(now), pc.GetSecond(now));
                    backFile = System.IO.Path.Combine(UtilsEx.GetTranslationArchivePath(), backFile);
                    System.IO.File.WriteAllText(backFile, organzationTranslationFile);

                    var organizationXls = new ExcelXmlFile();
                    organizationXls.Load(organzationTranslationFile);
                    // 1065 is the Persian locale ID. The column is added to both sheets so Persian
                    // cells exist to be filled.
                    organizationXls.LocalizedLabels.AddLanguageColumn("1065");
                    organizationXls.DisplayStrings.AddLanguageColumn("1065");


                    var organizationXlsOld = new ExcelXmlFile();
                    // This is an independent copy loaded from the serialized XML, so edits to
                    // organizationXls do not reach it. Diff compares against this snapshot.
                    organizationXlsOld.Load(organizationXls.XmlDocument.OuterXml);



                    log.NoticeFormat("Translation Download Successfully Completed. Backup saved at:{0}", backFile);

                    var organizationLabels = organizationXls.LocalizedLabels;

                    // With replace_all set, every matched Persian cell is overwritten from the
                    // reference, even when it already holds text.
                    var replace_all = true;
                    int done = 0;
                    var total = organizationLabels.GetRows(true).Count;
                    log.InfoFormat("Replacing translations for {0} localized labels.", organizationLabels.GetRows(true).Count);
                    foreach (var enLabel in enTranslation.LocalizedLabels.Labels)
                    {
                        var ename = enLabel;
                        var flabels = organizationLabels.GetByKey(ename.ObjectIdCell.Value, ename.EntityNameCell.Value, ename.ObjectColumnNameCell.Value);

                        //
                        // [IMPORTANT] this dependency issue is one reason behind the missing translations for relationships
                        //
                        if (applyFixupForDependencyIssue && (ename.EntityNameCell.Value == "goal" || ename.EntityNameCell.Value == "metric")) // we have problem woth these two due to issues with relationships. we have to redo the process again to make sure we don't miss those translations due to some sort of dependecy problems.
                        {
                            // With the fixup on, goal and metric labels are never copied from the
                            // reference. Blank ones are cleared further below.
                            flabels = null;
                        }
                        else
                        {
                            //
                            //  now 4960 becomes 4992
                            //
                            if (flabels == null && ename.EntityName != null && ename.ObjectColumnName != null)
                            {
                                // there are cases to be considered. one is a missing value from ribbon customization which is almost translated in english.
                                var v = organizationLabels.GetByObjectColumnName(ename.EntityName, ename.ObjectColumnName);
                                // The looser lookup by entity and column name is only accepted
                                // when the English text is the same. This avoids attaching a
                                // Persian label to a different item.
                                if (v != null && v.En == ename.En)
                                {
                                    flabels = v;
                                }
                            }

                            if (flabels != null)
                            {
                                var nvalueCell = flabels.GetLabelCell("1065");
                                if (SkipRibbonCustomization && ename != null && ename.EntityNameCell != null && ename.EntityNameCell.Value != null && ename.EntityNameCell.Value.StartsWith("Ribbon"))
                                {
                                    // we already found some logical issues with ribbon customizations. It is unclear so we just skip and move to the next entry.
                                    log.WarnFormat("'RibbonCustomization' skipped due to 'Unknwon Issues with Ribbon Customizations'");
                                }
                                else if (nvalueCell == null)
                                {
                                    log.ErrorFormat("Unexpected Condition. ValueCell is NULL!");
                                }
                                else if ((replace_all || string.IsNullOrWhiteSpace(nvalueCell.Value)))
                                {
                                    // here we should be careful when dealing with fixup issues to missing translations. (we covered goal, metrics ad rel issues but it may happen in regular conditions but not so common.)
                                    nvalueCell.Value = ename.GetLabelCell("1065").Value;

                                    done++;

                                    // Progress is raised every 200 replacements, as a percent of
                                    // all organization label rows.
                                    if (done % 200 == 0)
                                        context.RaiseProgress("Replacing Translations... ", done * 100 / total);
                                }
                            }

                        }
                    }

                    AutoTranslation(context, organizationXls, enTranslation);


                    var trans = 0;
                    var totalr = 0;
                    // still some translations may be absent so we just replace some of them with english
                    foreach (var l in organizationLabels.Labels)
                    {
                        var fl = l;
                        totalr++;
                        try
                        {
                            // we should count success only when it has some translation, we don't deal with missing cells.
                            if (!string.IsNullOrWhiteSpace(fl.Fa) && fl.Fa != fl.En)
                            {
                                trans++;
                            }

                            // Blank Persian labels get the English text, except ribbon, goal and
                            // metric labels. Those are set to null instead.
                            if (string.IsNullOrWhiteSpace(fl.Fa))
                            {
                                // we don't want Ribbon Labels to be implemented in English so we convert any missing translation to blank for which any blank will be substituted.
                                if (fl.EntityNameCell != null && fl.EntityNameCell.Value != null && !fl.EntityNameCell.Value.StartsWith("Ribbon") && fl.EntityNameCell.Value != "goal" && fl.EntityNameCell.Value != "metric")
                                    fl.Fa = fl.En;

                                if (fl.EntityNameCell != null && fl.EntityNameCell.Value != null && (fl.EntityNameCell.Value.StartsWith("Ribbon") || fl.EntityNameCell.Value == "goal" || fl.EntityNameCell.Value == "metric"))
                                    fl.Fa = null;
                            }
                        }
                        catch { }
                    }

                    // This is an integer percent. For example, 4500 translated out of 5000 gives
                    // 90.
                    var percentage = ((trans * 100) / organizationLabels.Labels.Count);
                    log.NoticeFormat("Translation Replacement Successfully Completed. %{0} of {1} localized labels are translated. The remaining '{2}' entries replaced with English equivalents.", percentage, organizationLabels.Labels.Count, organizationLabels.Labels.Count - trans);


                    var startTime = DateTime.Now;
                    log.InfoFormat("Uploading Translation. This may take a few minutes. Upload reequest sent at '{0}'", DateTime.Now);


                    // Now we must find redunandant items, we need to remove them from the set to make the process of eport/import more efficient. This decreases size and speeds up the process at most.
                    // we should Remove the rows that are already translated. repeatition same in remote part has no sense and affect
                    log.InfoFormat($"Removing Redundants. Uploading translations is a time consuming task. We should only upload those labels that are actually changed.");
                    try
                    {
                        organizationXls = Diff(context, organizationXls, organizationXlsOld);
                    }
                    catch (Exception exx) // there are cases where it causes error so we just prentend we come to an OK consequence. it means that we believe that we are yet to operate translations.
                    {
                        log.ErrorFormat("An error occured while trying to 'Removing Redundant' labels. We will proceed with the total set. Error:{0} ", exx.Message);
                    }
                    var removed = organizationXlsOld.LocalizedLabels.Labels.Count - organizationXls.LocalizedLabels.Labels.Count;
                    log.InfoFormat("{0} Redundant Labels Removed. Size reduced to '{1}'s", removed, organizationXls.LocalizedLabels.Labels.Count);


                    // When nothing changed, rt stays false. Publishing is then skipped, and Excute
                    // counts this attempt as failed.
                    if (organizationXls.LocalizedLabels.Labels.Count > 0)
                    {
                        rt = Upload(context, organizationXls);
                    }
                    else
                    {
                        log.InfoFormat($"We found no new lables to upload. Seems that all Localized Labels are already translated. Uploading Phase will be skipped.");
                    }

                    if (rt)
                        log.InfoFormat("Uploading Translation Finished at:{0}. It took {1} seconds to complete.'", DateTime.Now, (DateTime.Now - startTime).TotalSeconds);
                    else
                        log.WarnFormat("Uploading Translation Failed. 'Crm Import Translation Xml' failed.");




                    // Publishing only runs after a successful upload. A failed publish makes the
                    // whole attempt return false.
                    if (rt)
                    {
                        log.InfoFormat("Publish Customization Starts. ");
                        rt = _CrmModuleUtils.Run(() =>
                         {
                             try
                             {
                                 return context.GetOrganizationServiceHelper().PublishAllCostumization();
                             }
                             catch (Exception exx)
                             {
                                 log.ErrorFormat("An error occured while trying to 'Publish Customizations'. Error: {0}", exx.Message);
                             }
                             return false;
                         }, (x, y) => context.RaiseProgress("Publishing Costumizations... ", x), timeOut: 360);

                        if (rt)
                            log.InfoFormat("Publish Customization Successfully Completed.");
                        else
                            log.WarnFormat("Failed to Publish Customizations. It would be necessary to manually Publish Customizations.");
                    }


                    // it is a moment to save the translations that we uploaded so that we can upload it again next time so that it would be more efficient.
                    var fileName = System.IO.Path.Combine(UtilsEx.GetTranslationArchivePath(), "last.xml");
                    // This saves the reference translation, not the organization export, and it is
                    // written whether or not the upload succeeded.
                    enTranslation.Save(fileName);


                    // it's the time to put last downloaded lang-pack into the archive folder for the sake of ensurance against network problems in the future.
                    if (context.UserTranslationArchive != null)
                    {
                        var pp = UtilsEx.GetServerLangPackPath();
                        // This throw happens after upload and publish have already run. It goes
                        // out through the catch below and ends Excute.
                        if (string.IsNullOrWhiteSpace(pp) || !UtilsEx.DirectoryExists(pp))
                            throw new System.IO.FileNotFoundException("Invaid Server Path.");

                        var archiveFullName = System.IO.Path.Combine(pp, "CrmTranslation.zip");

                        context.UserTranslationArchive.SaveAs(archiveFullName);
                        log.InfoFormat("Translation Archive Saved: {0}", archiveFullName);

                        // Now we put an archive copy for logging/traceability purpose.
                        var archivePath = System.IO.Path.Combine(pp, "Archive");
                        if (UtilsEx.DirectoryExists(archivePath, create: true))
                        {
                            // A second copy is kept under Archive, named by GetNowVersion, so
                            // earlier packs remain.
                            archiveFullName = System.IO.Path.Combine(pp, "Archive/" + UtilsEx.GetNowVersion());
                            context.UserTranslationArchive.SaveAs(archiveFullName);
                        }
                    }
                }
                else
                {
                    log.WarnFormat("Invalid Organization. Uploading translation requires a valid organization connection.");
                }
            }
            catch (Exception exx)
            {
                log.ErrorFormat("An error occured while trying to 'Upload Translation'. Error: '{0}'", exx.Message);
                // The error is rethrown after logging, so callers see the failure and Excute does
                // not retry it.
                throw;
            }


            if (rt)
                log.InfoFormat("Uploading Translation Successfully Completed.");
            else
                log.WarnFormat("Upload Translation Failed. Some translations will be missed on target organization.");

            return rt;
        }


        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            var rt = false;
            rt = Excute(options);
            return rt;
        }
        /// <summary>
        /// Checks coverage on a fresh export. It passes only when more than 80 percent of labels
        /// differ from the English. 800 of 1000 gives 80 and fails; 810 gives 81 and passes. The
        /// English fill here only affects this in-memory copy and is never uploaded.
        /// </summary>
        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            var rt = false;
            try
            {
                if (!options.IsOrganizationValid(false, options.AskForOrganizationDataByDefault))
                {
                    throw new Exception(string.Format("Invalid Organization. Uploading translation requires a valid organization connection."));
                }

                string organzationTranslationFile = "";
                _CrmModuleUtils.Run(() =>
                {
                    organzationTranslationFile = options.GetOrganizationServiceHelper().GetTranslationExportAsString();
                    return true;
                }, (x, y) => options.RaiseProgress("Downloading Translation...", x), () => false, true, 360, 4);

                var isItValidTranslation = !string.IsNullOrWhiteSpace(organzationTranslationFile) && organzationTranslationFile.Contains("Worksheet");

                if (!isItValidTranslation)
                {
                    throw new InvalidOperationException("Downloaded Translation is not VALID!");
                }

                var organizationXls = new ExcelXmlFile();
                organizationXls.Load(organzationTranslationFile);
                organizationXls.LocalizedLabels.AddLanguageColumn("1065");
                organizationXls.DisplayStrings.AddLanguageColumn("1065");

                log.InfoFormat("Translation Download Successfully Completed.");

                var organizationLabels = organizationXls.LocalizedLabels;

                var c = 0;
                foreach (var l in organizationLabels.Labels)
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(l.Fa) && l.Fa != l.En)
                        {
                            c++;
                        }
                        if (string.IsNullOrWhiteSpace(l.Fa))
                            l.Fa = l.En;
                    }
                    catch { }
                }

                // This divides by the label count as an integer.
                var percentage = ((c * 100) / organizationLabels.Labels.Count);
                rt = percentage > 80;
                if (rt)
                {
                    log.NoticeFormat("'Translation of Localized Lables' sucessfully verified. %{0} of {1} localized labels are translated. The remaining '{2}' entries replaced with English equivalents.", percentage, organizationLabels.Labels.Count, organizationLabels.Labels.Count - c);
                    HealthCheckContext.SetOk(true).SetMemo($"'Translation of Localized Lables is okay.");
                }
                else
                {
                    log.WarnFormat("'Translation of Localized Lables' sucessfully verified. But only %{0} of {1} localized labels are translated. The remaining '{2}' entries replaced with English equivalents.", percentage, organizationLabels.Labels.Count, organizationLabels.Labels.Count - c);
                    HealthCheckContext.SetOk(false).SetMemo($"Something is wrong with 'Translation of Localized Labels'. Only %{percentage} is translated.");
                }

            }
            catch (Exception exx)
            {
                // Errors are only logged. The method then returns false without setting the health
                // check state.
                log.ErrorFormat("An error occured while trying to verify 'Uploaded Translation Lables'. Err: {0}", exx);
            }

            return rt;
        }

        public override KnownOperations Operation
        {
            get
            {
                return KnownOperations.UploadTranslation;
            }
        }
    }



}
