/*
 * Three diagnostic items about the native library the module relies on.
 * IsParnianLibraryInstalledInGac mirrors the CRM assembly GAC check for the assembly that holds
 * NativeLibraryHelper: it installs the assembly when absent, removes it on uninstall, and judges
 * each outcome by a fresh GAC lookup. IsCRMLicenseValid asks NativeLibraryHelper.CheckLicense
 * about the module's name. CoreLibrary_AvailabilityCheck asks the shared native library service
 * whether the library is usable. The license and availability items override only Install. The
 * availability item is the only one that rethrows an exception instead of turning it into false.
 */
using DRANOZA.Alvirex.CRM2016.Properties;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.GAC;
using System;

namespace DRANOZA.Alvirex.CRM2016
{
    public class IsParnianLibraryInstalledInGac : LoggingDiaognosticItem
    {
        public IsParnianLibraryInstalledInGac(DRANOZA.ILogger logger)
            : base(Properties.Resources.DIAG_GNCO_ParnianLibraryInGac, Properties.Resources.DIAG_GNCO_ParnianLibraryInGac_Description, logger)
        {
        }

        public override bool Install()
        {
            // The target is whichever assembly defines NativeLibraryHelper, and its name
            // identifies it in every GAC call below.
            var assembly = typeof(NativeLibraryHelper).Assembly;
            bool AssemblyPresent = false;
            string method = typeof(IsParnianLibraryInstalledInGac) + ".Install";
            Logger.Start(method, " Starts ");
            try
            {
                Logger.Talk(method, " Checking if assembly is in GAC. AssemblyName: {0}", assembly.GetName().ToString());
                AssemblyPresent = GACHelper.IsInGac(assembly.GetName(), true);

                if (AssemblyPresent == false)
                {
                    Logger.Talk(method, " Assembly is not in GAC. Trying to install it.");
                    // The installer's return value is replaced by the check on the next line, so
                    // success means the assembly is now actually found in the GAC.
                    AssemblyPresent = GACHelper.Install(assembly, "Parnian7","WelveVex.Parnian.Library");
               
                    AssemblyPresent = GACHelper.IsInGac(assembly.GetName(),true);
                    if (!AssemblyPresent)
                    {
                        Logger.Error(method, "Failed to install assembly in GAC. Probably current user doesnot have enough privileges to insall an assembly in GAC. Assembly Name:{0}", assembly.FullName);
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
            if (AssemblyPresent)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return AssemblyPresent;
        }

        public override bool Uninstall()
        {
            var assembly = typeof(NativeLibraryHelper).Assembly;
            bool AssemblyPresent = false;
            bool Success = false;
            string method = typeof(IsParnianLibraryInstalledInGac) + ".Uninstall";
            Logger.Start(method, " Starts ");
            try
            {
                Logger.Talk(method, " Checking if library is in GAC. AssemblyName: {0}", assembly.GetName().ToString());
                AssemblyPresent = GACHelper.IsInGac(assembly.GetName(), true);

                if (AssemblyPresent == true)
                {
                    Logger.Talk(method, "library is founded in GAC.");
                    Logger.Debug(method, "Trying to uninstall {0} from GAC.", assembly.FullName);
                    // The assembly name is read again from the type. It refers to the same
                    // assembly as the local variable.
                    if (GACHelper.UnInstall(typeof(NativeLibraryHelper).Assembly.GetName(), "Parnian7", "WelveVex.Parnian.Library"))
                    {
                        Logger.Debug(method, "library {0} is UnInstalled successfully.",assembly.FullName);
                        Success = true;
                    }
                    else
                    {
                        Logger.Error(method, "Error has occured while UnInstalling library.");
                    }
                    // True exactly when the library is no longer found in the GAC, whatever
                    // UnInstall returned.
                    Success = !GACHelper.IsInGac(typeof(NativeLibraryHelper).Assembly.GetName(),true);
                }
                else
                {
                    Logger.Talk(method, "library is found in GAC.  Assembly Name:{0}", assembly.FullName);
                    // A library that is not in the GAC counts as already uninstalled.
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


    public class IsCRMLicenseValid : LoggingDiaognosticItem
    {
        /// <summary>
        /// The module whose Name is checked for a license. It is set once in the constructor and
        /// may be null.
        /// </summary>
        DRANOZA.Alvirex.Library.IParnianModule m_Module;

        public IsCRMLicenseValid(DRANOZA.Alvirex.Library.IParnianModule Module, DRANOZA.ILogger logger)
            : base(Properties.Resources.DIAG_GNCO_LicenseCheck, Properties.Resources.DIAG_GNCO_LicenseCheck_Description, logger)
        {
            m_Module = Module;
        }

        public override bool Install()
        {
            bool success = false;
            string method = typeof(IsCRMLicenseValid) + ".Install";
            Logger.Start(method, " Starts ");
            try
            {
                Logger.Talk(method, " Checking if License is Enabled");
                // With no module the native check is skipped and success stays false, so the item
                // fails without calling CheckLicense.
                if(m_Module!=null)
                    success = DRANOZA.Alvirex.Library.NativeLibraryHelper.CheckLicense( m_Module.Name);
                if (!success)
                {
                    Logger.Talk(method, " License is not Enabled.");
                }
                else
                {
                    Logger.Talk(method, "License is Enabled.");
                }
            }
            catch (Exception ex)
            {
                Logger.ReturnsWithError(method, "Error:{0}",ex.Message);
                success = false;
            }
            if (success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);
            return success;
        }
    }

    public class CoreLibrary_AvailabilityCheck : LoggingDiaognosticItem
    {
        public CoreLibrary_AvailabilityCheck(DRANOZA.ILogger logger)
            : base(Properties.Resources.DIAG_GNCO_CoreLibraryAvailabilityCheck, Properties.Resources.DIAG_GNCO_CoreLibraryAvailabilityCheck_Description, logger)
        {
        }

        public override bool Install()
        {
            bool success = false;
            string method = typeof(CoreLibrary_AvailabilityCheck) + ".Install";
            Logger.Start(method, " Starts ");
            try
            {
                // The service comes from the shared default instance, not from a constructor
                // argument, so every availability check uses the same library service.
                var service = DRANOZA.Alvirex.Library.GlobalInsance.Default.NativeLibraryServices;
                bool Ok = service.IsNativeLibraryOk(true, true);

                // Only the boolean result is used. A false result is logged as a failed repair and
                // returned as false.
                if (!Ok)
                    Logger.Talk(method, "Library availablity is not OK.Repairation of Library was failed");
                else
                {
                    Logger.Talk(method, "NativeLibrary is Available.");
                     success = true;
                }

            }
            catch (Exception ex)
            {
                // The error is logged and the exception is rethrown. Callers therefore see the
                // exception instead of false, and the ok or fail entry below is never written.
                Logger.ReturnsWithError(method, "Error:{0}",ex.Message);
                success = false;
                throw;
            }
            if (success)
                Logger.ReturnsOk(method);
            else
                Logger.ReturnsFail(method);

            return success;
        }
    }



}
