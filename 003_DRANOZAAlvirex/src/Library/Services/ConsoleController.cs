/*
 * Starts a console program as a child process and drives it through a line-based request and
 * response exchange: commands go to its standard input, and output lines are collected until a
 * line ending in '?' marks the response as complete. Output is read asynchronously by
 * OutputDataReceived, which fills m_ReceiveBuffer and sets m_Completed; WaitForResponse polls that
 * flag while pumping Windows Forms messages. Start must succeed with a hidden window before
 * SendCommand is used, since only then is standard input redirected; Quit and the finalizer end
 * the process.
 */
using System;
using System.IO;
using System.Timers;
using System.Diagnostics;
using DRANOZA.Alvirex.Library;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library.Services;
namespace DRANOZA.Alvirex.Library.Services
{
    public class ConsoleController
    {
        Process m_Process;
        StreamWriter stdin;
        StreamReader stdout, stderr;

        /// <summary>
        /// Output lines of the current response, each followed by ' \r\n'; SendCommand resets it
        /// before each command.
        /// </summary>
        string m_ReceiveBuffer;
        string m_ErrorBuffer;
        /// <summary>
        /// Set on the output-reading thread when a '?' line arrives and read by WaitForResponse;
        /// cleared just before each command is written.
        /// </summary>
        bool m_Completed;

        public string FileName { get; set; }
        public Process Process
        {
            get
            {
                return m_Process;
            }
        }
        ILogger logger = Logger.GetLogger(typeof(ConsoleController));

        public ConsoleController()
        {
            FileName = "WelveVex.Parnian.Console.Exe";
        }
        public ConsoleController(string fileName)
        {
            this.FileName = fileName;
        }
        /// <summary>
        /// Kills the child if it is still alive when the controller is collected; a null or already
        /// exited process throws, and the error is swallowed.
        /// </summary>
        ~ConsoleController()
        {
            try
            {
                m_Process.Kill();
            }
            catch
            {

            }
        }


        public bool Start()
        {
            // Defaults: profiler not enabled and forced off, hidden window with redirected
            // streams, default argument.
            return Start(false, true, true, null);
        }
        public bool Start(bool EnableProfiler, bool DisableProfiler, bool HiddenWindow, string args = null)
        {
            var res = false;
            var Caller = typeof(ConsoleController).Name + ".Start";
            try
            {
                logger.Start(Caller, "");

                m_Process = new Process();
                // A hidden window turns shell execution off, which both stream redirection and
                // EnvironmentVariables require.
                m_Process.StartInfo.UseShellExecute = !HiddenWindow;

                if (HiddenWindow)
                {
                    m_Process.StartInfo.RedirectStandardInput = HiddenWindow;
                    m_Process.StartInfo.RedirectStandardOutput = HiddenWindow;
                    m_Process.StartInfo.RedirectStandardError = HiddenWindow;
                }

                m_Process.StartInfo.FileName = FileName;
                // Null or empty args fall back to the TestConsole argument.
                m_Process.StartInfo.Arguments = String.IsNullOrEmpty(args) ? "TestConsole" : args;
                if (HiddenWindow)
                    m_Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                if (!m_Process.StartInfo.UseShellExecute && EnableProfiler)
                {
                    m_Process.StartInfo.EnvironmentVariables["COR_ENABLE_PROFILING"] = "1";
                    m_Process.StartInfo.EnvironmentVariables["COR_PROFILER"] = "{18884ADE-B15B-4af8-BE6C-FE5117BA4B32}";
                    m_Process.StartInfo.EnvironmentVariables["COMPLUS_ProfAPI_ProfilerCompatibilitySetting"] = "EnableV2Profiler";
                }
                // Runs after the enable block, so passing both flags leaves COR_ENABLE_PROFILING
                // at 0 while the other two variables stay set.
                if (!m_Process.StartInfo.UseShellExecute && DisableProfiler)
                {
                    m_Process.StartInfo.EnvironmentVariables["COR_ENABLE_PROFILING"] = "0";
                }

                m_Process.Start();


                if (HiddenWindow)
                {
                    // Handlers are attached before the asynchronous reads begin, so no early line,
                    // such as the first prompt, is lost.
                    m_Process.OutputDataReceived += new DataReceivedEventHandler(OutputDataReceived);
                    m_Process.ErrorDataReceived += new DataReceivedEventHandler(ErrorDataReceived);

                    m_Process.BeginErrorReadLine();
                    m_Process.BeginOutputReadLine();
                    // Waits up to 6 seconds for the console's first '?' prompt; a timeout is not
                    // treated as an error here.
                    WaitForResponse(6000);
                }
                // True when the child is still running after startup; a child that exits at once
                // gives false rather than an exception.
                res = !m_Process.HasExited;
            }
            catch (Exception exc)
            {
                logger.ReturnsWithError(Caller, "{0}", exc.Message);
                throw;
            }
            logger.Returns(res, Caller, "");
            return res;

        }

