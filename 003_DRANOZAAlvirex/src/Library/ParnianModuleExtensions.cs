/*
 * Extension methods that wire the Parnian module into the host library: logging setup,
 * configuration lookup, access to the module's context singletons, registry access and a few
 * factory helpers. Most accessors ignore their receiver and return a static instance, so the
 * receiver only selects which interface exposes the call. Logging setup writes process-wide static
 * settings, so it affects every logger created afterwards.
 */
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Commands;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;

namespace DRANOZA.Alvirex.Library
{
    using DRANOZA.Alvirex.Library.Controls;
    using DRANOZA.Alvirex.Library.Services;

    public static class ParnianModuleExtensions
    {
        public static void ConfigureParnianLogging(this ILib20Configuration config, bool forwardLbraryLogs, bool captureNativeLogs)
        {
            // Both flags go into static settings; forwarding installs a factory that maps a Type
            // to Logger.InternalGetLogger, and disabling clears the factory to null.
            Lib20Configuration.UseParnianLogger = forwardLbraryLogs;
            if (forwardLbraryLogs)
                Lib20Configuration.LogFactory = new FuncNet20<Type, ILogger>(x => Logger.InternalGetLogger(x));
            else
                Lib20Configuration.LogFactory = null;




            // Native capture is configured on the shared SimpleConfiguration current instance, not
            // on config, and passing false undoes nothing set by an earlier call.
            if (captureNativeLogs) SimpleConfiguration<ParnianModuleConfiguration>.Current.ConfigParnianNativeListenerForLog4Net(LogLevels.Debug);
        }

        /// <summary>
        /// The receiver is unused; reads the same ServiceContextBase instance as the
        /// IContextExtension overload below.
        /// </summary>
        public static IParnianModuleContext GetParnianLibrary(this IExtennsionPoint @extension)
        {
            return ServiceContextBase<ParnianModuleContext, IParnianModuleContext>.Instance;
        }


        public static IParnianModuleContext GetParnianLibrary(this IContextExtension This)
        {
            return ServiceContextBase<ParnianModuleContext, IParnianModuleContext>.Instance;
        }



        public static ParnianResources GetResources(this IServiceContext<IParnianModuleContext> This)
        {
            return ContextResources<ParnianResources, IParnianModuleContext>.Instance;
        }


        /// <summary>
        /// Looks the module configuration up in MachineConfig, with a setup callback that sets
        /// Construtor to return SimpleConfiguration&lt;ParnianModuleConfiguration&gt;.Current;
        /// configure, when given, runs on the result before it is returned.
        /// </summary>
        public static ParnianModuleConfiguration Parnian(this ILib20Configuration config, Action<ParnianModuleConfiguration> configure = null)
        {
            var config2 = config.MachineConfig;
            var res = config2.Get<ParnianModuleConfiguration>(null, x => x.Construtor = () => SimpleConfiguration<ParnianModuleConfiguration>.Current);
            if (configure != null) configure(res);



            return res;
        }

        public static ILogger GetParnianLogger(this Type This)
        {
            return Logger.GetLogger(This);
        }

        /// <summary>A process of the product itself (its native hosts and programs), not one it serves.</summary>
        public static bool IsAlvirexComponent(this IAlvirexProcess This)
        {
            // A null process file name becomes empty and yields false; the name is lower-cased so
            // the prefix checks ignore case, e.g. Parnian.Host.exe becomes parnian.host.exe and
            // matches.
            var file = System.IO.Path.GetFileName(This.GetProcessFileName(false) ?? "").ToLowerInvariant();
            return file.StartsWith("parnian") || file.StartsWith("alvirex") || file.StartsWith("dranoza.");
        }



        public static IParnianUtils Parnian(this IUtilityExtension Utils)
        {
            return ServiceContextBase<ParnianModuleContext, IParnianModuleContext>.Instance.Utils;
        }



        public static void Hey(this IUtilityExtension This)
        {
        }
        public static IParnianContextApplication GetApplicationServices(this IService<IParnianModuleContext> This)
        {
            return ParnianContextApplication.Instance;
        }

        #region Utils


        #region *Registery Utils*

        /// <summary>
        /// Opens path under baseHive, where an empty machine name means the local computer, and
        /// swallows any failure; with create set it then opens the hive root writable and calls
        /// CreateSubKey, which opens or creates the key. If both attempts fail, Throw chooses
        /// between an InvalidProgramException and returning null.
        /// </summary>
        public static Microsoft.Win32.RegistryKey TryGetRegistryKey(this IContextUtility<IParnianModuleContext> This, string path, bool writable, bool create = false, bool Throw = true, RegistryHive baseHive = RegistryHive.LocalMachine)
        {
            RegistryKey ret = null;
            try
            {
                var t = Registry.LocalMachine;
                ret = RegistryKey.OpenRemoteBaseKey(baseHive, "").OpenSubKey(path, writable);
            }
            catch
            {
            }

            if (ret == null && create)
            {
                try
                {
                    var t = Registry.LocalMachine;
                    ret = RegistryKey.OpenRemoteBaseKey(baseHive, "").OpenSubKey("", true).CreateSubKey(path);
                }
                catch
                {
                }
            }
            if (ret == null && Throw)
            {
                throw new InvalidProgramException(string.Format("Registry Key Not Found. Path: '{0}'", path));
            }
            return ret;
        }

        #endregion *Registery Utils*

        #endregion

        #region ParnianUtils Extensions

        /// <summary>
        /// Ignores This and delegates to ParnianApplication.Utils.
        /// </summary>
        public static ApplicationModes GetCurrentApplicationMode(this IParnianUtils This)
        {
            return ParnianApplication.Utils.GetCurrentApplicationMode();
        }
        #endregion

        #region ServiceExtensions

        public static IParnianModuleExplorer GetModuleExplorer(this IContextServiceExtension_Deprecated<IParnianModuleContext> This)
        {
            // Resolves the explorer through the global module context, cast to IServiceContext,
            // calling GetService with a null argument.
            return ((IServiceContext)GlobalContextNet20.GetContext<IParnianModuleContext>(false)).GetService<IParnianModuleExplorer>(null);
        }

        #endregion

        #region ControllerFactory Extensions

        public static IBrowserController GetLiceneseManagementController(this IControllerFactory This)
        {


            // Creates a new controller on every call; nothing is cached.
            return new LicenseManagementControler();
        }

        #endregion
    }
}
