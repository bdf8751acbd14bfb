/*
 * Entry point that sets up the console or a UI launch, configures the shared library instance,
 * then picks a path from the command-line arguments. With arguments, the joined command line is
 * executed and then either an interactive console starts or the process exits. With no arguments,
 * the module UI is launched and the process exits. The console path prints log entries from this
 * and other processes and stops on "quit".
 */
using System;
using System.Windows.Forms;
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.Controls;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Extensions;
using DRANOZA.Alvirex.Library.Test;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.IPCExchange;

namespace DRANOZA.Alvirex.CRM2016.Console
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The arguments are joined with single spaces and trimmed, so the arguments `sync` and
            // `all` become "sync all".
            string cmdLine = "";
            GN_Alvirex_Crm2016.Initialize_Microsoft_Xrm_Sdk_AssemblyResolver();
            if (args != null && args.Length > 0)
            {
                foreach (var item in args)
                    cmdLine += item + " ";
                cmdLine = cmdLine.Trim();
                // This check ignores case, so "Quiet" or "QUIET" also skips creating a console
                // window here.
                if (!cmdLine.ToLowerInvariant().Contains("quiet"))
                    UtilityExtensions.AllocateConstole();
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Failures while copying files in the development environment are swallowed, so
            // startup carries on without them.
            try
            {
                if (TestUtils.IsDevEnvironment())                
                    TestUtils.CopyFromPublicFolder("output", new[] { "parnian32.dll", "parnian64.dll", "DRANOZA.Parnian.BeldeTo.CRM2019.dll", "DRANOZA.Parnian.BeldeTo.Crm2016.dll" });
            }
            catch { }
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            GlobalInsance.Default.LibraryServices.NativeLibraryService.RepairNativeLibrary(false);

            // A non-interactive session is treated as a service, which sets both the application
            // name and the mode below.
            var isService = !System.Environment.UserInteractive;
           
            
            GNLibInstance<GNLib20>.Initialize(false,  x=> {
                x.ApplicationName = isService ? "ParnianService" : "ParnianUI";
                x.Parnian().Mode = isService ? ApplicationModes.ParnianService : ApplicationModes.ParnianDesktop;
                x.Parnian().NativeLibraryInitialization = ParnianModuleConfiguration.NativeLibraryInitializationOptions.None;
                x.Parnian().IPCRole = IPCRole.Client;
                x.Parnian().EnableParnianLog = false;
                x.Parnian().EnableParnianNativeLog = false;
            });

            DRANOZA.Alvirex.CRM2016.GN_Alvirex_Crm2016.Crm2016(GlobalContext.Current.Extensions);




            // Everything inside this callback runs through StartUp.Start, and it reads the
            // `cmdLine` captured above.
            StartUp.Start(args, y =>
            {
                var logger = typeof(Program).GetLogger();

                var app = GNLibInstance<GNLib20>.Context.Resolve<ILib20Application>();

                if (args != null && args.Length > 0)
                {
                    // Only the exact text "console" skips execution; "console quiet" is still
                    // passed to ExecuteCommandLine.
                    if (cmdLine != "console")
                    {
                        app.ExecuteCommandLine(cmdLine);
                    }

                    // Unlike the earlier check, this one is case-sensitive, so "Quiet" still
                    // reaches StartConsole, which creates its own console.
                    if (!cmdLine.Contains("quiet"))
                        StartConsole();
                    else
                    {
                        Environment.Exit(0);
                    }

                }
                else
                {
                    // With no arguments, the module is launched with an empty argument and the
                    // process exits with code 0 once Launch returns.
                    var module = DRANOZA.Alvirex.Modules.AlvirexModule.Instance;
                    module.Launch("");
                    System.Environment.Exit(0);

                }
            });
          
        }

        /// <summary>
        /// This handler returns null for every request, so it never supplies an assembly itself.
        /// </summary>
        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return null;

        }



        static void StartConsole()
        {
            UtilityExtensions.AllocateConstole();
            SimpleConfiguration<ParnianModuleConfiguration>.Current.GetNotificationsSettings().DisableAllNotification = true;
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // The "checklicense" command is disabled only if the parser knows it; a null result is
            // skipped.
            var command = GlobalContext.GetService<ICommandParser>().GetCommand(@"checklicense");
            if (command != null)
                command.Disabled = true;




            System.Console.WriteLine ("Parnian for Crm Console Version: '{0}'", typeof(ICrmModuleContext).Assembly.GetFileVersionInfo().FileVersion) ;

            ConsoleProgram.Instance.Start(cfg =>
            {
                cfg.ConsoleLogging = true;
         
                // Only "quit", in any letter case, stops the console and exits; every other
                // command, including null, returns false.
                cfg.HandleCommand = cmd =>
                {
                    if (cmd != null && cmd.ToLowerInvariant() == "quit")
                    {
                        ConsoleProgram.Instance.Stop();
                        System.Environment.Exit(0);
                    }
                    return false;
                };

                cfg.HandleLog = log =>
                {
                    // Entries below DEBUG are reported as handled without being printed.
                    if (log.Level < LogLevel.DEBUG)
                        return true;

                    // Entries from other processes are indented and tagged with that process's
                    // name and id, so they stand out from this process's own output.
                    if (log.ProcessId != currentProcess.Id)
                        System.Console.WriteLine($"\t{log.Level.ToString()} {log.Process}({log.ProcessId}): {log.Message} ");
                    else
                        System.Console.WriteLine($"{log.Level.ToString()} {log.Message}");
                    return true;
                };
            });

        }


    }
}
