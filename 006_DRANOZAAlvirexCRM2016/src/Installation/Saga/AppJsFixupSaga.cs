/*
 * Patches up to three unified-client script files under the CRM installation: legacy.js, app.js
 * and es5\app.js. In each one it adds 1065 to the `[1037,1025]` array and appends a resource
 * script between Alvirex start and end comment tags. The constructor resolves the paths and loads
 * both script resources. OnCommit rewrites every file that exists, OnRollBack cuts each file off
 * at the start tag, and OnVerify checks that each existing file still has the start tag and
 * reports the outcome to the health check context. Missing files are skipped in all three actions
 * rather than treated as errors.
 */
using DRANOZA.Alvirex.Saga;
using System;
using System.IO;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    internal class AppJsFixupSaga : InstallationSagaBase, IAppJsFixupSaga
    {
        #region [_____Properties_____]

        /// <summary>
        /// Absolute paths built in the constructor; each action handles every entry on its own, so
        /// the order of the array has no effect on the outcome.
        /// </summary>
        string[] appjsFiles;
        /// <summary>
        /// Script appended to files whose lower-cased path ends in "app.js"; legacyFixup goes to
        /// every other file, which here means legacy.js.
        /// </summary>
        string fixUp;
        string legacyFixup;
        /// <summary>
        /// The base receives null; the context argument is read here only to build the file paths.
        /// </summary>
        public AppJsFixupSaga(IInstallationContext context) : base(null)
        {
            this.DisplayName = "App Js Fixup";
            this.Description = "Fixes rtl and Persian Calendare support in Dynamic App UI";
            fixUp = CrmModuleResources.AppJsFixup;
            legacyFixup = CrmModuleResources.LegacyFixupJs;
            
            var Servicability = context.Utils.GetCRMServicablityVersion();
            
            appjsFiles = new string[]
            {
                Path.Combine(context.Utils.GetCRMInstallationPath(), @"CRMWeb\uclient\scripts\legacy.js"),
                Path.Combine(context.Utils.GetCRMInstallationPath(), @"CRMWeb\uclient\scripts\app.js"),
                Path.Combine(context.Utils.GetCRMInstallationPath(), @"CRMWeb\uclient\scripts\es5\app.js")
            };
        }

        #endregion



        #region [_____Methods______]
        #region [_____SagaMethods______]
        private string UpdateFixup(string content, string fixup)
        {
            return $"{RemoveFixup(content)}\r\n{AlvirexStartTag}\r\n{fixup}\r\n{AlvirexEndTag}\r\n";
        }
        /// <summary>
        /// Because the block is always appended at the very end, the text from the start tag to the
        /// end of the file is treated as the patch.
        /// </summary>
        static string AlvirexStartTag = "/* Alvirex Start */";
        static string AlvirexEndTag = "/* Alvirex End */";

        /// <summary>
        /// Find out if our patch has been successfully applied.
        /// </summary>
        private bool HasFixup(string content)
        {
            // Only the start tag is searched for; the end tag plays no part in detection.
            return content.IndexOf(AlvirexStartTag) > 0;
        }
        /// <summary>
        /// Removes our Fixup.
        /// </summary>
        private string RemoveFixup(string content)
        {
            // Keeps only the text before the start tag, dropping everything after it. Content
            // without the tag is returned unchanged.
            int startIndex = content.IndexOf(AlvirexStartTag);
            int endIndex = content.IndexOf(AlvirexStartTag);
            if (startIndex > 0)
            {
                content = content.Substring(0, startIndex);
            }
            return content;
        }

        /// <summary>
        /// With Throw false a missing file just returns false. Every caller in this class passes
        /// false, so absent files are skipped.
        /// </summary>
        private bool EnsureLegacyFileExists(string path, bool Throw = false)
        {
            if (!File.Exists(path))
            {
                if (Throw) throw new FileNotFoundException($"File 'app.js' not found. This fixup needs this file. We expect it to be found at: '{path}'");
                return false;
            }
            return true;
        }
        #endregion
        #region [_____sagaAction_____]

        /// <summary>
        /// For each existing file this edits the RTL array, appends the matching script block,
        /// writes the file and reads it back. The commit counts as successful only if at least one
        /// file was patched and none failed.
        /// </summary>
        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;
            int CommitionsOccured = 0;
            bool anyFailed = false;
            try
            {

                // Rewrites both spacings to the compact three-code form. On a rerun neither
                // pattern matches any more, but the Contains check below still succeeds on the
                // already patched array.
                foreach (var legacyPath in appjsFiles)
                {
                    
                    if (EnsureLegacyFileExists(legacyPath, false))
                    {
                        string legacyContent = File.ReadAllText(legacyPath);
                        legacyContent = legacyContent.Replace("[1037,1025]", "[1037,1065,1025]");
                        legacyContent = legacyContent.Replace("[1037, 1025]", "[1037,1065,1025]");
                        // A failed array replacement does not stop the block from being appended;
                        // it only marks this file as failed.
                        result = legacyContent.Contains("[1037,1065,1025]");
                        if (!result) logger.ErrorFormat("Failed to add Persian language to 'rtl languages'. This may happen if the 'legacy.js' does not contain '[1037,1025]' as we expect.");
                        else logger.DebugFormat("Persian language succsessfully added to array of 'rtl languages'. ");
                        string fuxup = legacyPath.ToLowerInvariant().EndsWith("app.js") ? fixUp : legacyFixup;
                        legacyContent = UpdateFixup(legacyContent, fuxup);
                        File.WriteAllText(legacyPath, legacyContent);
                        // The file is read back from disk, so the tag check reflects what was
                        // actually written rather than the in-memory string.
                        legacyContent = File.ReadAllText(legacyPath);
                        if (!HasFixup(legacyContent))
                        {
                            result = false;
                            logger.ErrorFormat("Failed to fix 'app.js'. This may only happen if we somehow fail to overwrite legacy file at: {0}", legacyPath);
                        }
                        // Sticky flag: one failed file makes the whole commit false, even if the
                        // other files were patched.
                        anyFailed |= !result;
                        if (result)
                        {
                            CommitionsOccured++;
                            logger.InfoFormat("'app.js' successfuly fixed for Persian culture. We patched legacy.js at: '{0}'", legacyPath);
                        }
                    }
                    
                }//end of 'foreach'


                // Example: if two files exist and both are patched, the count is 2 and nothing
                // failed, so the result is true. If no file exists, the count is 0, so the result
                // is false and a warning is logged.
                result = CommitionsOccured > 0 && !anyFailed;
                if(CommitionsOccured == 0){
                    logger.WarnFormat("No 'app.js' files fixed. It is expected that at least 1 such files be fixed.");
                }

            }
            catch (Exception ex)
            {
                // Files written before the exception stay patched; only the returned value reports
                // the failure.
                logger.ErrorFormat("An error occured while trying to commint 'AppUIFixup'. Error: {0}", ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Truncates each existing file at the start tag. A file that still has the tag afterwards
        /// throws, which ends the loop, leaves later files untouched and returns false. If no file
        /// exists, the result stays false.
        /// </summary>
        protected override bool OnRollBack(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;
            try
            {
                foreach (var legacyPath in appjsFiles)
                {
                    if (EnsureLegacyFileExists(legacyPath, false))
                    {

                        string legacyContent = File.ReadAllText(legacyPath);
                        File.WriteAllText(legacyPath, RemoveFixup(legacyContent));
                        legacyContent = File.ReadAllText(legacyPath);
                        result = !HasFixup(legacyContent);
                        if (!result)
                        {
                            throw new Exception(string.Format("Unexpected error. Failed to fix '{0}'.", legacyPath));
                        }
                        logger.NoticeFormat("AppUIFixup successfuly rolled back.");
                    }
                }//end of 'foreach'

            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to RollBack 'App UI Fixup'. This should cause no harm, but you may also manually remove the fixup in 'legacy.js'. Error: '{0}'", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The result becomes true once any file exists, and allPatched ANDs the tag check over
        /// those files. Example: legacy.js patched, app.js missing and es5\app.js unpatched gives
        /// false.
        /// </summary>
        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;
            try
            {
                bool allPatched = true;
                foreach (var legacyPath in appjsFiles)
                {
                    if (File.Exists(legacyPath)) { allPatched &= HasFixup(File.ReadAllText(legacyPath)); result = true; }
                }//end of 'foreach'
                result = result && allPatched;

                if (result) this.HealthCheckContext.SetOk(true).SetMemo("App UI Fixup is okay.");
                else this.HealthCheckContext.SetOk(false).SetMemo("Something is wrong with App UI Fixup. Re-applying this fixup may help.");

                if (result) logger.NoticeFormat("'AppUIFixup' successfully verified.");

            }
            catch (Exception ex)
            {
                // On an exception the health check context is not updated and false is returned.
                logger.ErrorFormat("An error occured while trying to verify 'App UI Fixup'. Err: {0}", ex.Message);
            }
            return result;
        }
        #endregion
        #endregion

        #region [_____Public Methods_____]
        /// <summary>
        /// Reports the same operation value as the deprecated single-file saga.
        /// </summary>
        public override KnownOperations Operation { get { return KnownOperations.AppUIFixup; } }
        #endregion

        #region [_______Misc_______]
        public static DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(AppJsFixupSaga));
        #endregion


    }
}
