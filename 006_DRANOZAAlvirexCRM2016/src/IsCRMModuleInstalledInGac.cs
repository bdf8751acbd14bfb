/*
 * A diagnostic item that checks whether the assembly defining CRMUtility is in the GAC, installs
 * it when it is missing and removes it on uninstall. Both methods follow the same pattern: log a
 * start, query the GAC, act, query the GAC again to decide the outcome, then log ok or fail and
 * return that outcome. Exceptions are logged and not propagated to the caller.
 */
using DRANOZA.Alvirex.CRM2016.Properties;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.GAC;
using System;
using System.Linq;
using System.Reflection;

namespace DRANOZA.Alvirex.CRM2016
{
    public class IsCRMModuleInstalledInGac : LoggingDiaognosticItem
    {
        public IsCRMModuleInstalledInGac(DRANOZA.ILogger logger)
            : base(Properties.Resources.DIAG_GNCO_IsCRMModuleInstalled, Properties.Resources.DIAG_GNCO_IsCRMModuleInstalled_Description, logger)
        {
        }

        public override bool Install()
        {
            var assembly = typeof(CRMUtility).Assembly;
            bool AssemblyPresent = false;
            // The label is the type's full name plus the member name, and it tags every log entry
            // of this call.
            string method = typeof(IsCRMModuleInstalledInGac) + ".Install";
            Logger.Start(method, " Starts ");
            try
            {
                Logger.Talk(method, " Checking if assembly is in GAC. AssemblyName: {0}", assembly.GetName().ToString());
                AssemblyPresent = GACHelper.IsInGac(assembly.GetName(), true);

                if (AssemblyPresent == false)
                {
                    Logger.Talk(method, " Assembly is not in GAC. Trying to install it.");
                    // The installer's return value is overwritten by the check on the next line.
                    // The outcome therefore rests on what the GAC actually holds afterwards, not
                    // on what the installer reported.
                    AssemblyPresent = GACHelper.Install(assembly, "Parnian7","Parnian.Crm.dll");
                    AssemblyPresent = GACHelper.IsInGac(assembly.GetName(), true);
                    if (!AssemblyPresent)
                    {
                        Logger.Error(method, "Failed to install assembly in GAC. Probably current user doesn't have enough privileges to insall an assembly in GAC. Assembly Name:{0}", assembly.FullName);
                    }
                    else
                        Logger.Talk(method, "Assembly Successfully Installed in GAC");
                }
                else
                {
                    Logger.Talk(method, "Assembly found in GAC. Assembly Name:{0}", assembly.FullName);
                }
            }
            catch (Exception ex)
            {
                Logger.ReturnsWithError(method, "Error:{0}", ex.Message);
                // A caught exception makes Install return false.
                AssemblyPresent = false;
            }
            // Ok or fail is logged after the try block, so it is written both on the normal path
            // and after a caught exception.
            if (AssemblyPresent)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return AssemblyPresent;
        }

        public override bool Uninstall()
        {
            var assembly = typeof(CRMUtility).Assembly;
            bool AssemblyPresent = false;
            bool Success = false;
            string method = typeof(IsCRMModuleInstalledInGac) + ".Uninstall";
            Logger.Start(method, " Starts ");
            try
            {
                Logger.Talk(method, " Checking if Microsoft.Crm is in GAC. AssemblyName: {0}", assembly.GetName().ToString());
                AssemblyPresent = GACHelper.IsInGac(assembly.GetName(), true);

                if (AssemblyPresent == true)
                {
                    Logger.Talk(method, "Parnian.Crm.dll is founded in GAC.");
                    Logger.Debug(method, "Trying to uninstall {0} from GAC.", assembly.FullName);
                    // The UnInstall result only chooses which message is logged. The returned
                    // value is decided by the lookup that follows.
                    if (GACHelper.UnInstall(assembly.GetName(),"Parnian7", "Parnian.Crm.dll"))
                    {
                        Logger.Debug(method, "Microsoft.Crm.dll is Uninstalled successfully.");
                        Success = true;
                    }
                    else
                    {
                        Logger.Error(method, "Error has occured while uinstalling library.");
                    }
                    // Success is recomputed from a fresh GAC lookup, so it is true exactly when
                    // the assembly is gone, whatever UnInstall returned.
                    Success = !GACHelper.IsInGac(assembly.GetName(), true);
                }
                else
                {
                    Logger.Talk(method, "Microsoft.Crm.dll is found in GAC.  Assembly Name:{0}", assembly.FullName);
                    // When the assembly is not in the GAC there is nothing to remove, and the
                    // uninstall counts as successful.
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.ReturnsWithError(method, "Error:{0}", ex.Message);
                AssemblyPresent = false;
            }
            if (Success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return Success;
        }
    }
}
