/*
 * Hosts the interactive command console: it sets up a Console trace source and logger, then reads
 * lines from standard input and hands them to Commander until input ends or quit is typed.
 */
using DRANOZA.Alvirex.Library.Commands;
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace DRANOZA.Alvirex.Library.Services
{
    public class ConsoleService : IConsoleService
    {
        public const string CONSOLE_TRACE_SOURCE = "Console";
        Commander commander;
        ConsoleTraceListener m_Listener;
        ILogger logger;
        int _TraceLevel;
        public int TraceLevel { get => _TraceLevel; set => _TraceLevel = value; }
        public void Main(string[] args)
        {
            MainConsoleLoop("");
        }
        public ConsoleService()
        {
            this.TraceLevel = 5;
            // Trace level 5 is used for both the listener and the native trace source; if the
            // listener is not active, logging falls back to the console logger.
            m_Listener = new ConsoleTraceListener(ConsoleService.CONSOLE_TRACE_SOURCE, this.TraceLevel);
            if (!m_Listener.IsActive)
            {
                Logger.UseConsoleLogger = true;
            }
            GlobalInsance.Default.NativeLibraryServices.ConfigureTraceSource(ConsoleService.CONSOLE_TRACE_SOURCE, true, this.TraceLevel, false);

            logger = Logger.GetLogger(ConsoleService.CONSOLE_TRACE_SOURCE);
            commander = new Commander();
            commander.Logger = logger;
        }
        void MainConsoleLoop(string cmd)
        {
            while (true)
            {
                if (!string.IsNullOrEmpty(cmd))
                    commander.Execute(cmd);

                // Emits the '?' prompt before each read; a line ending in '?' is what
                // ConsoleController treats as the end of a response.
                logger.Talk("", "?");
                cmd = Console.ReadLine();
                // Null means standard input closed; the quit match is case-sensitive, so other
                // casings reach Commander.
                if (cmd == null || string.Compare(cmd, "quit", false) == 0)
                    break;

            }
            logger.Talk("", "Quting...");
            GlobalInsance.Default.NativeLibraryServices.StopIPC();
            // Ends in '?', so a waiting ConsoleController sees the shutdown as a completed
            // response.
            Console.WriteLine("q?");
            logger.Talk("", "??");
        }



    }
}
