/*
 * Patches the classic web client's date.js by appending a resource script between "// Alvirex
 * Start" and "// Alvirex End" comment lines, and removes that block on rollback. The constructor
 * captures the install path and the resource strings. OnCommit and OnRollBack both call the static
 * FixDateJs, with remove set to false or true. OnVerify searches date.js for the word Alvirex and
 * records the outcome in the health check context. FixDateJs strips any earlier block before
 * appending, so a commit can be repeated, and it writes through a temporary file.
 */
using DRANOZA.Alvirex.Saga;
using System;
using System.IO;
using System.Text;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    /// <summary>
    /// Fix date.js and support client side Persian date.
    /// </summary>
    internal class DateJsFixUpSaga : InstallationSagaBase, IDateJsFixUpSaga
    {
        #region [__Properties__]
        /// <summary>
        /// Installation root; every date.js path is resolved relative to it inside FixDateJs.
        /// </summary>
        string serverPath;
        string fragment;
        /// <summary>
        /// Script text that gets inserted between the Alvirex marker comments when the patch is
        /// applied.
        /// </summary>
        string datePersian;
        public DateJsFixUpSaga(IInstallationContext context) : base(context)
        {
            var installPath = context.Utils.GetCRMInstallationPath();
            this.DisplayName = CrmModuleResources.SAGA_PersianDate_FixDateJs;
            #region [____Save date-persian.js file____]
            serverPath = context.Utils.GetCRMInstallationPath();
            fragment = CrmModuleResources.Alvirex_DateJs_CodeFragment;
            datePersian = CrmModuleResources.Alvirex_DateJs_Coe;
            #endregion
        }
        #endregion

        #region [____Overrides & Commit___]

        protected override bool OnCommit(IInstallationContext context, InstallationOptions options)
        {
            // The saga's own logger, install path and resource strings are passed to the static
            // worker with remove false.
            bool result = FixDateJs(logger, false, serverPath, fragment, datePersian);
            if (result) logger.NoticeFormat("DateJs Fixup successfully commmited.");
            else logger.WarnFormat("'DateJs Fixup' failed. This may cause problems with client side Persian dates.");
            return result;
        }

        #endregion

        #region [____OnVerify____]
        /// <summary>
        /// A missing date.js gives false and marks the health check context as not OK.
        /// </summary>
        protected override bool OnVerify(IInstallationContext context, InstallationOptions options)
        {
            //check if 'date.js' is fixed.
            var dateJsPath = Path.Combine(serverPath, @"CRMWeb\_static\_controls\datetime\date.js");
            // Looks only for the word Alvirex anywhere in date.js.
            bool result = File.Exists(dateJsPath) && File.ReadAllText(dateJsPath).Contains("Alvirex");
            if (result)
            {
                this.HealthCheckContext.SetOk(true).SetMemo("DateJs Fixup is okay.");
                logger.NoticeFormat("DateJs Fixup is okay. Alvirex patch successfully identified in file: {0}", dateJsPath);
            }
            else
            {
                this.HealthCheckContext.SetOk(false).SetMemo("There is an issure with DateJs Fixup. Recommiting 'DateJsFixup' may fix this issue.");
                logger.WarnFormat("There is an issue with 'DateJs Fixup'. We failed to locate Alvirex patch. Recommiting this task may fix this issueWe used followin path: {0}", dateJsPath);
            }
            return result;
        }

        #endregion

        #region [____RollBack____]

        protected override bool OnRollBack(IInstallationContext context, InstallationOptions options)
        {
            // The same worker as commit, with remove true, so only the marker block is stripped
            // and nothing is appended.
            bool result = FixDateJs(logger, true, serverPath, fragment, datePersian);
            if (result)
            {
                logger.NoticeFormat($"'DateJs Fixup' successfilly rollbacked. Persian date for client side is now disabled.");
            }
            else
            {
                logger.WarnFormat($"We failed to rollback 'DateJs Fixup'. If this problem persist try removing the Alvirex patch manually.");
            }

            return result;
        }

        #endregion


        #region [______UTILS________]

        public override KnownOperations Operation { get { return KnownOperations.DateJsFixup; } }

        protected static DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(DateJsFixUpSaga));

        /// <summary>
        /// Applies or removes the Persian date patch in 'date.js'.
        /// </summary>
        /// <param name="remove">Whether to remove traces of this patch or to save and apply fixes made by this patch.</param>
        public static bool FixDateJs(DRANOZA.ILogger log, bool remove, string serverPath, string fragment, string datePersian)
        {
            bool result = true;
            var methodName = "FixPersianDateJS";
            bool saveFile = false;
            try
            {
                log.Start(methodName, "");

                var dateControlPath = System.IO.Path.Combine(serverPath, @"CRMWeb\_static\_controls\datetime");
                var datejPath = System.IO.Path.Combine(serverPath, @"CRMWeb\_static\_controls\datetime\date.js");
                var datePersianJsPath = Path.Combine(dateControlPath, "date-persian.js");
                // The thrown exception is caught below and turned into a false result for both
                // apply and remove.
                if (!File.Exists(datejPath)) { throw new FileNotFoundException(string.Format("'Date.js' File Not Found. We excpect this file to be located at: '{0}'", datejPath)); }
                log.Debug(methodName, "Trying to save 'date-persian.js' at:'{0}'", datePersianJsPath);


                if (saveFile)
                {
                    if (File.Exists(datePersianJsPath)) File.Delete(datePersianJsPath);
                    if (!remove)
                    {
                        File.WriteAllText(datePersianJsPath, datePersian, Encoding.UTF8);
                        result = File.Exists(datePersianJsPath);
                        if (result)
                        {
                            log.Informantion(methodName, "'date-persian.js' successfully saved at: {0}", datePersianJsPath);
                        }
                        else throw new Exception(string.Format("Unexpected Error. Failed to save 'date-persian.js' at :{0}", datePersianJsPath));
                    }
                }

                string date = File.ReadAllText(datejPath);
                // The bare marker words are searched for; both must be found past position 0
                // before any text is cut out.
                var pstart = date.IndexOf("Alvirex Start");
                var pend = date.IndexOf("Alvirex End");
                // Removes from "Alvirex Start" through the end of "Alvirex End". The " // " before
                // the start marker and the line break after the end marker stay behind as an empty
                // comment line.
                if (pstart > 0 && pend > 0)
                {
                    date = date.Remove(pstart, pend - pstart + "Alvirex End".Length);
                }
                else if (!remove)
                { //save a backup of original 'Date.js'
                    System.IO.File.Copy(System.IO.Path.Combine(serverPath, @"CRMWeb\_static\_controls\datetime\date.js")
                        , System.IO.Path.Combine(serverPath, @"CRMWeb\_static\_controls\datetime\date-original-backup.js"), true);
                }
                // With saveFile false as set above, datePersian is appended between new marker
                // comment lines. When removing, the stripped text is written back unchanged.
                if (!remove) date = (saveFile ? fragment + "\r\n" + date : date + "\r\n // Alvirex Start \r\n" + datePersian + "\r\n // Alvirex End \r\n");
                log.Debug(methodName, "Trying to save 'Date.js' at :{0}", datejPath);
                // The new content is written to a temporary file first and then moved into
                // place, so a failed write leaves the original date.js intact.
                var tempDatejPath = datejPath + ".tmp";
                File.WriteAllText(tempDatejPath, date);
                File.Delete(datejPath);
                File.Move(tempDatejPath, datejPath);
                // Guards against the move leaving no date.js behind.
                if (!File.Exists(datejPath))
                {
                    throw new Exception(string.Format("Failed to save 'date.js' at: {0}", datejPath));
                }


                // Applying succeeds when Alvirex appears in the file. Removing also succeeds when
                // the word is absent.
                result = ((System.IO.File.ReadAllText(datejPath).IndexOf("Alvirex") > 0) || ((remove && (System.IO.File.ReadAllText(datejPath).IndexOf("Alvirex") < 0))));
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Fix Date.Js'. Error: '{0}'", ex.Message);
                result = false;
            }
            log.Returns(result, methodName, "");
            return result;
        }

        /// <summary>
        /// Instance overload that reuses the values captured by the constructor.
        /// </summary>
        public bool FixDateJs(bool remove = false)
        {
            return FixDateJs(logger, remove, serverPath, fragment, datePersian);
        }
        #endregion


    }
}
