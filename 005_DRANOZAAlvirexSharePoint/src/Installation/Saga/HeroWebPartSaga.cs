/*
 * Rewrites the CSS translate offsets in the fa-IR client script files of the SharePoint 16 layouts
 * under the 64-bit Program Files folder. Commit turns a leading -50% horizontal offset into 50%,
 * and rollback turns it back. Both directions go through Process, which handles the files one by
 * one so that a failing file does not stop the rest, and judges success by how many files it got
 * through. Verification reports healthy without inspecting the files.
 */
using System;
using System.IO;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.SharePoint.Localization;
using DRANOZA.Alvirex.SharePoint.Localization.Helpers;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// نصب کننده جاواااسکریپت
    /// </summary>
    class HeroWebPartSaga : InstallationSagaBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static ILogger log = GNExtensions.GetLogger(typeof(HeroWebPartSaga));

        /// <summary>
        /// سازنده پیش فرض
        /// </summary>
        /// <param name="options"></param>
        public HeroWebPartSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "HeroWebPart";
            DisplayName = "";
            Description = "";
        }


        public bool Process(InstallationOptions options, bool unfix)
        {
            var total = 0; var deployed = 0;
            //Collections files
            var c = this.Context;
            try
            {
                // A missing folder makes GetFiles throw, and the outer catch then leaves total at
                // 0, so Process returns false.
                var folder = Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Next\spclient\fa-IR");
                string[] heros = Directory.GetFiles(folder, "*.js");
                total = heros.Length;
                foreach (var file in heros)
                {
                    try
                    {
                        var contents = File.ReadAllText(file);
                        var newContents = contents;
                        // Rollback writes back only the compact form translate(-50%,-50%, so a
                        // file that had one of the spaced forms before commit ends up in the
                        // compact form.
                        if (unfix) newContents = newContents.Replace("translate(50%,-50%", "translate(-50%,-50%");
                        else
                        {
                            // Three spacings of the same offset all become one replacement that
                            // none of the patterns matches, so a second commit changes nothing.
                            newContents = newContents.Replace("translate(-50%,-50%", "translate(50%,-50%");
                            newContents = newContents.Replace("translate(-50%, -50%", "translate(50%,-50%");
                            newContents = newContents.Replace("translate( -50%,-50%", "translate(50%,-50%");
                        }
                        
                        // An unchanged file is not rewritten, but it still counts as processed
                        // below.
                        if (newContents != contents)
                        {
                            File.WriteAllText(file, newContents);
                            log.DebugFormat("JS Translate Issue Fixed file: '{0}'", file);

                        }
                        deployed++;
                    }
                    catch(Exception exp)
                    {
                        log.ErrorFormat("An error occured while trying to fix JS Translate Issue: '{0}', Err: '{1}'", file, exp.Message);
                    }
                }
            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while trying to deploy 'JS Files'. Error: {0}", exp.Message);
            }
            log.NoticeFormat("HeroWebPart Processed {0} files", deployed);
            // More than half of the files must have been handled without an exception. With 5
            // files, 5 / 2 is 2 in integer division, so at least 3 are needed, and an empty folder
            // counts as failure.
            return total > 0 && deployed > (total / 2);
        }

        


        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {

            options = options ?? InstallationOptions.Instance;
            // The callback forwards progress to the execution context's dialogue when there is
            // one, and otherwise just returns true. It is stored on the options object, which may
            // be the shared InstallationOptions.Instance.
            options.ProgressCallBack = (a, b) =>
            {
                if (!(context is SagaExecutionContext) || (context is SagaExecutionContext && context.Dialogue == null))
                    return true;

                context.Dialogue.ReportProgress(a, b);
                return true;
            };
            return this.Process(options, false);
        }


        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var isHealthy = true; //in this way on error situtation we dont lost the log

            try
            {
            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while trying to CheckHealth of installed java script files: {0}", exp.Message);
            }

            return isHealthy;
        }
        

        protected override bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return this.Process(options, true);
        }


    }
}
