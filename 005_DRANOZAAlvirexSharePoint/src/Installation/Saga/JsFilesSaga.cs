/*
 * Deploys the package's JavaScript files into the SharePoint 16 hive and then adjusts the fa-IR
 * client scripts. DeployJsFiles runs four steps in order. It copies every .js from the package's
 * Program Files tree to the same place under the 64-bit Program Files folder, mirrors odspnext
 * fa-IR into fa, copies the spclient fa-IR scripts over the default ones after a one-time backup,
 * and rewrites the translate offset in the fa-IR scripts. Only the first step decides the return
 * value. Verification parses the fa-IR file of each JS localization resource.
 */
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.SharePoint.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using DRANOZA.Alvirex.Saga;
using System.IO;
using DRANOZA.Alvirex.SharePoint.Localization.Helpers;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// نصب کننده جاواااسکریپت
    /// </summary>
    class JsFilesSaga : InstallationSagaBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static ILogger log = GNExtensions.GetLogger(typeof(JsFilesSaga));

        /// <summary>
        /// سازنده پیش فرض
        /// </summary>
        /// <param name="options"></param>
        public JsFilesSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "JsFiles";
            DisplayName = Context.Resources.DeployJsFilesSagaDisplayName;
            Description = Context.Resources.DeployJsFilesSagaDescription;
        }




        public bool DeployJsFiles(InstallationOptions options)
        {
            var total = 0; var deployed = 0;
            //Collections files
            var c = this.Context;
            try
            {
                // The source root is the installation source folder plus Program Files, and its
                // subtree is mapped onto the 64-bit Program Files folder.
                var folder = options.GetInstallationSourceFolder() + @"\Program Files";
                var folderDest = Context.Utils.GetProgramFilesFolder64();
                string[] files = Directory.GetFiles(folder, "*.js", SearchOption.AllDirectories);
                total = files.Length;
                foreach (var file in files)
                {
                    try
                    {
                        // The path from the last program files segment on, found through
                        // ToLowerInvariant, has that segment replaced away and is appended to the
                        // target. For example, X:\Setup\Program Files\Common Files\a.js gives
                        // \Common Files\a.js, which with a target of C:\Program Files becomes
                        // C:\Program Files\Common Files\a.js.
                        var destination = folderDest + Methods.CaseInsensitiveReplace(file.Substring(file.ToLowerInvariant().LastIndexOf("program files")), "Program Files", "");
                        if (!Directory.Exists(Path.GetDirectoryName(destination))) Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        File.Copy(file, destination, true);
                        deployed++;
                        // Progress counts only successful copies, so the 3rd of 12 files reports
                        // (3 * 100) / 12 = 25. Inside this loop total is at least 1.
                        options.ReportProgress(String.Format("Deploying {0}", Path.GetFileName(file)), (deployed * 100) / total);
                        log.InfoFormat("File Successfully Deployed: {0} ", destination);
                    }
                    catch (Exception exp)
                    {
                        log.ErrorFormat("An error occured while trying to deploy this js file: {0}, Error :{1}", file, exp.Message);
                    }
                }

                var srouceFolder = Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Next\odspnext\fa-IR");
                var destFolder = Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Next\odspnext\fa");

                // This step is skipped when the odspnext fa-IR folder is missing, and a failed
                // copy of a single file is logged while the loop goes on.
                if (Directory.Exists(srouceFolder))
                {
                    log.InfoFormat("Copying files from '{0}' to '{1}'", srouceFolder, destFolder);
                    if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);

                    foreach (var file in Directory.GetFiles(srouceFolder))
                    {
                        var destination = Path.Combine(destFolder, Path.GetFileName(file));
                        try
                        {
                            File.Copy(file, destination, true);
                        }
                        catch (Exception exp)
                        {
                            log.ErrorFormat("An error occured while trying to copy files. Error: {0}, Source: {1}, Destination: {2}", exp.Message, file, destination);
                        }
                    }

                    log.InfoFormat("{0} Files copied from {1} to {2}.", Directory.GetFiles(destFolder).Length, srouceFolder, destFolder);
                }

                srouceFolder = Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Next\spclient\fa-IR");
                destFolder = Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Next\spclient\default");

                // Unlike the odspnext step, this folder is not checked first. If it is absent,
                // GetFiles throws and the outer catch ends the method, which also skips the
                // translate rewrite.
                var files2 = Directory.GetFiles(srouceFolder, "*.js");
                foreach (var file in files2)
                {
                    var destination = Path.Combine(destFolder, Path.GetFileName(file));
                    try
                    {
                        var bakFile = destination + ".bak";
                        // The backup is made only while no .bak exists, so the default file as it
                        // was before the first run is kept across reruns. If the default file does
                        // not exist, this copy throws and that fa-IR file is not deployed.
                        if (!File.Exists(bakFile)) File.Copy(destination, bakFile, true);
                        File.Copy(file, destination, true);

                        log.DebugFormat("JS file deployed. Source: '{0}', Destination: '{1}'", file, destination);
                    }
                    catch(Exception exp)
                    {
                        log.ErrorFormat("An error occured while trying to deploy js file: '{0}', Err: '{1}'", file, exp.Message);
                    }
                }

                #region fix for 'translate(-50%,-50%'
                // The rewrite runs after the copy into default, so the default folder gets the
                // fa-IR scripts as they were before this run's rewrite.
                srouceFolder = Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Next\spclient\fa-IR");

                files2 = Directory.GetFiles(srouceFolder, "*.js");
                foreach (var file in files2)
                {
                    try
                    {
                        var contents = File.ReadAllText(file);
                        var newContents = contents;
                        newContents = newContents.Replace("translate(-50%,-50%", "translate(50%,-50%");
                        newContents = newContents.Replace("translate(-50%, -50%", "translate(50%,-50%");
                        newContents = newContents.Replace("translate( -50%,-50%", "translate(50%,-50%");
                        if (newContents != contents)
                        {
                            File.WriteAllText(file, newContents);
                            log.DebugFormat("JS Translate Issue Fixed file: '{0}'", file);

                        }
                    }
                    catch (Exception exp)
                    {
                        log.ErrorFormat("An error occured while trying to fix JS Translate Issue: '{0}', Err: '{1}'", file, exp.Message);
                    }
                }
                #endregion


            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while trying to deploy 'JS Files'. Error: {0}", exp.Message);
            }

            // Success needs files to be found and more than half of them copied in the first step.
            // For 12 files, 12 / 2 = 6, so at least 7 copies are needed.
            return total > 0 && deployed > (total / 2);
        }


        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {

            options = options ?? InstallationOptions.Instance;
            // Progress is sent to the execution context's dialogue when there is one. The callback
            // is stored on the options object, which may be the shared
            // InstallationOptions.Instance.
            options.ProgressCallBack = (a,b) =>
            {
                if (!(context is SagaExecutionContext) || (context is SagaExecutionContext && context.Dialogue == null))
                    return true;

                context.Dialogue.ReportProgress(a, b);
                return true;
            };
            return DeployJsFiles(options);
        }


        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var isHealthy = true; //in this way on error situtation we dont lost the log

            IList<ILocalizationFile> files;
            
            try
            {
                files = Context.ApplicationServices.LocalizationServices.GetFiles(null, false).Where(x => x.FileType == LocalizationFileTypes.JsStringResource || x.FileType == LocalizationFileTypes.JsNextSPClient).ToList();

                log.NoticeFormat("Starting check health of java script files. {0} files selected.", files.Count());

                foreach (var file in files)
                {
                    log.DebugFormat("Parsing {0} for errors.", file.Name);
                    var locale = file.GetLocaleFile("fa-IR");
                    var content = locale.GetContent();

                    var util = new JSUtils();
                    util.Parse(content, "JS1273,JS1281");
                    // Health is the AND over all files, but the loop keeps going after a failure
                    // so that each broken file gets its own Unhealthy report.
                    isHealthy = isHealthy && util.IsOk();
                    if(util.IsOk())
                        log.InfoFormat("File '{0}' Verified.", locale.Name, locale.GetInputPath("fa-IR"));
                    else
                    {
                        log.ErrorFormat("Verification failed for '{0}'.{1}  ", file.Name, util.Errors.Where(x => x.IsError).LastOrDefault());
                        // The report names the last error entry flagged IsError, along with the
                        // file's fa-IR input path.
                        Unhealthy(String.Format("Verification failed for '{0}'. Please consider fixing this file.Error: '{1}' FileName:'{2}'", file.Name, util.Errors.Where(x => x.IsError).LastOrDefault(), file.GetInputPath("fa-IR")));
                    }
                }

                if (isHealthy) Healthy(String.Format("{0} Js files verified.", files.Count()));
            }
            catch(Exception exp)
            {
                // An exception here is only logged. isHealthy keeps the value it had reached, and
                // Healthy is not called.
                log.ErrorFormat("An error occured while trying to CheckHealth of installed java script files: {0}", exp.Message);
            }

            return isHealthy;
        }

        /// <summary>
        /// رجعت
        /// </summary>
        /// <param name="context"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        protected override bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return base.OnRollback(context, options);
        }
    }
}
