/*
 * Runs a console read loop on its own thread and can print log-pool entries to the console. Start
 * stores the config, hooks Pool_OnLog into the log manager's pool when ConsoleLogging is set, and
 * then starts Readline. Readline hands each line to CallBack, else to HandleCommand, else to
 * ExecuteCommandLine through SyncInvoke; "quit" or end of input ends the loop. Stop unhooks the
 * pool and sets the shared stop flag that Readline checks between lines.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.Asynch;

namespace DRANOZA.Alvirex.Controls
{
    public class ConsoleProgram
    {
        /// <summary>
        /// Shared instance; Start may also be called on any new instance, and each instance keeps
        /// its own config and stop flag.
        /// </summary>
        public static ConsoleProgram Instance = new ConsoleProgram();
        public static ILogger logger = GNExtensions.GetLogger(typeof(ConsoleProgram));
        public class ConsoleProgramConfig
        {

            public Action<string> CallBack { get; set; }
            public bool ConsoleLogging { get; set; }
            /// <summary>
            /// Sees each line first; true means handled, false leaves it to ExecuteCommandLine.
            /// </summary>
            public Func<string, bool> HandleCommand { get; set; }
            /// <summary>
            /// Sees each log entry first; true means consumed, false prints it as usual.
            /// </summary>
            public Func<ILogEntry, bool> HandleLog { get; set; }
            public ConsoleProgramConfig()
            {
                this.ConsoleLogging = true;
            }

        }
        ConsoleProgramConfig config;
        /// <summary>
        /// Builds a config with its defaults (ConsoleLogging on), lets the caller adjust it, then
        /// starts; a null action starts with the defaults.
        /// </summary>
        public void Start(Action<ConsoleProgramConfig> config)
        {
            var cfg = new ConsoleProgramConfig();
            if (config != null)
                config(cfg);
            this.Start(cfg);
        }
        public void Start(ConsoleProgramConfig config)
        {
            this.config = config;
            // Cleared so that a loop ended by an earlier Stop or "quit" runs again.
            this.stop = false;
            if (this.config.ConsoleLogging)
            {
                DRANOZA.Alvirex.Net20.GNLib20.GetLogManager().Pool.Start();
                DRANOZA.Alvirex.Net20.GNLib20.GetLogManager().Pool.OnLog += new OnLog(Pool_OnLog);
            }
            // A new Thread is a foreground thread by default, so the process stays alive while
            // this loop runs.
            Thread thr = new Thread(Readline);
            thr.Start();
        }

        void Pool_OnLog(ILogEntry log)
        {
            // When HandleLog returns true, nothing is printed to the console for that entry.
            if (config.HandleLog != null && config.HandleLog(log))
                return;
            Console.WriteLine("{0} ({1}): \r\n {2}", log.Process, log.ProcessId, log.Message);
        }

        /// <summary>
        /// Readline is usually blocked in Console.ReadLine, so the flag takes effect only after the
        /// next line or end of input arrives.
        /// </summary>
        public void Stop()
        {
            DRANOZA.Alvirex.Net20.GNLib20.GetLogManager().Pool.OnLog -= Pool_OnLog;
            DRANOZA.Alvirex.Net20.GNLib20.GetLogManager().Pool.Stop();
            stop = true;
        }
        /// <summary>
        /// Queues the action.
        /// </summary>
        /// <param name="action">The action.</param>
        IAsyncResultEx QueueAction(System.Action action, int after = 0)
        {
            return SyncInvoke.BeginInvoke(action);
        }
        bool stop = false;


        private void Readline()
        {


            while (!stop)
            {
                try
                {
                    
                    string str = Console.ReadLine();
                    // End of input ends the loop as "quit" does; ReadLine keeps returning null.
                    if (str == null)
                    {
                        stop = true;
                        break;
                    }
                    // With a CallBack set, every line goes to it, including "quit", and
                    // the built-in handling is skipped.
                    if (config.CallBack != null)
                    {
                        config.CallBack(str);
                    }
                    else if (config.HandleCommand == null || !config.HandleCommand(str))
                    {
                        if (!String.IsNullOrEmpty(str))
                        {
                            // The comparison runs after ToLowerInvariant, so "Quit" and "QUIT"
                            // also stop the loop without being executed; " quit" with a leading
                            // space does not match.
                            stop=( str !=null ? str.ToLowerInvariant() == "quit" : false);
                            if (!stop)
                            {
                                // The next line is read once this command has finished.
                                QueueAction(() =>
                                {
                                    DRANOZA.Alvirex.Net20.GN_Library_Net20.GetLibraryNet20(GlobalContext.Current.Extensions).ApplicationServices.ExecuteCommandLine(str);
                                }).Wait<object>(-1);
                            }
                        }
                    }

                }
                catch (Exception exc)
                {
                    // Only the message is logged and the loop goes on, so a failing handler or
                    // command does not end reading.
                    logger.ErrorFormat("An error occured: {0}", exc.Message);
                }
            }
        }
    }
}