        private void ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            logger.Error("", "Error:{0}", e.Data);
        }

        private void OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Null data at end of stream and blank lines are ignored. A line ending in '?' is a
            // prompt: it completes the response and is not stored. For example, lines 'ok' then
            // 'done?' leave the buffer as 'ok \r\n' and m_Completed true.
            if (e != null && !String.IsNullOrEmpty(e.Data))
            {

                if (e.Data.EndsWith("?"))
                    m_Completed = true;
                else
                    m_ReceiveBuffer += String.Format("{0} \r\n", e.Data);
            }

        }

        public bool Quit()
        {
            var res = false;
            var Caller = typeof(ConsoleController).Name + ".Quit";
            try
            {

                logger.Start(Caller, "");

                try
                {
                    if (m_Process != null)
                    {
                        // Only a redirected console can receive the quit command; otherwise the
                        // process is just checked and killed.
                        if (m_Process.StartInfo.RedirectStandardInput)
                        {
                            SendCommand("quit");
                            m_Process.OutputDataReceived -= OutputDataReceived;
                            m_Process.ErrorDataReceived -= ErrorDataReceived;
                        }
                        // True only if the child exited on its own by this point; any error in
                        // this block is swallowed, so Quit does not throw for a dead or broken
                        // process.
                        res = m_Process.HasExited;
                        if (!m_Process.HasExited)
                            m_Process.Kill();
                    }
                }
                catch
                {

                }
            }
            catch (Exception exc)
            {
                logger.ReturnsWithError(Caller, "{0}", exc.Message);
                throw;
            }
            logger.Returns(res, Caller, "");
            return res;
        }
        void WaitForResponse(int TimeOut)
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            // Busy loop without sleeping that ends on completion, on timeout in milliseconds, or
            // on child exit; DoEvents keeps a calling UI thread processing messages.
            while (!m_Completed && s.ElapsedMilliseconds < TimeOut && !m_Process.HasExited)
            {
                Application.DoEvents();
            }

        }
        public bool SendCommand(string command, int TimeOut = 3000)
        {
            string s;
            return SendCommand(command, out s, TimeOut);
        }
        public bool SendCommand(string command, out string ResultString, int TimeOut = 3000)
        {
            var res = false;
            ResultString = "";
            var Caller = typeof(ConsoleController).Name + ".SendCommand";
            try
            {
                logger.Start(Caller, "Command:{0}", command);

                // Waits up to 3 seconds for a pending prompt from the previous command, so that
                // prompt is not taken as this command's reply.
                WaitForResponse(3000);


                // Flag and buffer are reset before writing, so only output produced after the
                // command counts.
                m_Completed = false;
                m_ReceiveBuffer = "";
                m_ErrorBuffer = "";
                logger.Debug(Caller, "Writing command to console standard input");
                m_Process.StandardInput.WriteLine(command);

                logger.Debug(Caller, "Waiting for response. TimeOut:{0} milliseconds", TimeOut);
                // Case-insensitive exact match against *quit*; a match returns true at once
                // without waiting for a reply.
                if (string.Compare(command, "*quit*", true) == 0)
                {
                    res = true;
                }
                else
                {
                    WaitForResponse(TimeOut);

                    logger.Debug(Caller, "Response received. Complete Status:{0}", m_Completed);

                    // False on timeout or child exit, in which case ResultString still holds
                    // whatever lines arrived.
                    res = m_Completed;
                    ResultString = this.m_ReceiveBuffer.ToString();
                }
            }

            catch (Exception exc)
            {
                logger.ReturnsWithError(Caller, "{0}", exc.Message);
                throw;
            }
            logger.Returns(res, Caller, "");
            return res;
        }


    }
}
