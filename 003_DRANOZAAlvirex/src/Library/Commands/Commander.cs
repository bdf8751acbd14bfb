/*
 * Parses a command line into named arguments and runs the matching Command from its registry.
 * Execute records the line, fills args through Parse, takes the first parsed key as the command
 * name, looks it up and calls Command.Execute with itself. The command then reads its options back
 * through GetStringArg and the integer getters. Errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.Library.Commands
{
    public class Commander
    {
        ILogger m_Logger;
        /// <summary>
        /// Created on first read as the "Console" logger, unless a logger was assigned first.
        /// </summary>
        public ILogger Logger
        {
            get
            {
                if (m_Logger == null)
                    m_Logger = DRANOZA.Alvirex.Library.Logger.GetLogger("Console");
                return m_Logger;
            }
            set
            {
                m_Logger = value;
            }
        }

        public Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        List<string> History = new List<string>();
        public bool TraceOn = true;
        public bool TalkOn = true;
        public bool Silent = false;
        public AllCommands m_AllCommands;
        public int ProcessID = 0;
        public int ProcessWindowHandle;
        public string TheCommand = "";

        public Commander()
        {
            m_AllCommands = DRANOZA.Alvirex.Library.Commands.AllCommands.GetAllCommands();
        }

        /// <summary>
        /// Splits the line on " /", then splits each piece at its first space or '='. For example,
        /// "notepad /silent /Xpos=10" gives NOTEPAD=null, SILENT=null and XPOS="10". A repeated
        /// name, such as "/x=1 /x=2", makes args.Add throw.
        /// </summary>
        bool Parse(string cmd)
        {
            //"notepad /silent /Xpos=10 /Ypos=20 /W=10 /H=30"
            string[] parameters = cmd.Split(new string[] { " /" }, StringSplitOptions.None);

            args.Clear();
            foreach (var param in parameters)
            {
                var info = param.Split(new string[] { " ", "=" }, 2, StringSplitOptions.None);
                if (info.Length == 1)
                    args.Add(info[0].Trim().ToUpper(), null);
                else
                    args.Add(info[0].Trim().ToUpper(), info[1].Trim());
            }

            return true;
        }



        public bool Help()
        {
            Logger.Talk("", "Help ");

            return true;
        }

        /// <summary>
        /// Returns string.Empty both for a missing name and for a name given without a value.
        /// </summary>
        public string GetStringArg(string name)
        {
            if (args.ContainsKey(name))
            {
                if (String.IsNullOrEmpty(args[name]))
                    return string.Empty;
                else
                    return args[name];
            }
            return string.Empty;
        }

        /// <summary>
        /// A missing or unparsable value gives 0, because TryParse sets res to 0 on failure; for
        /// example, "/W=abc" gives 0.
        /// </summary>
        public Int64 GetIntArgs(string name)
        {
            var str = GetStringArg(name);
            Int64 res = 0;
            Int64.TryParse(str, out res);
            return res;
        }

        /// <summary>
        /// Works like GetIntArgs but for UInt64, so a negative value such as "/W=-5" also gives 0.
        /// </summary>
        public UInt64 GetIntArgs1(string name)
        {
            var str = GetStringArg(name);
            UInt64 res = 0;
            UInt64.TryParse(str, out res);
            return res;
        }



        public bool Execute(string cmd)
        {
            return this.Execute(cmd, 0);
        }
        public bool Execute(string cmd, int iProcessID)
        {
            bool res = true;
            History.Add(cmd);
            ProcessID = iProcessID;
            TheCommand = cmd;
            try
            {
                if (!(Parse(cmd) && args.Count >= 1))
                    throw new Exception("Syntax Error!");

                var theCommand = args.GetEnumerator();
                theCommand.MoveNext();
                string str = theCommand.Current.Key;

                // An empty line parses to a single empty key, which matches no command, so it is
                // logged as "No such command."
                Command command = m_AllCommands.FindCommand(str);
                if (command == null)
                {
                    throw new Exception("No such command. " );
                }
                else
                {
                    command.commander = this;
                    command.Execute(this);
                }

            }
            catch (Exception e)
            {
                // Exceptions from parsing, from the lookup or from the command itself, including
                // rethrown ones, end here, and res stays true.
                this.Logger.Error("", "Error {0} ", e.Message);
            }
            finally
            {

            }
            this.Logger.Talk("", "" );
            return res;
        }
    }
}
