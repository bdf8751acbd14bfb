using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.DI;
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
            var parser = new ConsoleParser(GlobalContext.GetService<ICommandParser>());
            ((IServiceContext)GNLibInstance.Context).Registrar.Register<ICommandParser, ConsoleParser>(DependencyLifetime.Transient, configure: cfg => cfg.Factory = ctx => parser);
            app = GNLibInstance<GNLib20>.Context.Resolve<ILib20Application>();
        }

        /// <summary>
        /// The parser as the CRM console has it: the console loads only the CRM module, while this
        /// test process has loaded every part, and the parser keeps the first [Command] of a name
        /// (P6's Status, SharePoint's Commit/RollBack/Verify). A name that another module's class
        /// holds is answered with the CRM module's class of that name.
        /// </summary>
        class ConsoleParser : ICommandParser
        {
            readonly ICommandParser parser;
            readonly Dictionary<string, Type> crm = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

            public ConsoleParser(ICommandParser parser)
            {
                this.parser = parser;
                foreach (var type in typeof(GN_Alvirex_Crm2016).Assembly.GetTypes())
                {
                    var command = type.GetCustomAttributes(typeof(CommandAttribute), false).OfType<CommandAttribute>().FirstOrDefault();
                    if (command != null)
                        crm[!string.IsNullOrEmpty(command.Type) ? command.Type : type.Name.Replace("Command", "")] = type;
                }
            }

            class Definition : ICommandDefinition
            {
                public string Name { get; set; }
                public string ShortText { get; set; }
                public string Help { get; set; }
                public Type Type { get; set; }
                public bool Disabled { get; set; }
            }

            public ICommandDefinition GetCommand(string name)
            {
                var found = parser.GetCommand(name);
                Type own;
                return found != null && found.Type.Assembly != typeof(GN_Alvirex_Crm2016).Assembly && crm.TryGetValue(found.Name, out own)
                    ? new Definition { Name = found.Name, ShortText = found.ShortText, Help = found.Help, Type = own }
                    : found;
            }

            public IList<ICommandDefinition> GetCommands() { return parser.GetCommands(); }
            public IParsedCommandLine Parse(string commandLine) { return parser.Parse(commandLine); }
            public object CreateMessage(ICommandDefinition command, IParsedCommandLine commandLine, out string error) { return parser.CreateMessage(command, commandLine, out error); }
            public string GetHelp() { return parser.GetHelp(); }
            public string GetUsage(ICommandDefinition command) { return parser.GetUsage(command); }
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
