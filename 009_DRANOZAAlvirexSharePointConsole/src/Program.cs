/*
 * Sets up WinForms rendering, decides whether the process runs as a service or interactively, and,
 * in a development environment, copies native and SharePoint assemblies before initializing the
 * shared library instance. StartUp.Start then picks a path from the arguments: "buildlangpack"
 * builds a language pack through a saga with an interactive dialogue, any other arguments open an
 * interactive command console, and no arguments launch the SharePoint 2016 module and exit.
 * Initialization must come first because every path resolves services or configuration from the
 * initialized context.
 */
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.Controls;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Extensions;
using DRANOZA.Alvirex.Library.Test;
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using DRANOZA.Alvirex.SharePoint.Localization;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.SharePoint.Console
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // UserInteractive is false when there is no desktop session, so isService drives both
            // the application name and the mode chosen during initialization.
            var isService = !Environment.UserInteractive;
            var argsa = "";
            if (args != null && args.Length > 0)
            {
                IParnianUtils util = null;
                util.AllocateConstole();
                foreach (var x in args)
                {
                    argsa += x + " ";
                }
            }
            try
            {
                if (TestUtils.IsDevEnvironment())
                {
                    // Any exception from the copy is swallowed by the empty catch below, so
                    // startup continues without the copied files.
                    TestUtils.CopyFromPublicFolder("output", new[] {
                        "parnian32.dll",
                        "parnian64.dll",
                        "DRANOZA.Parnian.SharePoint.BeldeTo.dll",
                        "WelveVex.Parnian.SharePoint32.dll",
                        "WelveVex.Parnian.SharePoint64.dll"
                    });
                }
            }
            catch
            {
            }

            // The configuration lambda sets the mode, IPC client role and logging flags before any
            // module is resolved in StartUp.Start.
            GNLibInstance<GNLib20, IGNLibInstance>.Initialize(false, x =>
            {
                x.ApplicationName = isService ? "ParnianService" : "ParnianUI";
                x.Parnian().Mode = isService ? ApplicationModes.IPCService : ApplicationModes.UserInterface;
                x.Parnian().EnableParnianLog = true;
                x.Parnian().NativeLibraryInitialization = ParnianModuleConfiguration.NativeLibraryInitializationOptions.InSeperateProcess;
                x.Parnian().IPCRole = DRANOZA.Alvirex.IPCExchange.IPCRole.Client;
                x.Parnian().EnableParnianLog = false;
                x.Parnian().EnableParnianNativeLog = false;
                x.Parnian().ApplicationStartUpConfiguration.DisplayConsole = true;
            });

            StartUp.Start(args, y =>
            {
                var logger = typeof(Program).GetLogger();
                var app = GNLibInstance<GNLib20, IGNLibInstance>.Context.Resolve<ISharePointModuleApplication>();
                if (args != null && args.Length > 0)
                {
                    // Only the first argument is lowercased, so "BuildLangPack" matches in any
                    // case; any other first argument opens the console.
                    if (args[0].ToLowerInvariant() == "buildlangpack")
                        BuildLangkPack(args);
                    else
                        StartConsole();
                }
                else {
                    var parnianSp = SharePoint2016ParnianModule.Instance;
                    parnianSp.Launch("");
                    // Exit runs once Launch returns, ending the process with code zero.
                    Environment.Exit(0);
                }
            });
        }

        private static void BuildLangkPack(string [] args)
        {
            var app = GNLibInstance<GNLib20, IGNLibInstance>.Context.Resolve<ILocalizationApplication>();
            var options = SimpleConfiguration< LocalizationBuildOptions>.Current;
            // Contains matches a whole argument exactly and case-sensitively, so only "Force2016"
            // switches on this mode.
            if (args.Contains("Force2016"))
            {
                SimpleConfiguration<LocalizationConfiguration>.Current.ForceSharePoint2016 = true;
                // Excludes every file whose invariant name contains "next" in any case, for
                // example "Next.Core.js".
                options.BuildFilter = x => !x.InvariantFileName.ToLowerInvariant().Contains("next");
            }
            options.RootFolder = null;
            options.Recalculate();
            options.BuildAssemblies = true;
            options.BuildContntFiles = true;
            options.BuildNextSPClientJSFiles = true;
            options.BuildJsFiles = true;
            options.BuildResxFiles = true;
            options.OverrideInPlaceTranslation = true;
            options.LangId = 1065;
            options.ApplyUserTranslation = true;
            options.UserTranslationFileName = options.GetDegaultTranslationFileName();

            var saga = app.GetBuildSaga(options);
            saga.Execute(cfg =>
            {
                cfg.UseDefaultInteractiveDialogue();
                // Assigned inside the saga configuration so the callback can reach cfg.Dialogue;
                // it copies each status text and progress value to the dialogue and always returns
                // true.
                options.ProgressCallBack = (a, b) =>
                {
                    cfg.Dialogue.StatusLabel = a;
                    cfg.Dialogue.StatusProgress = b;
                    return true;
                };
            }
            );
        }

        static void StartConsole()
        {
            SimpleConfiguration<ParnianModuleConfiguration>.Current.GetNotificationsSettings().DisableAllNotification = true;
            var currentProcess = Process.GetCurrentProcess();
            var parser = DRANOZA.GlobalContext.GetService<ICommandParser>();
            // Names the parser does not know return null and are dropped before disabling, so a
            // missing command causes no error.
            new[] { "checklicense", "ListActiveProcesses", "ParnianService" }
                .Select(x => parser.GetCommand(x))
                .Where(x => x != null)
                .ToList()
                .ForEach(x => x.Disabled = true);
            // Prints the version of the assembly that defines ISharePointModuleContext.
            System.Console.WriteLine("Parnian for SharePoint Console Version:{0}", typeof(ISharePointModuleContext).Assembly.GetName().Version);
            ConsoleProgram.Instance.Start(cfg =>
            {
                cfg.ConsoleLogging = true;
                cfg.HandleCommand = (cmd) =>
                {
                    // "quit" in any case stops the console and ends the process; every other
                    // command returns false.
                    if (cmd != null && cmd.ToLowerInvariant() == "quit")
                    {
                        ConsoleProgram.Instance.Stop();
                        Environment.Exit(0);
                    }
                    return false;
                };
                cfg.HandleLog = (log) =>
                {
                    // Entries below WARN return true without being printed.
                    if (log.Level < LogLevel.WARN)
                        return true;
                    // Entries from other processes are indented and show the process name and id,
                    // while entries from this process show only level and message.
                    if (log.ProcessId != currentProcess.Id)
                        System.Console.WriteLine("\t{0} {1}({2}): {3} ", log.Level.ToString(), log.Process, log.ProcessId, log.Message);
                    else
                        System.Console.WriteLine("{0} {1}", log.Level.ToString(), log.Message);
                    return true;
                };
            });
        }
    }


}
