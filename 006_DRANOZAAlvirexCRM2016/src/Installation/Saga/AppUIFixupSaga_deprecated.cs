/*
 * Patches only the unified-client legacy.js: it adds 1065 to the `[1037,1025]` array and appends
 * the LegacyFixupJs resource between Alvirex comment tags. Commit, rollback and verify all read
 * and write the single legacyPath. A missing file throws inside each action, and that action's
 * catch logs it and returns false. The tag helpers truncate at the start tag, the same way they do
 * in the multi-file saga.
 */
using DRANOZA.Alvirex.Saga;
using System;
using System.IO;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    internal class AppUIFixupSaga_deprecated : InstallationSagaBase, IAppUIFixupSaga_deprecated
    {
        #region [_____Properties_____]

        /// <summary>
        /// The single file that every action works on, resolved in the constructor from the CRM
        /// installation path.
        /// </summary>
        string legacyPath;
        string[] appjsFiles;
        string fixUp;
        /// <summary>
        /// The base receives null; the context argument is used here only to resolve paths.
        /// </summary>
        public AppUIFixupSaga_deprecated(IInstallationContext context) : base(null)
        {
            this.DisplayName = "App UI Fixup";
            this.Description = "Fixes rtl and Persian Calendare support in Dynamic App UI";
            legacyPath = Path.Combine(context.Utils.GetCRMInstallationPath(), @"CRMWeb\uclient\scripts\legacy.js");
            // Script placed between the Alvirex tags at the end of legacy.js.
            fixUp = CrmModuleResources.LegacyFixupJs;
            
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
        /// <summary>
        /// Removes any earlier block first, so committing again replaces the patch instead of
        /// appending a second copy.
        /// </summary>
        private string UpdateFixup(string content, string fixup)
        {
            return $"{RemoveFixup(content)}\r\n{AlvirexStartTag}\r\n{fixup}\r\n{AlvirexEndTag}\r\n";
        }
        static string AlvirexStartTag = "/* Alvirex Start */";
        static string AlvirexEndTag = "/* Alvirex End */";

        /// <summary>
        /// Find out if our patch has been successfully applied.
        /// </summary>
        private bool HasFixup(string content)
        {
            // Detection relies on the start tag alone.
            return content.IndexOf(AlvirexStartTag) > 0;
        }
        /// <summary>
        /// Removes our Fixup.
        /// </summary>
        private string RemoveFixup(string content)
        {
            // Everything from the start tag onward is dropped; content without the tag comes back
            // unchanged.
            int startIndex = content.IndexOf(AlvirexStartTag);
            int endIndex = content.IndexOf(AlvirexStartTag);
            if (startIndex > 0)
            {
                content = content.Substring(0, startIndex);
            }
            return content;
        }

        /// <summary>
        /// Throws instead of returning false, so each caller lands in its catch block when
        /// legacy.js is absent. The message reports the legacyPath field, which is also the path
        /// every caller passes in.
        /// </summary>
        private bool EnsureLegacyFileExists(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"File 'legacy.js' not found. This fixup needs this file. We expect it to be found at: '{legacyPath}'");
                
            }
            return true;
        }
        #endregion
        #region [_____sagaAction_____]

        /// <summary>
        /// Edits the RTL array, appends the block, writes legacy.js and reads it back to confirm
        /// the start tag is there.
        /// </summary>
        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;
            try
            {
                EnsureLegacyFileExists(legacyPath);
                string legacyContent = File.ReadAllText(legacyPath);
                // Both spacings of the array are rewritten. An already patched file no longer
                // matches either pattern, yet the Contains check below still passes.
                legacyContent = legacyContent.Replace("[1037,1025]", "[1037,1065,1025]");
                legacyContent = legacyContent.Replace("[1037, 1025]", "[1037,1065,1025]");
                result = legacyContent.Contains("[1037,1065,1025]");
                if (!result) logger.ErrorFormat("Failed to add Persian language to 'rtl languages'. This may happen if the 'legacy.js' does not contain '[1037,1025]' as we expect.");
                else logger.DebugFormat("Persian language succsessfully added to array of 'rtl languages'. ");
                legacyContent = UpdateFixup(legacyContent, fixUp);
                File.WriteAllText(legacyPath, legacyContent);
                // Read back from disk so the tag check sees the written file rather than the
                // in-memory string.
                legacyContent = File.ReadAllText(legacyPath);
                if (!HasFixup(legacyContent))
                {
                    result = false;
                    logger.ErrorFormat("Failed to fix 'legacy.js'. This may only happen if we somehow fail to overwrite legacy file at: {0}", legacyPath);
                }
                if (result)
                {
                    logger.InfoFormat("'legacy.js' successfuly fixed for Persian culture. We patched legacy.js at: '{0}'", legacyPath);
                }

            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to commint 'AppUIFixup'. Error: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Truncates legacy.js at the start tag and confirms that the tag is gone. A missing file
        /// or a remaining tag is caught below and yields false.
        /// </summary>
        protected override bool OnRollBack(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;
            try
            {
                EnsureLegacyFileExists(legacyPath);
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
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to RollBack 'App UI Fixup'. This should cause no harm, but you may also manually remove the fixup in 'legacy.js'. Error: '{0}'", ex.Message);
            }
            return result;
        }

        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            bool result = false;
            try
            {
                // False when the file is missing or has no start tag; the health check context
                // records either case.
                result = File.Exists(legacyPath) && HasFixup(File.ReadAllText(legacyPath));

                if (result) this.HealthCheckContext.SetOk(true).SetMemo("App UI Fixup is okay.");
                else this.HealthCheckContext.SetOk(false).SetMemo("Something is wrong with App UI Fixup. Re-applying this fixup may help.");

                if (result) logger.NoticeFormat("'AppUIFixup' successfully verified.");

            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to verify 'App UI Fixup'. Err: {0}", ex.Message);
            }
            return result;
        }
        #endregion
        #endregion

        #region [_____Public Methods_____]
        /// <summary>
        /// Shares its operation value with AppJsFixupSaga.
        /// </summary>
        public override KnownOperations Operation { get { return KnownOperations.AppUIFixup; } }
        #endregion

        #region [_______Misc_______]
        public static DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(AppUIFixupSaga_deprecated));
        #endregion


    }
}
