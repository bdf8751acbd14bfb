/*
 * Builds language-1065 copies of the CRM web resources that exist for language 1025, and can also
 * roll them back and verify them. OnCommit loads the translation archive and a connected
 * organization service, then fetches the 1033, 1025 and 1065 resource lists once.
 * FixMissing1025WebResources pads the 1025 list in memory. Each selected 1025 resource then drives
 * one 1065 resource: content comes from the archive or the 1033 source, and resx entries are
 * translated from the archive's worksheet. Each 1065 resource is then created or updated, and a
 * matching custom control resource is mirrored for it. OnRollBack and OnVerify reuse the
 * organizationServices field, which they reassign.
 */
#region imports
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using DRANOZA.Alvirex.Serialization;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Saga;
using System.IO;
using System.Security.Cryptography;

#endregion

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    /// <summary>
    /// Runs as one installation step, identified by Operation and Priority. It carries its own
    /// options and service fields alongside the context it hands to the base class.
    /// </summary>
    internal class PostDeployWebResourcesSaga : InstallationSagaBase, IWebResourceSaga, IInstallerSaga, ISagaAction
    {
        /// <summary>
        /// Set from context.Options at construction and replaceable through init. OnCommit,
        /// OnRollBack and OnVerify read the options parameter they receive instead.
        /// </summary>
        private InstallationOptions options;
        /// <summary>
        /// Starts as the constructor argument. OnCommit and OnRollBack overwrite it with a freshly
        /// validated service, so after either runs it no longer holds the injected instance.
        /// </summary>
        private IOrganizationServiceEx organizationServices;
        /// <summary>
        /// Resolved once from the global service locator. It is used only to turn a rebuilt resx
        /// dictionary back into JSON content.
        /// </summary>
        private IJsonSerializer serializer;

        public override KnownOperations Operation
        {
            get { return KnownOperations.PostDeployWebResources; }
        }

        /// <summary>
        /// A fixed constant that the saga infrastructure reads alongside Operation.
        /// </summary>
        public override int Priority
        {
            get { return 6; }
        }

        /// <summary>
        /// Passes null for the base class's two other arguments and then assigns
        /// InstallationContext itself. The commit methods read the translation archive from that
        /// property.
        /// </summary>
        public PostDeployWebResourcesSaga(IInstallationContext context, IOrganizationServiceEx organizationServices) : base(context, null, null)
        {
            this.InstallationContext = context;
            options = context.Options;
            base.DisplayName = CrmModuleResources.SAGA_DeployWebResources;
            base.Description = "";
            this.organizationServices = organizationServices;
            serializer = DRANOZA.GlobalContext.GetService<IJsonSerializer>();
        }

        /// <summary>
        /// Replaces the stored options and returns the same instance so the call can be chained.
        /// The commit and rollback methods still use the options passed to them.
        /// </summary>
        public IWebResourceSaga init(InstallationOptions options)
        {
            this.options = options;
            return this;
        }

        /// <summary>
        /// An alternative commit path that works through options.GetOrganizationServiceHelper(). It
        /// differs from OnCommit in four ways: it processes every 1025 resource without checking
        /// the deploy selection, skips FixMissing1025WebResources, matches existing 1065 resources
        /// by file name, and writes them with Update only.
        /// </summary>
        protected bool OnCommit_Dep(IInstallationContext context, InstallationOptions options)
        {
            var res = false;
            var operationName = "PostDeployWebResources";
            try
            {

                // Prefers the latest translation archive and falls back to the default one. When
                // both are null the method throws, and the outer catch logs the error and rethrows
                // it.
                var translationFileZip = this.InstallationContext.GetLatestTranslationZip() ?? this.InstallationContext.GetDefaultTranslationZip();

                var deployOptions = options.DeployOptions;
                translationFileZip = translationFileZip ?? this.InstallationContext.GetLatestTranslationZip() ?? this.InstallationContext.GetDefaultTranslationZip();
                if (translationFileZip == null)
                {
                    throw new InvalidOperationException("Failed to load a valid 'Translation File'.");
                }
                // The organization check runs before any web resource is fetched, so a bad
                // connection aborts the whole step rather than failing item by item.
                if (!options.IsOrganizationValid(false, options.AskForOrganizationDataByDefault))
                {
                    throw new InvalidOperationException("Invalid Organization Connection. We need a valid Organization Connection to deploy WebResources."); 
                }
                if (translationFileZip != null)
                {
                    // All three language lists are fetched once up front. Each loop iteration then
                    // finds its 1033 source and any existing 1065 target in memory, without
                    // another query.
                    var wr1033_dep = options.GetOrganizationServiceHelper().RetrieveWebResources(1033);
                    var wr1025_dep = options.GetOrganizationServiceHelper().RetrieveWebResources(1025);

                    var wr1065_dep = options.GetOrganizationServiceHelper().RetrieveWebResources(1065);

                    var wrActivities_dep= wr1033_dep.Where(x => x.Name.Contains("ActivityFeeds")).ToList();

                    options.Dialogue.SetMessage(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE);
                    /// process Web resources
                    var count = 0;
                    var count2 = 0;
                    var count3 = 0;
                    var count4 = 0;
                    var result = true;
                    /// 

                    ResourceWorksheet resxWorkSheet = GN_Alvirex_CRM2016_Translation.GetResXWorksheet(
                            GN_Alvirex_Crm2016.GetExcelXmlFile(translationFileZip));
                    // Each 1025 resource yields at most one 1065 resource. Progress is a whole
                    // percentage: item 3 of 12 gives 300/12 = 25. An empty list skips the loop, so
                    // the division never runs.
                    foreach (var WR1025_dep in wr1025_dep)
                    {
                        count++;
                        options.Dialogue.SecondaryProgress = (count * 100) / wr1025_dep.Count;
                        // Replace changes every "1025" in the name, so
                        // "Main_system_library.1025.resx" becomes "Main_system_library.1065.resx".
                        var webResourceName1065 = WR1025_dep.Name.Replace("1025", "1065");
                        options.RaiseProgress($"Web Resource: {webResourceName1065}", (count * 100) / wr1025_dep.Count);
                        var fileName1065 = Path.GetFileName(webResourceName1065);
                        options.Dialogue.SetItem(fileName1065);
                        try
                        {
                            // The source is the 1033 resource whose name equals, ignoring case,
                            // the name GetNameByLanguage(1033) builds from the 1025 resource.
                            var WR1033_dep = wr1033_dep.Where((x) => string.Compare(x.Name, WR1025_dep.GetNameByLanguage(1033), ignoreCase: true) == 0)
                                .FirstOrDefault();


                            // When no exact 1033 match exists for an ActivityFeeds resource, the
                            // first 1033 resource whose name contains "ActivityFeeds" is taken
                            // instead.
                            if (WR1033_dep == null && WR1025_dep.Name.Contains("ActivityFeeds"))
                            {
                                // try to get the existing 1033 file if available
                                WR1033_dep = wr1033_dep.FirstOrDefault((x) => x.Name.Contains("ActivityFeeds"));
                            }

                            // This throw is caught by the per-item catch below. That catch clears
                            // result, logs the item and moves on to the next resource.
                            if (WR1033_dep == null) throw new Exception($"WebResource Not Found.{WR1025_dep.GetNameByLanguage(1033)}");

                            // An existing 1065 resource with the same file name is reused.
                            // Otherwise a copy of the 1033 source becomes the new 1065 resource.
                            var WR1065_dep = wr1065_dep.Where((x)=>x.FileName == fileName1065).FirstOrDefault()??WR1033_dep.Copy(); 

                            // Archive entries are looked up by the 1065 file name. Without one,
                            // the 1033 content is carried over unchanged.
                            var file1065 = translationFileZip.GetByName(fileName1065);
                            WR1065_dep.UFT8Content = file1065==null ? WR1033_dep.UFT8Content : file1065.GetContentString();
                            if (WR1033_dep.HasJsonContent)
                            {
                                WR1065_dep.ContentJson = WR1033_dep.ContentJson;
                            }
                            WR1065_dep.Name = webResourceName1065;
                            WR1065_dep.LanguageCode = 1065;
                            // A null display name becomes empty. Otherwise both language codes are
                            // rewritten, so "Library 1033" becomes "Library 1065".
                            WR1065_dep.DisplayName = WR1065_dep.DisplayName == null ? "" : WR1065_dep.DisplayName.Replace("1025", "1065").Replace("1033", "1065");

                            if (WR1033_dep.IsResX)
                            {
                                log.DebugFormat("Importing ResXWebResource ");
                                // lest take care of resx webresources

                                var rtimeDictionary_dep = WR1033_dep.GetResxDictionary();
                                var newResxDictionary = new Dictionary<string, object>();
                                var totalEntryCount = 0;
                                var totalEntriesTranslated = 0;
                                foreach (var kvp in rtimeDictionary_dep)
                                {
                                    totalEntryCount++;
                                    
                                    // Worksheet keys combine the 1025 base name and the entry key
                                    // with a pipe, so base name X and entry key Y are looked up as
                                    // "X|Y".
                                    var key = WR1025_dep.BaseName + "|" + kvp.Key;
                                    var translated = resxWorkSheet.GetByKey(key);
                                    if(translated != null && !string.IsNullOrWhiteSpace(translated.Fa)) totalEntriesTranslated++;

                                    // first check the excel file to look up for the Farsi translation of the current resource entry
                                    // Use the English text if Farsi translation is not available in the pack
                                    var value = (translated != null && !string.IsNullOrWhiteSpace(translated.Fa)) ? translated.Fa : kvp.Value;// this will be our best shot. 

                                    newResxDictionary.Add(kvp.Key, value);
                                }

                                WR1065_dep.SetResxDictionary(newResxDictionary);
                                if (newResxDictionary.Count() > 0) WR1025_dep.ContentJson = serializer.Serialize(newResxDictionary);
                                // The percentage uses integer division. With 15 entries, 7
                                // translated gives 700/15 = 46 and a warning, while 8 gives 53 and
                                // only a debug line. With no entries the check is skipped, which
                                // avoids dividing by zero.
                                if(totalEntryCount > 0 &&  ( totalEntriesTranslated *100/totalEntryCount) < 50)
                                {
                                    log.WarnFormat("Poor translation. Only {0}% of {1} are translated in {2}", (totalEntriesTranslated * 100 / totalEntryCount), totalEntryCount, WR1065_dep.Name);
                                } else
                                {
                                    log.DebugFormat("ResX and Json content updated for Web Resource :'{0}' . {1} of {2} entries is translated. ", WR1065_dep.Name, totalEntriesTranslated,totalEntryCount);
                                }

                            }
                            // The 1065 resource is written through the helper's Update before its
                            // custom control resource is handled, because the latter needs the
                            // 1065 ResourceId.
                            options.GetOrganizationServiceHelper().Update(WR1065_dep);

                            log.NoticeFormat("Web Resource Successfuly Updated. Name: {0}", webResourceName1065);
                            count4++;
                            // A 1033 resource linked to a custom control resource needs a matching
                            // 1065 link. That link is looked up by the 1065 resource id.
                            var crel = WR1033_dep == null ? null : options.GetOrganizationServiceHelper().RetreiveCustomControlResuorceByWebResourceId(WR1033_dep.ResourceId.Value);
                            if (crel != null)
                            {
                                count2++;
                                var crel1065 = options.GetOrganizationServiceHelper().RetreiveCustomControlResuorceByWebResourceId(WR1065_dep.ResourceId.Value);
                                // With no 1065 link yet, a new one is built. It copies the version
                                // and control id, has "1033" replaced by "1065" in its name, and
                                // points at the 1065 web resource. An existing link gets the same
                                // fields and is updated.
                                if (crel1065 == null)
                                {
                                    log.DebugFormat("This is a 'CustomControlResource' but the CostumControlResource entity was not found. We will try to add it.");
                                    crel1065 = new XrmCustomControlResource();
                                    crel1065.Version = crel.Version;
                                    crel1065.CustomControlId = crel.CustomControlId;
                                    crel1065.Name = crel.Name.Replace("1033", "1065");
                                    crel1065.WebResourceId = WR1065_dep.ResourceId;
                                    options.GetOrganizationServiceHelper().TryGetService(refresh: true, throwException: false).Create(crel1065.Entity);
                                }
                                else
                                {
                                    crel1065.Version = crel.Version;
                                    crel1065.CustomControlId = crel.CustomControlId;
                                    crel1065.Name = crel.Name.Replace("1033", "1065");
                                    crel1065.WebResourceId = WR1065_dep.ResourceId;
                                    options.GetOrganizationServiceHelper().TryGetService(refresh: true, throwException: false).Update(crel1065.Entity);
                                }
                                count3++;
                                log.InfoFormat("CustomControlResource Successfully Updated. Name: {0}", crel1065.Name);
                            }


                        }
                        catch (Exception err)
                        {
                            result = false;
                            log.Error(operationName, "An error occured while trying to update 'Web Resource': {0}, Err:{1}", webResourceName1065, err.Message);
                        }
                    }
                    // Logs successful writes against items attempted, and mirrored custom control
                    // resources against those found on the 1033 side.
                    log.DebugFormat("{0} out of {1} WebResources successfully updated. Also {2} out of {3} CustmoControlResource sucessfully updated.", count4, count, count3, count2);
                    // Lists the resulting 1065 resources with their custom control resource names,
                    // for the debug log only.
                    var final11_dep = options.GetOrganizationServiceHelper().RetrieveWebResources(1065);

                    foreach (var wr in final11_dep)
                    {
                        var crel = options.GetOrganizationServiceHelper().RetreiveCustomControlResuorceByWebResourceId(wr.ResourceId.Value);
                        log.DebugFormat("WebResource: {0}, CustomControlResource:{1}", wr.Name, crel == null ? "" : crel.Name);
                    }

                    // result is false when any single item failed, yet res below is still set to
                    // true. Only an error outside the per-item try makes the method throw.
                    options.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_FAILED, 1, 2, 3)
                        );
                    res = true;


                }
                else
                {
                    log.Warning(operationName, "Translation Archive is not set. 'Web Resource Deploy' will be skipped.");
                }
            }
            catch (Exception err)
            {
                // The exception is logged and rethrown, so log.Returns and the return below are
                // reached only on success.
                log.ErrorFormat("An error occured while trying to 'Deploy Web Resources'. Error: {0}", err.Message);
                res = false;
                throw;
            }
            log.Returns(res, operationName);
            return res;
        }

        /// <summary>
        /// Makes sure five fixed 1025 resource names exist in W1025 by cloning their 1033
        /// counterparts. The clones are added only to the in-memory list and are not saved, so
        /// their only effect is that the commit loop builds 1065 resources for them. W1025 is
        /// modified in place.
        /// </summary>
        private void FixMissing1025WebResources(List<XrmWebResource> W1025,List<XrmWebResource> W1033)
        {
            var mustBeDefault1025 = new string[]
            {
                "Main_system_library.1025.resx",
                "KnowledgeArticle_main_system_library.1025.resx",
                "SharePoint_main_system_library.1025.resx",
                "ImportExport_library.1025.resx",
                "AppCommon/Localization/Languages/AppCommon.1025.resx",
            };
            foreach (var item in mustBeDefault1025)
            {
                // Names are compared ignoring case, so an existing entry differing only in case
                // counts as present and is not duplicated.
                if (!W1025.Any(x => string.Compare(x.Name, item, ignoreCase: true) == 0))
                {
                   // The 1033 name is found by swapping the code, so
                   // "AppCommon/Localization/Languages/AppCommon.1025.resx" is searched as
                   // "AppCommon/Localization/Languages/AppCommon.1033.resx". Without such a
                   // resource nothing is added and nothing is logged.
                   var w1025 = W1033.FirstOrDefault(x => string.Compare(x.Name, item.Replace("1025", "1033"), ignoreCase: true) == 0);
                    if (w1025 != null) {
                        var x = w1025.Copy();
                        // The clone is renamed from the 1033 name rather than from the list item.
                        // This keeps the casing actually stored in CRM and lets
                        // GetNameByLanguage(1033) find the source again later.
                        x.Name = w1025.Name.Replace("1033", "1025");
                        x.LanguageCode = 1025;
                        W1025.Add(x);
                        logger.InfoFormat("WebResource '{0}' is missing for language 1025. We will add a dummy value to build the corresponding iem for language 1065.",item);
                    }
                }
                else
                {
                    var x = W1025.FirstOrDefault(y => string.Compare(y.Name, item, ignoreCase: true) == 0);
                }
            }
        }

        /// <summary>
        /// Main commit path. It validates the archive and the connection, fills gaps in the 1025
        /// list, and then builds, creates or updates each selected 1065 resource along with its
        /// custom control resource.
        /// </summary>
        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            var res = false;
            var operationName = "PostDeployWebResources";
            try
            {

                var translationFileZip = this.InstallationContext.GetLatestTranslationZip() ?? this.InstallationContext.GetDefaultTranslationZip();

                var deployOptions = options.DeployOptions;
                translationFileZip = translationFileZip ?? this.InstallationContext.GetLatestTranslationZip() ?? this.InstallationContext.GetDefaultTranslationZip();
                if (translationFileZip == null)
                {
                    throw new InvalidOperationException("Failed to load a valid 'Translation File'.");
                }
                // Asks for connection data when needed and stores the result in the field, which
                // OnRollBack and OnVerify also use. A null or disconnected service aborts the
                // step.
                organizationServices = GN_Alvirex_Crm2016.TryGetValidOrganizationService(options, refresh: false, ask: true);
                if (organizationServices == null || !organizationServices.IsConnected())
                {
                    throw new InvalidOperationException("Invalid Organization Connection. We need a valid Organization Connection to deploy WebResources."); 
                }
                if (translationFileZip != null)
                {
                    // Materialized with ToList because FixMissing1025WebResources adds to the 1025
                    // list, and the loop divides by that list's Count.
                    var wr1033dep = GN_Alvirex_Crm2016.GetWebResourcesByLanguageId(organizationServices, 1033).ToList();
                    var wr1025dep = GN_Alvirex_Crm2016.GetWebResourcesByLanguageId(organizationServices, 1025).ToList();

                    var wr1065 = GN_Alvirex_Crm2016.GetWebResourcesByLanguageId(organizationServices, 1065).ToList();

                    // Must run before the loop so that the padded entries get 1065 versions too.
                    FixMissing1025WebResources(wr1025dep, wr1033dep);

                    options.Dialogue.SetMessage(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE);
                    /// process Web resources
                    var count = 0;
                    var count2 = 0;
                    var count3 = 0;
                    var count4 = 0;
                    var result = true;
                    /// 


                    ResourceWorksheet resxWorkSheet = GN_Alvirex_CRM2016_Translation.GetResXWorksheet(
                            GN_Alvirex_Crm2016.GetExcelXmlFile(translationFileZip));

                    // Only resources the deploy options select are processed, while the progress
                    // percentages below are still relative to the full 1025 list. With 10
                    // resources of which 5 are selected, the last reported value is 50.
                    foreach (var WR1025 in wr1025dep.Where(x => deployOptions.IsWebResourceSelected(x)))
                    {
                        count++;
                        options.Dialogue.SecondaryProgress = (count * 100) / wr1025dep.Count;
                        var webResourceName1065 = WR1025.Name.Replace("1025", "1065");

                        options.RaiseProgress($"Web Resource: {webResourceName1065}", (count * 100) / wr1025dep.Count);
                        var fileName1065 = Path.GetFileName(webResourceName1065);
                        options.Dialogue.SetItem(fileName1065);
                        try
                        {
                            var WR1033 = wr1033dep.Where(x => string.Compare(x.Name, WR1025.GetNameByLanguage(1033), ignoreCase: true) == 0)
                                .FirstOrDefault();


                            if (WR1033 == null && WR1025.Name.Contains("ActivityFeeds"))
                            {
                                WR1033 = wr1033dep.FirstOrDefault(x => x.Name.Contains("ActivityFeeds"));
                            }

                            if (WR1033 == null) throw new Exception($"WebResource Not Found.{WR1025.GetNameByLanguage(1033)}");

                            // The existing 1065 resource is matched by the full name from
                            // GetNameByLanguage(1065), ignoring case, rather than by file name.
                            var WR1065 = wr1065.Where(x => string.Compare(x.Name, WR1025.GetNameByLanguage(1065), ignoreCase: true) == 0)
                                                .FirstOrDefault () ?? WR1033.Copy(); 

                            var file1065 = translationFileZip.GetByName(fileName1065);
                            WR1065.UFT8Content = file1065==null ? WR1033.UFT8Content: file1065.GetContentString();
                            if (WR1033.HasJsonContent)
                            {
                                WR1065.ContentJson = WR1033.ContentJson;
                            }
                            WR1065.Name = webResourceName1065;
                            WR1065.LanguageCode = 1065;
                            WR1065.DisplayName = WR1065.DisplayName == null ? "" : WR1065.DisplayName.Replace("1025", "1065").Replace("1033", "1065");

                            if (WR1033.IsResX)
                            {
                                log.DebugFormat("Importing ResXWebResource ");
                                // lest take care of resx webresources

                                var rtimeDictionary = WR1033.GetResxDictionary();
                                var newResxDictionary = new Dictionary<string, object>();
                                var totalEntryCount = 0;
                                var totalEntriesTranslated = 0;
                                foreach (var kvp in rtimeDictionary)
                                {
                                    totalEntryCount++;

                                    var key = WR1025.BaseName + "|" + kvp.Key;
                                    var translated = resxWorkSheet.GetByKey(key);
                                    if(translated != null && !string.IsNullOrWhiteSpace(translated.Fa)) totalEntriesTranslated++;
                                    // first check the excel file to look up for the Farsi translation of the current resource entry
                                    // Use the English text if Farsi translation is not available in the pack

                                    var value = (translated != null && !string.IsNullOrWhiteSpace(translated.Fa)) ? translated.Fa : kvp.Value;// this will be our best shot. 

                                    newResxDictionary.Add(kvp.Key, value);
                                }

                                WR1065.SetResxDictionary(newResxDictionary);
                                // JSON is rewritten only when entries exist and the 1065 resource
                                // already carries JSON content, either its own or the content
                                // copied from 1033 above.
                                if (newResxDictionary.Count() > 0 && WR1065.HasJsonContent) WR1065.ContentJson = serializer.Serialize(newResxDictionary);
                                if (totalEntryCount > 0 && (totalEntriesTranslated * 100 / totalEntryCount) < 50)
                                {
                                    log.WarnFormat("Poor translation. Only {0}% of {1} are translated in {2}", (totalEntriesTranslated * 100/ totalEntryCount), totalEntryCount, WR1065.Name);
                                }
                                else
                                {
                                    log.DebugFormat("ResX and Json content updated for Web Resource :'{0}' . {1} of {2} entries is translated. ", WR1065.Name, totalEntriesTranslated, totalEntryCount);
                                }

                            }

                            // An entity whose Id is Guid.Empty gets a new webresourceid and is
                            // created; any other entity is updated. Because TryGetService is
                            // called with throwException set, a missing service fails only this
                            // item.
                            if(WR1065.CrmEntity.Id == Guid.Empty)
                            {
                                WR1065.CrmEntity["webresourceid"] = Guid.NewGuid();
                                organizationServices.TryGetService(refresh: false, throwException: true).Create(WR1065.CrmEntity); 
                            }
                            else
                            {
                                organizationServices.TryGetService(refresh: false, throwException: true).Update(WR1065.CrmEntity);
                            }
                            log.NoticeFormat("Web Resource Successfuly Updated. Name: {0}", webResourceName1065);
                            count4++;
                            // Mirrors the custom control resource as in the variant above. Its
                            // link lookups and writes go through the shared field rather than the
                            // options helper.
                            var crel = WR1033 == null ? null : GN_Alvirex_Crm2016.GetCustomControlResourceForWebResource(organizationServices, WR1033.ResourceId.Value);
                            if (crel != null)
                            {
                                count2++;
                                var crel1065 = GN_Alvirex_Crm2016.GetCustomControlResourceForWebResource(organizationServices, WR1065.ResourceId.Value);
                                if (crel1065 == null)
                                {
                                    log.DebugFormat("This is a 'CustomControlResource' but the CostumControlResource entity was not found. We will try to add it.");
                                    crel1065 = new XrmCustomControlResource();
                                    crel1065.Version = crel.Version;
                                    crel1065.CustomControlId = crel.CustomControlId;
                                    crel1065.Name = crel.Name.Replace("1033", "1065");
                                    crel1065.WebResourceId = WR1065.ResourceId;
                                    organizationServices.TryGetService(refresh: true, throwException: false).Create(crel1065.Entity);
                                }
                                else
                                {
                                    crel1065.Version = crel.Version;
                                    crel1065.CustomControlId = crel.CustomControlId;
                                    crel1065.Name = crel.Name.Replace("1033", "1065");
                                    crel1065.WebResourceId = WR1065.ResourceId;
                                    organizationServices.TryGetService(refresh: true, throwException: false).Update(crel1065.Entity);
                                }
                                count3++;
                                log.InfoFormat("CustomControlResource Successfully Updated. Name: {0}", crel1065.Name);
                            }
                        }
                        catch (Exception err)
                        {
                            result = false;
                            log.Error(operationName, "An error occured while trying to update 'Web Resource': {0}, Err:{1}", webResourceName1065, err.Message);
                        }
                    }
                    log.DebugFormat("{0} out of {1} WebResources successfully updated. Also {2} out of {3} CustmoControlResource sucessfully updated.", count4, count, count3, count2);

                    options.Dialogue.AddStepResult(result,
                        string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_SUCCESS, 1, 2, 3),
                        string.Format(ResourceStrings.STEP_PEOCCESSING_WEB_RESOURCE_FAILED, 1, 2, 3)
                        );
                    res = true;


                }
                else
                {
                    log.Warning(operationName, "Translation Archive is not set. 'Web Resource Deploy' will be skipped.");
                }
            }
            catch (Exception err)
            {
                log.ErrorFormat("An error occured while trying to 'Deploy Web Resources'. Error: {0}", err.Message);
                res = false;
                throw;
            }
            log.Returns(res, operationName);
            return res;
        }

        /// <summary>
        /// One logger is shared by all instances, and log is a second name for the same object.
        /// </summary>
        protected static ILogger logger = typeof(PostDeployWebResourcesSaga).GetLogger(), log = logger;
        /// <summary>
        /// Deletes every selected 1065 resource, removing its custom control resource first. It
        /// returns true only when every deletion succeeded. Per-item errors are logged and skipped,
        /// and any other error is logged and swallowed, leaving false.
        /// </summary>
        protected override bool OnRollBack(IInstallationContext context, InstallationOptions options)
        {
            var res = false;
            try
            {
                organizationServices = GN_Alvirex_Crm2016.TryGetValidOrganizationService(options, true, true);
                if (organizationServices == null || !organizationServices.IsConnected())
                {
                    throw new InvalidOperationException("Invalid Organization Connection. We need a valid Organization Connection to deploy WebResources."); 
                }
                // Selection uses the same DeployOptions check as OnCommit, so only resources that
                // commit would have processed are removed.
                var deployedWebResources = GN_Alvirex_Crm2016.GetWebResourcesByLanguageId(organizationServices, 1065).Where(x => options.DeployOptions.IsWebResourceSelected(x)).ToList();
                var i = 0;
                foreach (var item in deployedWebResources)
                {
                    try
                    {
                        // The percentage uses i before it is incremented. Four items report 0, 25,
                        // 50 and 75, and after a failed item the next one repeats the same value.
                        options.RaiseProgress(item.Name, (i * 100) /  deployedWebResources.Count );
                        var cccr = GN_Alvirex_Crm2016.GetCustomControlResourceForWebResource(organizationServices, item.ResourceId.Value);
                        // The custom control resource is deleted before the web resource it points
                        // to.
                        if(cccr!=null)  organizationServices.TryGetService(refresh: false, throwException: true).Delete(cccr.Entity.LogicalName, cccr.CustomControlResourceId.Value);
                        organizationServices.TryGetService(refresh: false, throwException: true).Delete(item.CrmEntity.LogicalName, item.ResourceId.Value);
                        log.InfoFormat("'Web Resource' succssfully deleted. Name: '{0}'", item.Name);
                        i++;
                    }
                    catch (Exception err)
                    {
                        logger.ErrorFormat("An errror occured while trying to roll back this web resource. Name: '{0}', Error: '{1}'", item.Name, err.Message);
                    }
                }
                // i counts only successful deletions, so 9 of 10 gives false and a warning. An
                // empty selection gives 0 == 0, which is true.
                res = i == deployedWebResources.Count;
                if(res){
                    logger.NoticeFormat("'Web Resources' successfully rolled back. '#{0}' out of '#{1}' web resources deleted.",i,deployedWebResources.Count);
                }
                else
                {
                    logger.WarnFormat("Failed to delete #{0} out of {1} web resources.", i, deployedWebResources.Count);
                }
            }
            catch (Exception err)
            {
                logger.ErrorFormat("An error occured while trying to roll back 'Web Resources'. Error: {0}",err);
            }
            return res;
        }

        /// <summary>
        /// Checks that 1065 resources cover the 1025 set and that custom control links are
        /// mirrored, and records the outcome in HealthCheckContext. Errors are logged, not
        /// rethrown.
        /// </summary>
        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            var res = false;
            // The service is obtained outside the try, so any exception raised while getting it
            // leaves the method.
            var service = GN_Alvirex_Crm2016.TryGetValidOrganizationService(options, false, true);
            try
            {
                var resources_1065 = GN_Alvirex_Crm2016.GetWebResourcesByLanguageId(service, 1065);
                var resources_1025 = GN_Alvirex_Crm2016.GetWebResourcesByLanguageId(service, 1025);
                log.DebugFormat("{0} resources retreived for '1065'", resources_1065.Count());
                // Passes only if the 1065 count is at least the 1025 count. For example, 40
                // resources for 1025 against 38 for 1065 fails.
                res = resources_1025.Count() <= resources_1065.Count();
                var errorCount = 0;
                if (!res)
                {
                    this.HealthCheckContext.SetOk(false).SetMemo($"WebResources issue. Please consider re-installing web resources.");
                    log.WarnFormat("{0} web resurces for '1065' differs from that of '1025' {1}. Pls consider reinstalling web resousrces...", resources_1065.Count(), resources_1025.Count());
                }
                else
                {
                    /// test all 1065 resources call.
                    /// test matching 1025 and 1065
                    foreach (var _1065 in resources_1065)
                    {
                        var tmp_res = true;
                        // The pairing uses exact, case-sensitive equality with the 1025 name built
                        // from the 1065 resource.
                        var _1025 = resources_1025.FirstOrDefault(x => x.Name == _1065.GetNameByLanguage(1025));
                        tmp_res = _1025 != null;
                        if (!tmp_res)
                        {
                            log.WarnFormat("Unexpeted issue. Cannot find '1065' web resource for: {0}", _1065.Name);
                        }
                        // A 1065 custom control resource is required only when its 1025
                        // counterpart has one.
                        if (_1025 != null && GN_Alvirex_Crm2016.GetCustomControlResourceForWebResource(service, _1025.ResourceId.Value) !=null)
                        {
                            tmp_res = tmp_res && GN_Alvirex_Crm2016.GetCustomControlResourceForWebResource(service, _1065.ResourceId.Value) != null;
                            if (!tmp_res)
                            {
                                log.WarnFormat("Cannot find corresponding CustomControlResource for WebResource: '{0}'", _1065.Name);
                            }
                        }
                        if (!tmp_res) errorCount++;
                        if (tmp_res) log.InfoFormat("WebResource '{0}' Verified", _1065.Name);
                    }
                    // Success needs both the count check and a loop with no failed pairings.
                    res = res && errorCount == 0;
                }
                if (!res)
                {
                    logger.WarnFormat("{0} out of {1} web resources failed.", errorCount, resources_1065.Count());
                    this.HealthCheckContext.SetOk(false).SetMemo($"WebResources issue. Please consider re-installing web resources.");
                }
                else
                {
                    logger.NoticeFormat("{0} web rsources successfully verified.",resources_1065.Count());
                    this.HealthCheckContext.SetOk(true).SetMemo($"WebResources are okay!");
                }
            }
            catch (Exception err)
            {
                log.ErrorFormat("An error occured while trying to 'Verify WebResources'. Error:{0}", err.Message);
            }
            return res;
        }
    }
}
