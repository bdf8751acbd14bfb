/*
 * Wraps a Windows event log entry and splits its message into level, process name, process id,
 * logger name and text. Each parsed property calls Parse, which fills a private Model on the first
 * call and caches it in the model field, so later reads reuse it. Time reads the entry's
 * generation time directly.
 */
using System;
using DRANOZA.Alvirex.Logging;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Logging
{
    class LogEntry : ILogEntry
    {
        public System.Diagnostics.EventLogEntry Entry { get; private set; }
        

        private LogEntry.Model Parse()
        {
            if (model == null)
            {
                model = new Model();
                // The level is the event id cast to LogLevel.
                model.Level = (LogLevel)Entry.EventID;
                if(Entry!=null && Entry.Message!=null) 
                {
                    // The first space ends the header. For "[Svc(42)]Main started" the header is
                    // "[Svc(42)]Main", giving process "svc", id 42, logger "Main" and message
                    // "started".
                    var indexS = Entry.Message.IndexOf(" ");
                    if (indexS > 0)
                    {
                        var firstLine = Entry.Message.Substring(0, indexS);
                        model.LoggerName = firstLine;
                        var index = firstLine.IndexOf("]");
                        if (index > 0)
                        {
                            var processLine = firstLine.Substring(0, index);
                            var leftBracket = processLine.IndexOf("(");
                            var rightBracket = processLine.IndexOf(")");
                            if (leftBracket > 0 && rightBracket > leftBracket)
                            {
                                var pid = processLine.Substring(leftBracket + 1, rightBracket - leftBracket - 1);
                                model.tmp = pid;
                                int p=0;
                                // Non-numeric text between the brackets leaves ProcessId at 0.
                                int.TryParse(pid, out p);
                                model.ProcessId = p;

                            }
                            // Without "(", the process is the whole text before "]", including its
                            // leading "[".
                            model.Process = leftBracket > 0 ? processLine.Substring(1,leftBracket-1).ToLowerInvariant() : processLine;


                            model.LoggerName = firstLine.Substring(index + 1, firstLine.Length - index - 1);
                        }

                        // The message keeps its leading space here; the Trim below removes it.
                        model.Message = Entry.Message.Substring(indexS, Entry.Message.Length - indexS);
                    }
                    else
                    {
                        // When there is no space, or the message starts with one, the whole
                        // message is kept and no header fields are set.
                        model.Message = Entry.Message;
                    }
                    model.Message = model.Message.Trim();
                    // A leading "->" is removed after trimming, but whatever follows it is not
                    // trimmed again.
                    if (model.Message.StartsWith("->"))
                    {
                        model.Message = model.Message.Substring(2,model.Message.Length-2);
                    }
                }
            }
            return model;

        }

        public String Message
        {
            get
            {
                return Parse().Message;
            }
        }
        public LogLevel Level
        {
            get
            {
                return Parse().Level;
            }
        }

        public String Process
        {

            get
            {
                return Parse().Process;
            }
        }
        public int ProcessId
        {
            get {
                return Parse().ProcessId;
            }
        }
        public String LoggerName
        {
            get
            {
                return Parse().LoggerName;
            }
        }

        private class Model
        {
            public string Message;
            public string Process;

            public int ProcessId;
            public string LoggerName;
            public LogLevel Level;

            /// <summary>
            /// Holds the raw text found between the brackets.
            /// </summary>
            public string tmp;
        }
        /// <summary>
        /// Stays null until the first parsed property is read.
        /// </summary>
        private Model model;

        internal LogEntry(EventLogEntry entry)
        {
            Entry = entry;            
        }

        public DateTime Time
        {
            get
            {
                return Entry.TimeGenerated;
            }
        }
    }
}
