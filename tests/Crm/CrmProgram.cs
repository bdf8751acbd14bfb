using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.CRM2016;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>
    /// The CRM console's start (004 Program.Main) over the example CRM layout
    /// (stubs/CrmServer/crm-layout.sh): started once, then commands run as typed at the console.
    /// </summary>
    static class CrmProgram
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "crm-tests-" + Process.GetCurrentProcess().Id);
        static ILib20Application app;
        static readonly object sync = new object();

        static string FindLayoutScript()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var script = Path.Combine(dir.FullName, "stubs", "CrmServer", "crm-layout.sh");
                if (File.Exists(script)) return script;
            }
            throw new FileNotFoundException("stubs/CrmServer/crm-layout.sh");
        }

        static void Start()
        {
            var p = Process.Start(new ProcessStartInfo("bash", string.Format("\"{0}\" \"{1}\" testorg", FindLayoutScript(), Root)) { UseShellExecute = false });
            p.WaitForExit();
            GN_Alvirex_Crm2016.Initialize_Microsoft_Xrm_Sdk_AssemblyResolver();
            GNLibInstance<GNLib20>.Initialize(false, x =>
            {
                x.ApplicationName = "ParnianUI";
                x.Parnian().NativeLibraryInitialization = ParnianModuleConfiguration.NativeLibraryInitializationOptions.None;
                x.Parnian().EnableParnianLog = false;
                x.Parnian().EnableParnianNativeLog = false;
            });
            GN_Alvirex_Crm2016.Crm2016(GlobalContext.Current.Extensions);
            app = GNLibInstance<GNLib20>.Context.Resolve<ILib20Application>();
            SeeOnlyTheConsolesAssemblies(GlobalContext.GetService<ICommandParser>());
        }

        /// <summary>
        /// The CRM console loads only the CRM module and what it references; this test process has
        /// loaded every part, and the parser keeps the first [Command] of a name (P6's Status,
        /// SharePoint's Commit/RollBack/Verify). The other assemblies are marked as already scanned.
        /// </summary>
        static void SeeOnlyTheConsolesAssemblies(ICommandParser parser)
        {
            var console = new HashSet<string>();
            var pending = new Stack<AssemblyName>(new[] { typeof(GN_Alvirex_Crm2016).Assembly.GetName() });
            while (pending.Count > 0)
            {
                var name = pending.Pop();
                if (!console.Add(name.Name)) continue;
                var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == name.Name);
                if (loaded != null) foreach (var r in loaded.GetReferencedAssemblies()) pending.Push(r);
            }
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var scanned = (HashSet<Assembly>)parser.GetType().GetField("_scanned", flags).GetValue(parser);
            var commands = (IDictionary)parser.GetType().GetField("_commands", flags).GetValue(parser);
            lock (commands)
            {
                commands.Clear();
                scanned.Clear();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x => !console.Contains(x.GetName().Name)))
                    scanned.Add(assembly);
            }
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public static string Execute(string commandLine)
        {
            lock (sync)
            {
                if (app == null) Start();
                var console = Console.Out;
                var output = new StringWriter();
                Console.SetOut(output);
                try { app.ExecuteCommandLine(commandLine); }
                finally { Console.SetOut(console); }
                return output.ToString();
            }
        }

        public static string Web(string relative)
        {
            return Path.Combine(Root, "CRMWeb", relative);
        }
    }
}
