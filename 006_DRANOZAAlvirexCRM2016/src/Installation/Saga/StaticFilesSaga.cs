/*
 * Copies the static files held in a translation archive into the CRM web folder as a post-deploy
 * step. Before the copy, it writes the language-pack version read for "1033" under "1065" and
 * checks that it took. After the copy, it runs the installedLocales.js fixup. OnCommit chooses the
 * archive and hands it to PostDeployStaticFiles, which drives the version update, CopyStaticFiles
 * and the fixup in that order. CopyStaticFiles can also be called directly, so it picks an archive
 * again when given null.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using ML = Microsoft.Xrm.Sdk.Messages;


namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    /// <summary>
    /// Installation saga step whose commit runs the static-file deployment; it reports itself as
    /// KnownOperations.PostDeployStaticFiles.
    /// </summary>
    internal class StaticFilesSaga : InstallationSagaBase, IStaticFilesSaga
    {
        protected static ILogger log = typeof(StaticFilesSaga).GetLogger();

        public StaticFilesSaga(IInstallationContext context) : base(context)
        {
            DisplayName = CrmModuleResources.SAGA_DeployStatics;
            Description = CrmModuleResources.SAGA_DeployStatics;
        }

        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            // Archive order: the source archive from the export options, then the context's latest
            // zip, then its default zip; each later source is asked only when the earlier ones
            // return null.
            var archive = options.ExportTranslationOptions.GetSourceTranslationArchive()
                ?? context.GetLatestTranslationZip()
                ?? context.GetDefaultTranslationZip();
            // An archive that has no static-folder files is swapped for the default zip, even when
            // that default is itself null or empty.
            if (archive != null && archive.GetSaticFolderFiles().Count == 0)
                archive= context.GetDefaultTranslationZip();

            bool res = PostDeployStaticFiles(context, options, archive);
            return res;
            
        }

        public override KnownOperations Operation
        {
            get { return KnownOperations.PostDeployStaticFiles; }
        }



        /// <summary>
        /// Writes each static-folder entry under GetCRMInstallationPath() + "\CRMWeb\", keeping the
        /// entry's relative path. Returns true when the archive has entries and at least one was
        /// written; returns false for a null or empty archive.
        /// </summary>
        public  bool CopyStaticFiles(
                IInstallationContext context,
                InstallationOptions options,
                TranslationZipFile archive)
        {
            bool res = false;
            var utils = context.Utils;
            // Same selection as OnCommit but without the options source, so a direct call with
            // null starts at the latest zip.
            archive = archive
                ?? context.GetLatestTranslationZip()
                ?? context.GetDefaultTranslationZip();
            if (archive != null && archive.GetSaticFolderFiles().Count == 0)
                archive = context.GetDefaultTranslationZip();

            const string lbl = "PostDeploy_StaticFiles";
            // With no archive, nothing is written and false is returned.
            if (archive == null)
            {
                log.Warning(lbl,
                            "Translation Archive is not set. 'Static Files' will be skipped.");
            }
            else
            {

                // 3. isolate templates succesfully.
                // ------------------------------------------------------------------
                var _statics = archive.GetSaticFolderFiles();

                // --------------------------------------------------------------------
                int cnt = 0;
                // With an empty static folder the loop below runs zero times, and both result
                // checks yield false.
                if (_statics.Count == 0)
                {
                    log.WarnFormat(
                       "'Static Files Not Found.'. Archive doesnot contain '_static' folder. We are not able to fix static files.");

                    res = false;
                }

                foreach (var staticRes in _statics)
                {
                    // The entry's FullName is combined with the web folder; if FullName is rooted,
                    // Path.Combine returns it unchanged and the prefix check below rejects it.
                    string rsPath = staticRes.FullName;

                    string toPath = utils.GetCRMInstallationPath() + "\\CRMWeb\\";

                    var fileName = Path.Combine(toPath, rsPath);

                    res = true;

                    try
                    {
                        string basePath = Path.GetFullPath(toPath);
                        // GetFullPath resolves ".." segments. An entry such as "..\web.config"
                        // lands outside "…\CRMWeb\" and is skipped uncounted. The trailing
                        // backslash in basePath also keeps a sibling folder such as "CRMWebX" from
                        // matching.
                        if (!Path.GetFullPath(fileName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            log.ErrorFormat("Static file path is outside the CRM web folder: '{0}'",
                                            rsPath);
                            continue;
                        }

                        // Percent uses integer division over written files: 3 of 12 written gives
                        // 25.
                        options.RaiseProgress(string.Format(
                            "Static File: {0}", fileName),
                                              cnt*100/_statics.Count);

                        // Creates the parent folder when missing; if that fails, the entry is
                        // skipped and not counted.
                        if (!utils.DirectoryExists(Path.GetDirectoryName(fileName), create: true))
                        {
                            log.ErrorFormat("Failed to create directory: '{0}'",
                                            Path.GetDirectoryName(fileName));
                            continue;
                        }
                        // append: false overwrites any existing file, using the entry's own
                        // encoding.
                        var st = new StreamWriter(fileName, append: false, encoding: staticRes.FileEncoding);
                        st.Write(staticRes.GetContentString());

                        st.Flush();
                        st.Close();
                        log.DebugFormat("Static File Successfully Saved: {0}",
                                        fileName);
                        // Only files actually written are counted; skipped or failed entries leave
                        // cnt short.
                        cnt = cnt + 1;
                    }
                    catch (Exception ex)
                    {
                        // A failure on one file is logged and the loop moves on to the next entry.
                        log.Error(lbl,
                                  "An error occured while trying to copy static file: '{0}', Error:'{1}'",
                                  fileName,
                                  ex.Message);

                        res = false;
                    }

                }

                // This all-succeeded check only chooses the log message: with 10 entries and 8
                // written, it logs "#2 of #10 Static Files Failed".
                res = _statics.Count > 0 && cnt == _statics.Count; //we are OK only if all is good.

                options.RaiseProgress(string.Format(
                    "Static Files Completed."),
                                      100);
                
                if (res)
                    log.InfoFormat("#{0} of #{1} Static Files Successfully Copied.", cnt, _statics.Count);
                else
                    log.WarnFormat("#{0} of #{1} Static Files Failed", _statics.Count - cnt, _statics.Count);
                // The value actually returned: true when any file was written, so 8 of 10 still
                // returns true.
                res = _statics.Count > 0 && cnt > 0;
            }
            return res;
           
        }
        
        /// <summary>
        /// Returns true only when the version update is verified and the locale fixup succeeds; the
        /// static-copy result is logged but does not change it. Exceptions are rethrown to the
        /// caller.
        /// </summary>
        public bool PostDeployStaticFiles(
            IInstallationContext context,
            InstallationOptions options,
            TranslationZipFile archive = null)
        {
            bool res = false;

            const string strings = "PostDeploy_StaticFiles";

            try
            {
                ICrmModuleUtils utils = context.Utils;

                string lcid = "1065";

                ICrmModuleUtils nutils = context.Utils;
                string version = nutils.GetLangPackInstalledVersion("1033");


                options.Dialogue.SetMessage(ResourceStrings.OPERATION_PROVISION);

                log.Informantion(strings, "Post Deploy Operation Starts");

                // Set REG to have seme version as LangPack
                log.Debug(strings,
                          "Updating LangPack Version in Registry. Version:'{0}' ",
                          version.ToString());

                // The version is written and then read back on the next line, so a write that
                // silently does nothing is still caught.
                nutils.SetLangPackInstalledVersion(lcid, version.ToString());

                //Ensure Version in regisestry...

                res = nutils.GetLangPackInstalledVersion(lcid) == version.ToString();

                // On mismatch the throw skips the static copy and fixup; the catch below rethrows
                // it.
                if (!res)
                {
                    throw new Exception(string.Format(
                        "Failed to Update LangPack Version in Registry. Probbaly this is because of some permissiong issued. "));
                }
                //-----------------------

                //4. Create statics in Statics/Installer/Templates....
                //------------------------------------------------------------------

                bool static_res = CopyStaticFiles(context,
                                               options,
                                               archive);
                // static_res only selects the log line and is not combined into res.
                if(static_res)
                    log.Informantion(strings, "Static files successfully installed.");
                else
                    log.Warning(strings, "Failed to install at least one 'static file.");

                //5. Fix INstalledLocales Js.
                options.Dialogue.SetMessage(ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS);

                // The fixup runs whatever the outcome of the static copy.
                bool fix_res = utils.FixInstalledLocaleJs() ;

                

                if (fix_res)
                    log.Informantion(strings, "Fixup for 'installedLocales.JS' Successfully Completed");
                else
                    log.Warning(strings, "Fixup for 'installedLocales.JS' Failed");

                // Reports the fixup outcome to the installer dialogue, passing both the success
                // and the failure text.
                options.Dialogue.AddStepResult(fix_res,
                                               string.Format(
                                                   ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_SUCCESS,
                                                   1, 2, 3),
                                               string.Format(
                                                   ResourceStrings.STEP_FIX_INSTALLED_LOCALES_JS_FAILED,
                                                   1, 2, 3));

                // res is already true here, since a failed version check throws, so this reduces
                // to fix_res.
                res = res && fix_res;
                //----------------------------------------

            }
            catch (Exception)
            {
                res = false;

                // The rethrow keeps the original exception; log.Returns below is then not reached.
                throw;
            }

            log.Returns(res, strings);
            return res;
        }


    }
}
