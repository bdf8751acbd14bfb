/*
 * A diagnostic item that places the fadate.js script, embedded as a resource in the executing
 * assembly, into the datetime control folder of the CRM web site, and deletes that file on
 * uninstall. Both methods first require CRMUtility to report CRM as installed; otherwise they log
 * this and return false. Install writes the first resource whose name contains fadate.js to a
 * temporary file, then copies it into place, overwriting any existing copy. Exceptions are logged
 * and turn into a false result.
 */
using DRANOZA.Alvirex.CRM2016.Properties;
using DRANOZA.Alvirex.Library;
using System;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016
{
    public class Is_faDate_JS_Installed : LoggingDiaognosticItem
    {
        // constructors
        public Is_faDate_JS_Installed(DRANOZA.ILogger  logger)
            : base(Properties.Resources.DIAG_GNCO_Is_faDate_JS_Installed, Properties.Resources.DIAG_GNCO_Is_faDate_JS_Installed_Description,logger)
        {
        }

        // methods
        public override bool Install()
        {
            string method = typeof(Is_faDate_JS_Installed) + ".Install";
            bool Success = false;
            CRMUtility helper = new CRMUtility();
            Logger.Start(method, " Starts ");
            Logger.Talk(method, "Trying to fix 'fadate.js'");
            // This relative folder, with leading and trailing backslashes, is joined to the site
            // path by plain string concatenation rather than Path.Combine.
            string datetimeControlPath = "\\_static\\_controls\\datetime\\";
            string datejspath = helper.GetCRMWebSitePath() + datetimeControlPath + "fadate.js";
            string datetimePath = helper.GetCRMWebSitePath() + datetimeControlPath;
            try
            {
                if (helper.IsCRMInstalled())
                {
                    var asm = System.Reflection.Assembly.GetExecutingAssembly();
                    string[] names = asm.GetManifestResourceNames();
                    for (int i = 0; i < names.Length; i++)
                    {
                        // Manifest resource names carry a namespace prefix, so a substring match
                        // is used. Only the first matching resource is written, because the loop
                        // breaks after it.
                        if (names[i].Contains("fadate.js"))
                        {
                            System.IO.Stream stream = asm.GetManifestResourceStream(names[i]);
                            // The content goes to the user's temp folder first. It is then copied
                            // over the target with overwrite enabled, and the temp file is
                            // deleted.
                            string tempPath = System.IO.Path.GetTempPath() + "fadate.js";
                            using (System.IO.FileStream fs = new System.IO.FileStream(tempPath, System.IO.FileMode.Create))
                            {
                                // The whole resource is read into one buffer sized from
                                // stream.Length, so its length has to fit in an Int32.
                                byte[] bts = new byte[stream.Length];
                                stream.Read(bts, 0, System.Convert.ToInt32(stream.Length));
                                fs.Write(bts, 0, (Int32)stream.Length);
                            }
                            Logger.Talk(method, System.Windows.Forms.Application.StartupPath+"\\fadate.js");
                            System.IO.File.Copy(tempPath, datejspath, true);
                            System.IO.File.Delete(tempPath);
                            break;
                        }
                    }
                    // This line is reached whether or not any resource name matched. With no
                    // match, nothing is copied and the result is still true.
                    Success = true;
                    Logger.Talk(method, "'fadate.js' is fixed in this path: {0}", datetimePath);
                }
                else
                    Logger.Talk(method, "Microsoft.CRM isn't installed in this system.");
            }
            catch (Exception ex)
            {
                Logger.Talk(method, " an error occured while installation of the 'fadate.js' file: {0}", ex.Message);
                Success = false;
            }
            if (Success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return Success;
        }
        public override bool Uninstall()
        {
            string method = typeof(Is_faDate_JS_Installed) + ".UnInstall";
            CRMUtility helper = new CRMUtility();
            bool Success = false;
            string datetimeControlPath = "\\_static\\_controls\\datetime\\";
            string fadateJsPath = helper.GetCRMWebSitePath() + datetimeControlPath + "fadate.js";

            Logger.Start(method, " Starts");
            Logger.Talk(method, "Trying to UnInstall 'fadate.js'");
            try
            {
                if (helper.IsCRMInstalled())
                {
                    // The file is deleted only when CRMUtility reports it as installed. When it is
                    // not, there is nothing to remove, and the result is still true.
                    if (helper.IsDateFileInstalled())
                    {
                        System.IO.File.Delete(fadateJsPath);
                        Success = true;
                        Logger.Talk(method, "'fadate.js' is UnInstalled successfully.");
                    }
                    else
                    {
                        Success = true;
                    }
                }
                else
                    m_Logger.Talk(method, "Microsoft.CRM isn't installed in this system.");
            }
            catch (Exception ex)
            {
                Logger.ReturnsWithError(method, "an error occured while UnInstalling 'fadate.js' file :{0}",ex.Message);
                Success = false;
            }

            if (Success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);

            return Success;
        }
    }
}
