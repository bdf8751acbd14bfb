/*
 * Wraps an event log entry and splits its message into level, process name, process id, logger
 * name and text. Parse does the work on first access to any parsed property and keeps the result
 * in a private Model, so later reads reuse it. Time reads the entry's generated time directly and
 * does not parse.
 */
using System;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Logging
{
  internal class LogEntry : ILogEntry
  {
    private LogEntry.Model model;
    private EventLogEntry c;

    public EventLogEntry Entry
    {
      get => this.c;
      private set => this.c = value;
    }

    private LogEntry.Model Parse()
    {
      if (this.model == null)
      {
        this.model = new LogEntry.Model();
        // EventID is cast straight to LogLevel.
        this.model.Level = (LogLevel) this.Entry.EventID;
        if (this.Entry != null && this.Entry.Message != (string) null)
        {
          // Example: "[Svc(1234)]App.Log -> done" gives Process "svc", ProcessId 1234, LoggerName
          // "App.Log" and Message "done". The header is only the text before the first space.
          int length = this.Entry.Message.IndexOf(" ");
          if (length > 0)
          {
            string text1 = this.Entry.Message.Substring(0, length);
            this.model.LoggerName = text1;
            int startIndex = text1.IndexOf("]");
            if (startIndex > 0)
            {
              string str = text1.Substring(0, startIndex);
              int num1 = str.IndexOf("(");
              int num2 = str.IndexOf(")");
              if (num1 > 0 && num2 > num1)
              {
                string text2 = str.Substring(num1 + 1, num2 - num1 - 1);
                this.model.tmp = text2;
                int result;
                // If the id is not numeric, ProcessId stays 0.
                int.TryParse(text2, out result);
                this.model.ProcessId = result;
              }
              // Without "(" the process keeps the leading "[" because the whole bracket prefix is
              // used.
              this.model.Process = num1 > 0 ? str.Substring(1, num1 - 1).ToLowerInvariant() : str;
              this.model.LoggerName = text1.Substring(startIndex + 1, text1.Length - startIndex - 1);
            }
            // If the first space is at index 0 or missing, the whole message is kept as the text
            // instead of being split.
            this.model.Message = this.Entry.Message.Substring(length, this.Entry.Message.Length - length);
          }
          else
            this.model.Message = this.Entry.Message;
          this.model.Message = this.model.Message.Trim();
          // After trimming, a leading "->" marker is removed from the text.
          if (this.model.Message.StartsWith("->"))
            this.model.Message = this.model.Message.Substring(2, this.model.Message.Length - 2);
        }
      }
      return this.model;
    }

    public string Message => this.Parse().Message;

    public LogLevel Level => this.Parse().Level;

    public string Process => this.Parse().Process;

    public int ProcessId => this.Parse().ProcessId;

    public string LoggerName => this.Parse().LoggerName;

    internal LogEntry(EventLogEntry entry) => this.Entry = entry;

    public DateTime Time => this.Entry.TimeGenerated;

    private class Model
    {
      public string Message;
      public string Process;
      public int ProcessId;
      public string LoggerName;
      public LogLevel Level;
            public string tmp;
        }
  }
}
