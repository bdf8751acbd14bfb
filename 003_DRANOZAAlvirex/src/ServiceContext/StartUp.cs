using System;
using System.Linq;
using System.Reflection;
using DRANOZA.Alvirex.Asynch;
using DRANOZA.Alvirex.Extensions;
using DRANOZA.Alvirex.Net20;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// Starts a program on the library: the root context (GNLibInstance.Initialize when the program
    /// did not call it), the synchronization thread SyncInvoke runs on, and one initialized context
    /// for every module class (IModuleContext) of the loaded assemblies; then it calls onReady on
    /// the calling thread. The process lives on while onReady's work (console reader, window,
    /// service) runs.
    /// </summary>
    public static class StartUp
    {
        static readonly DRANOZA.ILogger log = GNExtensions.GetLogger(typeof(StartUp));

        public static string[] Arguments { get; private set; }

        public static void Start(string[] args, Action<ILib20Context> onReady)
        {
            Arguments = args ?? new string[0];
            var context = GNLibInstance.Context;
            var thread = SyncInvoke.SynchronizationThread;
            InitializeModules();
            if (onReady != null)
            {
                try
                {
                    onReady(context);
                }
                catch (Exception exc)
                {
                    log.ErrorFormat("Start-up failed: {0}", exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates and initializes the context of each module class, under its module interface.
        /// A module that fails is logged and skipped.
        /// </summary>
        static void InitializeModules()
        {
            var create = typeof(ServiceContextBase).GetMethod("GetOrCreateContext", BindingFlags.Static | BindingFlags.NonPublic);
            foreach (var type in GN_Library_Extensions.GetAllModuleClasses().Where(x => !x.IsAbstract && x != typeof(Lib20Context)))
            {
                var candidates = type.GetInterfaces()
                    .Where(x => !x.IsGenericType && typeof(IModuleContext).IsAssignableFrom(x) && x != typeof(IModuleContext))
                    .ToList();
                var contract = candidates.FirstOrDefault(x => !candidates.Any(y => y != x && x.IsAssignableFrom(y))) ?? type;
                try
                {
                    create.MakeGenericMethod(contract).Invoke(null, new object[] { GNLibInstance.Context.Resolver });
                    log.DebugFormat("Module context '{0}' initialized.", contract.FullName);
                }
                catch (Exception exc)
                {
                    var error = exc is TargetInvocationException && exc.InnerException != null ? exc.InnerException : exc;
                    log.ErrorFormat("Module context '{0}' failed to initialize: {1}", contract.FullName, error);
                }
            }
        }
    }
}
