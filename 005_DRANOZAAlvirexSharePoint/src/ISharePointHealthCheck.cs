/*
 * Runs checks on the SharePoint module and writes a short OK/WARN summary to a status report,
 * followed by a pointer to the logs. ReportStatus creates one SharePointHealthCheckContext and
 * passes it through Clear() into each check in turn. Each check sets Ok on that context, and the
 * JavaScript check may also set Memo, which the report line then prints. Module state comes from
 * the held ISharePointModuleContext, while results travel only in the context object passed in and
 * returned.
 */
using System;
using System.Linq;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Health;
using DRANOZA.Alvirex.SharePoint;
using DRANOZA.Alvirex.SharePoint.Localization.Helpers;
using DRANOZA.Alvirex.StatusReporting;
using System.Security.Cryptography;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// Adds a module health check to the ReportStatus member inherited from IStatusReporter.
    /// </summary>
    internal interface ISharePointHealthCheck : IStatusReporter
    {

        /// <summary>
        /// Fills and returns the given context, or a new one when null is passed.
        /// </summary>
        SharePointHealthCheckContext CheckSharePointModuleHealth(SharePointHealthCheckContext context = null);
    }

    class SharePointHealthCheck : ISharePointHealthCheck
    {
        /// <summary>
        /// Module context that supplies the services. Inside the methods, the parameter named
        /// context is the per-check result object and this.context is this field.
        /// </summary>
        ISharePointModuleContext context;

        public SharePointHealthCheck(ISharePointModuleContext context = null)
        {
            // With no argument, the module context comes from GlobalContext.
            this.context = context ?? GlobalContext.GetContext<ISharePointModuleContext>();
        }


        public void ReportStatus(StatusReporting.IStatusReport report)
        {
            // A null report is replaced by a fresh StatusReport, so the lines are written but
            // never reach the caller.
            report = report ?? new StatusReport();
            int warns = 0;
            // Returns an empty string, so it can be appended to a message or passed as an argument
            // while counting a warning as a side effect.
            Func<string> warnCntr = () => { warns++; return ""; };
            var context = new SharePointHealthCheckContext();

            report.WriteLine(this.CheckSharePointModuleHealth(context.Clear()).Ok
                                ? "\tOK\t SharePoint Module is Active"
                                : "\tWARN\t SharePoint Module is not Active." + warnCntr());

            // Arguments are evaluated left to right, so the check runs and sets Memo before
            // context.Memo is read for the {0} slot.
            report.WriteLine(this.CheckJavaScriptFiles(context.Clear()).Ok
                                   ? "\tOK\t JavaScript files verified. "
                                   : "\tWARN\t Something is wrong with installed java script files. {0} {1}",
                             context.Memo, warnCntr());

            report.WriteLine(this.CheckLicense(context.Clear()).Ok
                                   ? "\tOK\t SharePoint license verified. "
                                   : "\tWARN\t License verification failed. {0} {1}",
                            context.Memo, warnCntr());

            report.WriteLine("Please review logs for more details...");
        }

        public SharePointHealthCheckContext CheckSharePointModuleHealth(SharePointHealthCheckContext context = null)
        {
            context = context ?? new SharePointHealthCheckContext();
            var module = this.context.DomainServices.ParnianModule;
            // The status is read again before the flags are logged and used.
            module.ReadStatus(reRead: true);
            log.NoticeFormat("Parnian Module Status: IsActive: '{0}', IsEnabled: '{1}', IsLicensed: '{2}', IsValid: '{3}' ",
                 module.IsActive, module.IsEnabled, module.Islicensed, module.IsValid);

            // Only IsActive decides the result; the enabled, licensed and valid flags are logged
            // but not checked.
            context.Ok = module.IsActive;
            return context;
        }
        /// <summary>
        /// Static, so one logger is shared by all instances; it is keyed to the
        /// SharePointModuleResources type.
        /// </summary>
        protected static ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(SharePointModuleResources));


        /// <summary>
        /// Starts as Ok and turns false on the first file that fails to parse; an exception while
        /// listing or reading files is logged and also turns Ok false.
        /// </summary>
        public SharePointHealthCheckContext CheckJavaScriptFiles(SharePointHealthCheckContext context = null)
        {
            context = context ?? new SharePointHealthCheckContext();
            context.Ok = true;
            try
            {
                // Only JsStringResource files are checked; when there are none, the loop is
                // skipped and Ok stays true.
                var files = from x in this.context.ApplicationServices.LocalizationServices.GetFiles()
                            where x.FileType == Localization.LocalizationFileTypes.JsStringResource
                            select x;

                log.NoticeFormat(@"Starting check health of java script files. {0} files selected.", files.Count());

                foreach (var locFile in files)
                {
                    log.DebugFormat("Parsing {0} for errors.", locFile.Name);
                    // Each file is checked in its fa-IR form, and that content is what gets
                    // parsed.
                    var file = locFile.GetLocaleFile("fa-IR");
                    var content = file.GetContent(); ;
                    //parse using JSUUtils
                    JSUtils js = new JSUtils();
                    // The two listed codes are passed as diagnostics to suppress during parsing.
                    js.Parse(content, suuppressErrors: "JS1273,JS1281");

                    if (js.IsOk())
                    {
                        //log ok
                        log.InfoFormat("File '{0}' Verified.", file.Name, file.GetInputPath("fa-IR"));
                    }
                    else
                    {
                        //log Error
                        context.Ok = false;
                        log.ErrorFormat("Verification failed for '{0}'.{1}  ", locFile.Name, js.Errors.Where(x => x.IsError).LastOrDefault().ToString());
                        // Memo is overwritten for each failing file, so after the loop it holds
                        // only the last failure.
                        context.Memo = String.Format("Verification failed for '{0}'. Please consider fixing this file.\r\n Error: '{1}' \r\n FileName:{2}", locFile.Name, js.Errors.Where(x => x.IsError).ToString(), locFile.GetInputPath("fa-IR"));
                    }
                }
            }
            catch(Exception ex)
            {
                log.ErrorFormat("An error occured while trying to CheckHealth of installed java script files: {0}", ex.Message);
                context.Ok = false;
            }

            return context;
        }

        public SharePointHealthCheckContext CheckLicense(SharePointHealthCheckContext context = null)
        {
            context = context ?? new SharePointHealthCheckContext();

            var module = this.context.DomainServices.ParnianModule;
            module.ReadStatus(reRead: true);

            // Ok mirrors Islicensed alone after a fresh status read; Memo is not set here.
            context.Ok =  module.Islicensed;
            return context;
        }
    }

}
