/*
 * A diagnostic item that reports whether Microsoft CRM is present on the machine by asking
 * CRMUtility.IsCRMInstalled. Install and Uninstall run the same check and change nothing. Both
 * return true only when CRM is installed, and false when it is absent or the check throws.
 */
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.CRM2016.Properties;
using System;
using System.Security.Principal;

namespace DRANOZA.Alvirex.CRM2016
{
    public class IsMicrosoftCRMInstalled : LoggingDiaognosticItem
    {
        public IsMicrosoftCRMInstalled(DRANOZA.ILogger logger)
            :base(Properties.Resources.DIAG_UGlobal_IsMicrosoftCRMInstalled, Properties.Resources.DIAG_UGlobal_IsMicrosoftCRMInstalled_Description, logger)
        {
        }

        public override bool Install()
        {
            string method = typeof(IsMicrosoftCRMInstalled) + ".Install";
            Logger.Start(method, " Starts ");
            // A fresh CRMUtility is created on each call, so no state carries over between calls.
            CRMUtility helper = new CRMUtility();
            bool success = false;
            try
            {
                Logger.Talk(method, " Checking if Microsoft.CRM is installed in this system. ");
                success = helper.IsCRMInstalled();
                if (success)
                    Logger.Talk(method, " Microsoft.CRM is installed. ");
                else
                    Logger.Talk(method, " Microsoft.CRM isn't installed in this system. ");
            }
            catch (Exception ex)
            {
                // The exception is logged as an error and swallowed, so a failing check returns
                // the same false as a missing CRM.
                Logger.Error(method, "an error occured: {0}", ex.Message);
                success = false;
            }
            if (success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return success;
        }

        public override bool Uninstall()
        {
            string method = typeof(IsMicrosoftCRMInstalled) + ".UnInstall";
            Logger.Start(method, " Starts ");
            CRMUtility helper = new CRMUtility();
            bool success = false;
            try
            {
                Logger.Talk(method, " Checking if Microsoft.CRM is installed ");
                // Uninstall also requires CRM to be present, and it succeeds under the same
                // condition as Install.
                success = helper.IsCRMInstalled();
                if (success)
                    Logger.Talk(method, " Microsoft.CRM is installed in this system. ");
                else
                    Logger.Talk(method, " Microsoft.CRM isn't installed in this system. ");
            }
            catch (Exception ex)
            {
                Logger.Error(method, "an error occured: {0}", ex.Message);
                success = false;
            }
            if (success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return success;
        }
    }
}
