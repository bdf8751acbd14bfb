/*
 * Patches the CRM web client's legacy.js so that Persian is handled as a right-to-left language,
 * and appends a bundled script block to the file. The constructor resolves the file path under the
 * CRM installation folder and loads the script block from module resources. Commit, rollback and
 * verify then all work on that one path. Commit rewrites a language-code array and appends the
 * block between start and end marker comments, replacing any earlier block. Rollback cuts
 * everything from the start marker onward, and verify reports to the health-check context whether
 * the marker is present.
 */
using System;
using System.IO;
using System.Linq;


namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    using Alvirex.Library.Services;
    using Alvirex.Saga;

    using DRANOZA;

    /// <summary>
    /// Saga for Fixing up the Dynamic App User Interface.
    /// </summary>
    /// <remarks>
    /// This fixup makes the Dynamic App UI behave as we expect considering Persian Culture and Persian Calendar.
    /// In details, this Saga will :
    ///     - Makes the App properly show rtl for Persian.
    ///     - Makes the App display Solar Dates correctly for Persian users.
    ///  </remarks>
    internal class AppUIFixupSaga :  InstallationSagaBase, IAppUIFixupSaga
    {
        public static ILogger logger = GNExtensions.GetLogger(typeof(AppUIFixupSaga));

        /// <summary>
        ///  Start tag for Alvirex fixup
        /// </summary>
        static string AlvirexStartTag = "/* Alvirex Start */";

        /// <summary>
        /// End tag for Alvirex fixup
        /// </summary>
        static string AlvirexEndTag = "/* Alvirex End */";

        string legacyPath;
        string fixUp;



        public AppUIFixupSaga(IInstallationContext context)
            : base(null, null, null)
        {
            DisplayName = "App UI Fixup";
            Description = "Fixes rtl and Persian Calendare support in Dynamic App UI";

            // The path is built once here, so commit, rollback and verify all read and write the
            // same file.
            legacyPath = Path.Combine(context.Utils.GetCRMInstallationPath(), @"CRMWeb\uclient\scripts\legacy.js");

            fixUp = CrmModuleResources.LegacyFixupJs;
        }


        /// <summary>
        /// Strips any existing block first, so committing twice still leaves a single block. Start
        /// tag, fixup and end tag each follow a CRLF. For example, content "A" with fixup "F"
        /// becomes "A", CRLF, the start tag, CRLF, "F", CRLF, the end tag and a final CRLF.
        /// </summary>
        private string UpdateFixup(string content, string fixup)
        {
            return
            String.Format("{0}\r\n{1}\r\n{2}\r\n{3}\r\n",
                RemoveFixup(content), AlvirexStartTag, fixup, AlvirexEndTag);
        }

        private bool HasFixup(string content)
        {
            return content.IndexOf(AlvirexStartTag) > 0;
        }

        /// <summary>
        /// Keeps only the text before the first start tag, dropping the block, the end tag and
        /// anything after them. When the tag is not found at an index above zero, the content comes
        /// back unchanged.
        /// </summary>
        private string RemoveFixup(string content)
        {
            int start = content.IndexOf(AlvirexStartTag);

            // fixup should be at the end
            if (start > 0)
            {
                content = content.Substring(0, start);
            }

            return content;
        }

        /// <summary>
        /// Signals a missing file by throwing rather than returning false. Callers depend on their
        /// catch blocks to turn this into a false result.
        /// </summary>
        private bool EnsureLegacyFileExists(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(string.Format("File 'legacy.js' not found. This fixup needs this file. We expect it to be found at: '{0}'", legacyPath));
            }
            return true;
        }

        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            bool success = false;
            try
            {
                EnsureLegacyFileExists(legacyPath);

                string content = File.ReadAllText(legacyPath);

                // replace with Persain rtl index
                content = content.Replace("[1037,1025]", "[1037,1065,1025]");
                content = content.Replace("[1037, 1025]", "[1037,1065,1025]");

                // At this point success reflects only the language-array edit. The block is
                // appended even when this fails, and later steps can only lower success to false.
                success = content.Contains("[1037,1065,1025]");

                if (!success) logger.ErrorFormat("Failed to add Persian language to 'rtl languages'. This may happen if the 'legacy.js' does not contain '[1037,1025]' as we expect.");
                else logger.DebugFormat("Persian language succsessfully added to array of 'rtl languages'. ");

                content = UpdateFixup(content, fixUp);

                File.WriteAllText(legacyPath, content);

                // The file is reread so that the marker check tests what actually reached the
                // disk.
                content = File.ReadAllText(legacyPath);


                if (!HasFixup(content))
                {
                    success = false;
                    logger.ErrorFormat("Failed to fix 'legacy.js'. This may only happen if we somehow fail to overwrite legacy file at: {0}", legacyPath);
                }

                if (success)
                {
                    logger.InfoFormat("'legacy.js' successfuly fixed for Persian culture. We patched legacy.js at: '{0}'", legacyPath);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing file, is logged and returned as false rather
                // than rethrown.
                success = false;
                logger.ErrorFormat("An error occured while trying to commint 'AppUIFixup'. Error: {0}", e.Message);
            }
            return success;
        }

        protected override bool OnRollBack(IInstallationContext context, InstallationOptions options)
        {
            bool success = false;
            try
            {
                EnsureLegacyFileExists(legacyPath);

                string content = File.ReadAllText(legacyPath);
                // Only the appended block is removed; the language-array edit made by commit stays
                // in the file.
                File.WriteAllText(legacyPath, RemoveFixup(content));

                content = File.ReadAllText(legacyPath);
                success = !HasFixup(content);


                if (!success)
                {
                    // Thrown only to reach the catch below, which logs it; success is already
                    // false by then.
                    throw new Exception(String.Format("Unexpected error. Failed to fix '{0}'.", legacyPath));
                }

                logger.NoticeFormat("AppUIFixup successfuly rolled back.");
            }
            catch (Exception e)
            {
                logger.ErrorFormat("An error occured while trying to RollBack 'App UI Fixup'. This should cause no harm, but you may also manually remove the fixup in 'legacy.js'. Error: '{0}'", e.Message);

            }
            return success;
        }

        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            bool success = false;
            try
            {
                // A missing file counts as failure without throwing. A read error skips the
                // health-check update and is only logged.
                success = File.Exists(legacyPath) && HasFixup(File.ReadAllText(legacyPath));

                if (success) this.HealthCheckContext.SetOk(true).SetMemo("App UI Fixup is okay.");
                else this.HealthCheckContext.SetOk(false).SetMemo("Something is wrong with App UI Fixup. Re-applying this fixup may help.");

                if (success) logger.NoticeFormat("'AppUIFixup' successfully verified.");
            }
            catch (Exception e)
            {
                logger.ErrorFormat("An error occured while trying to verify 'App UI Fixup'. Err: {0}", e.Message);
            }

            return success;
        }


        public override KnownOperations Operation
        {
            get { return KnownOperations.AppUIFixup; }
        }
    }
}
