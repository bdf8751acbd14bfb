/*
 * Writes log messages to a Windows event log, with a level for each source kept in an XML
 * configuration file. LoggerConfig loads that file once, adds a Section with a Level property for
 * each trace source, and saves it back. Configure then registers each listed name as an event
 * source, keeps the EvTraceSource wrappers in a static dictionary and picks the one named Alvirex
 * as the default. GetLogger hands out EVLogger objects bound to a named source or that default,
 * and every write passes through EvTraceSource.WriteLog. All manager state is static and shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Configuration;
using System.Xml;
using System.Threading;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using DRANOZA.Alvirex.BeldeTo;

namespace DRANOZA.Alvirex.Logging
{ 
    public class EVLogManager : ILogManager
    {
        #region Event Ids and sources

        const string AlvirexNativeSourceName = "Alvirex.Native";
        const string AlvirexLibrarySourceName = "Alvirex.Library";
        public const string BeldeToSourceName = "Alvirex.BeldeTo";
        /// <summary>
        /// ConfigurationFileName swaps the %APPDATA% token for the machine-wide
        /// CommonApplicationData folder rather than expanding the environment variable.
        /// </summary>
        const string AlvirexConfigPath = @"%APPDATA%\\Alvirex7\\Alvirex.cfg";
        /// <summary>
        /// Fallback source for names that are not configured; null until Configure finds the
        /// DefualtSourceName entry.
        /// </summary>
        static EvTraceSource AlvirexTraceSource ;
        static EvTraceSource AlvirexLibraryTraceSource ;        
        /// <summary>
        /// Filled by Configure and keyed with the default, case-sensitive comparer, so lookups must
        /// match the configured Name exactly, unlike LoggerConfig.GetTraceSource, which ignores
        /// case.
        /// </summary>
        static Dictionary<string, EvTraceSource> _TraceSources;
        /// <summary>
        /// The configuration applied by the last resetting Configure; SetLevel saves through it, so
        /// it is null until Configure has run.
        /// </summary>
        static LoggerConfig _config = null;
        static string[] DefaultEventSources = new string[]
        {
          AlvirexLibrarySourceName,
          AlvirexNativeSourceName
        };

        #endregion

        public EVLogManager() { }

        #region utils

        /// <summary>
        /// Public and writable, but LogName below copies its value during type initialisation.
        /// Reassigning it later changes which source Configure requires as the default without
        /// changing LogName.
        /// </summary>
        public static string DefualtSourceName = "Alvirex";
        static string LogName = DefualtSourceName;
        static string LogMachine = ".";

        public class EVLoggerUtils
        {
            /// <summary>
            /// ERROR maps to a Warning entry; only CRITICAL, FATAL and EMERGENCY produce Error
            /// entries, and every other level is written as Information.
            /// </summary>
            public static EventLogEntryType LogLevelToLogType(LogLevel level)
            {
                switch (level)
                {
                    case LogLevel.CRITICAL:
                    case LogLevel.FATAL:
                    case LogLevel.EMERGENCY:
                        return EventLogEntryType.Error;
                    case LogLevel.WARN:
                    case LogLevel.ERROR:
                        return EventLogEntryType.Warning;
                    default:
                        return EventLogEntryType.Information;
                }
            }

            /// <summary>
            /// The event id is the level's numeric value, so all entries of one level share an id;
            /// the category is always 0.
            /// </summary>
            public static int GetLogIdFromLevel(LogLevel level)
            {
                return (int)level;

            }
            public static short GetLogCategoryFromLevel(LogLevel level)
            {
                return 0;
            }

        }

        #endregion

        #region Configuration : provides configuration to sources

        /// <summary>
        /// These shortcuts reset by default and apply the shared LoggerConfig.Default, so calling
        /// them rebuilds the dictionary. The callback overload lets a caller edit that shared
        /// object, such as its MachineName, before it is applied.
        /// </summary>
        public static void Configure(bool reset = true)
        {
            Configure(LoggerConfig.Default, reset);
        }

        public static void Configure(Action<LoggerConfig> confiure, bool reset = true)
        {
            LoggerConfig defaultConfig = LoggerConfig.Default;
            if (confiure != null)
                confiure(defaultConfig);

            Configure(defaultConfig, reset);
        }

        /// <summary>
        /// With reset false this runs only while the dictionary is still null; later calls return
        /// at once. Saving first writes out the sources the config constructor added, so the file
        /// lists every name that gets registered.
        /// </summary>
        public static void Configure(LoggerConfig config, bool reset = false)
        {
            try
            {
                if (_TraceSources == null || reset)
                {
                    _config = config;
                    _TraceSources = new Dictionary<string, EvTraceSource>();

                    //Create all sources
                    config.Save();
                    var list = config.GetTraceSources();
                    foreach (var source in list)
                    {
                        var name = source.Name;
                        try
                        {
                            // A failure for one name, in the existence check or in creation, is
                            // printed and skipped. That name is then left out of the dictionary
                            // and out of GetLogger's reach.
                            if (!EventLog.SourceExists(name, config.MachineName))
                            {
                                //Create an event source for specified source with name of 'name' and LogName of 
                                //'config.LogName'
                                EventLog.CreateEventSource(new EventSourceCreationData(name, config.LogName) { MachineName = config.MachineName });
                                // Runs once for each newly created source, so the first
                                // configuration on a machine can take three seconds per missing
                                // source.
                                Thread.Sleep(3000); //gives some time
                            }

                            // A second Section with exactly the same name is ignored; the first
                            // one wins.
                            if (!_TraceSources.ContainsKey(name))
                            {
                                _TraceSources.Add(name, source);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("An error occured while trying to configure trace source. Name: {0}, Error: {1}", name, ex.Message);
                        }
                    }

                    AlvirexTraceSource = _TraceSources.ContainsKey(DefualtSourceName) ? _TraceSources[DefualtSourceName] : null;

                    // This exception is caught below and only printed. Because the dictionary was
                    // already assigned, later Configure(false) calls do not retry, and loggers
                    // fall back to a null source that writes nothing.
                    if (AlvirexTraceSource == null)
                        throw new Exception(string.Format("Failed to configure 'Default Event Log'," + 
                            " Name: {0}", DefualtSourceName)); 
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine("An error occured while trying to configure TraceLog. Error :{0}", ex.Message);
            }
        }

        /// <summary>
        /// Reconfigures with reset when nothing got registered, so on a machine where every source
        /// failed, each call repeats the configuration. Returns null for unknown names.
        /// </summary>
        public static EvTraceSource GetTraceSource(string traceSourceName)
        {
            if (_TraceSources == null || _TraceSources.Count == 0)
            {
                Configure(true);
            }

            EvTraceSource source = null;
            _TraceSources.TryGetValue(traceSourceName, out source);
            return source;
        }

        /// <summary>
        /// Configure(false) does nothing after the first call. An empty name selects LogName, and a
        /// name missing from the dictionary falls back to the default source, which may itself be
        /// null.
        /// </summary>
        public static ILogger GetLogger(string typeName, string traceSourceName)
        {
            Configure(false);
            traceSourceName = string.IsNullOrEmpty(traceSourceName) ? LogName : traceSourceName;
            EvTraceSource source = null;
            if (!_TraceSources.TryGetValue(traceSourceName, out source))
            {
                source = AlvirexTraceSource;
            }

            return new EVLogger(source, typeName);

        }

        #endregion

        #region ILogManager Implementations 

        public static ILogger GetLogger(string typeName)
        {
            return GetLogger(typeName, null);
        }

        /// <summary>
        /// Only the short type name is used, so types with the same name in different namespaces
        /// share a logger name. A null type is named ILogger.
        /// </summary>
        public static ILogger GetLogger(Type type, string sourceName)
        {
            if (type == null)
                type = typeof(ILogger);

            string typeName = type.Name;
            return GetLogger(typeName, sourceName);
        }

        /// <summary>
        /// Gives callers an ILogManager object; since every field it relies on is static, all
        /// instances behave alike.
        /// </summary>
        public static EVLogManager Instance = new EVLogManager();

        ILogger ILogManager.GetLogger(Type type)
        {
            return GetLogger(type, null);

        }

        public ILogger InternalGetLogger(Type type)
        {
            throw new NotSupportedException();
        }

        public void SetLevel(LogLevel Level, Type type)
        {
            throw new NotSupportedException();
        }

        public void SetLevel(LogLevel Level)
        {
            SetLevel(Level, DefualtSourceName, true);
        }

        /// <summary>
        /// Reports CRITICAL when no source exists, matching EVLogger's fallback for an unbound
        /// logger.
        /// </summary>
        public LogLevel GetLevel()
        {
            var source = GetTraceSource(DefualtSourceName) ?? AlvirexTraceSource;
            return source == null ? LogLevel.CRITICAL : source.LogLevel;
        }

        /// <summary>
        /// An unknown name falls back to the default source, so a misspelt name changes the
        /// default's level. Any failure, such as a missing default source or a null _config, is
        /// swallowed after whatever part was already applied.
        /// </summary>
        public void SetLevel(LogLevel Level, string name, bool save = false)
        {
            try
            {
                var source = GetTraceSource(name) ?? AlvirexTraceSource;
                source.Level = (int)Level;
                if (save)
                    _config.Save();
            }
            catch { }
        }

        /// <summary>
        /// Null until Configure has found the default source.
        /// </summary>
        public ILogPool Pool
        {
            get { return AlvirexTraceSource; }
        }

        #endregion

        #region Classes

        /// <summary>
        /// Wraps one Section element of the configuration document. Name and Level read and write
        /// that element directly, so wrappers over the same element share its XML. Each wrapper
        /// caches its own LogLevel, though, and changes reach the file only through
        /// LoggerConfig.Save.
        /// </summary>
        public class EvTraceSource : ILogPool
        {
            XmlNode _Node;
            EventLog _EventLog;
            LogLevel? _TraceLevel = null;
            string _CurrentProcessTag;

            public string MachineName { get; private set; }
            public string LogName { get; private set; }

            #region Constructors 

            internal EvTraceSource(XmlNode node)
                : this(node, null, null) { }

            internal EvTraceSource(XmlNode node, string logName, string machineName)
            {
                _Node = node;
                // Sources built from the config use the one-argument constructor, so they always
                // get the default log name and the local machine.
                LogName = string.IsNullOrEmpty(logName) ? EVLogManager.LogName : logName;
                MachineName = string.IsNullOrEmpty(machineName) ? "." : machineName;
            }

            #endregion


            #region  Properties

            public string Name
            {
                get
                {
                    return ((_Node == null || _Node.Attributes["Name"] == null) ? null : _Node.Attributes["Name"].Value);
                }
                set
                {
                    if (_Node != null)
                    {
                        if (_Node.Attributes["Name"] == null)
                            _Node.Attributes.Append(_Node.OwnerDocument.CreateAttribute("Name"));

                        _Node.Attributes["Name"].Value = value;
                    }
                }
            }
            /// <summary>
            /// Because a missing Property element is created here, even reading Level adds a Level
            /// child to a Section that lacked one, which changes what the next Save writes.
            /// </summary>
            XmlNode GetLevelNode()
            {
                XmlNode node = null;
                if (_Node != null)
                {
                    node = _Node.SelectNodes("Property").OfType<XmlNode>().Where(x => x.Attributes["Name"] != null && x.Attributes["Name"].Value == "Level").FirstOrDefault();
                    if (node == null)
                    {
                        node = _Node.OwnerDocument.CreateElement("Property");
                        _Node.AppendChild(node);
                        node.Attributes.Append(_Node.OwnerDocument.CreateAttribute("Name"));
                        node.Attributes["Name"].Value = "Level";

                        node.Attributes.Append(_Node.OwnerDocument.CreateAttribute("Type"));
                        node.Attributes["Type"].Value = "int";

                    }
                }

                return node;
            }
            public int Level
            {
                get
                {
                    var node = GetLevelNode();
                    // Defaults to 6 when there is no Value attribute. int.TryParse sets result to
                    // 0 on failure, so a stored value such as "high" reads as 0, not 6.
                    string valueString = (node == null || node.Attributes["Value"] == null) ? "6" : node.Attributes["Value"].Value;

                    int result = 6;
                    int.TryParse(valueString, out result);
                    return result;
                }
                set
                {
                    var node = GetLevelNode();
                    if (node != null)
                    {
                        if (node.Attributes["Value"] == null)
                        {
                            node.Attributes.Append(node.OwnerDocument.CreateAttribute("Value"));
                        }

                        node.Attributes["Value"].Value = Convert.ToString(value);
                    }

                    // The cache is updated even when there is no node, so LogLevel on this wrapper
                    // reflects the new value at once.
                    _TraceLevel = (LogLevel)value;
                }
            }

            public LogLevel LogLevel
            {
                get
                {
                    // Read from the XML once and then cached. Edits made through another wrapper
                    // of the same Section are not seen here until this wrapper's Level is set.
                    if (!_TraceLevel.HasValue)
                        _TraceLevel = (LogLevel)this.Level;

                    return _TraceLevel.Value;
                }
            }

            #endregion

            public EventLog GetEventLog(bool reset = false)
            {
                if (_EventLog == null || reset)
                {
                    // The log is opened with Name as its source, so entries written here carry
                    // that source name; reset discards the cached instance and opens a new one.
                    _EventLog = new EventLog(LogName, MachineName, Name);
                }

                return _EventLog;
            }



            public void WriteLog(ILogger logger, LogLevel level, string format, params object[] args)
            {
                // Messages below the source's threshold are dropped. With a stored level of 4, a
                // message whose level value is 3 returns here, while 4 and above go on to be
                // written.
                if ((int)level < (int)LogLevel)
                    return;


                var contents = format;
                try
                {
                    // Computed once per source from the lower-cased executable file name and the
                    // process id. If reading the main module throws, the tag stays empty and is
                    // retried on the next write.
                    if (String.IsNullOrEmpty(_CurrentProcessTag))
                    {
                        _CurrentProcessTag = string.Format("[{0}({1})]",
                            Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToLowerInvariant(),
                            Process.GetCurrentProcess().Id);
                    }

                    // For example, a logger named Orders writing "Saved {0}" with 5 produces the
                    // tag followed by "Orders: Saved 5".
                    contents = (_CurrentProcessTag ?? "") + (logger == null ? "" : logger.Name + ": ") + string.Format(format, args);
                }
                catch
                {
                    // On a formatting failure the raw format is still written below. A separate
                    // ERROR entry about the failure is added only once the tag exists, and that
                    // entry also passes through the level filter.
                    if (!String.IsNullOrEmpty(_CurrentProcessTag))
                        WriteLog(logger, LogLevel.ERROR, "Format Error:{0}", format);
                }
                try
                {
                    // Write failures are ignored, so the caller gets no sign that a message was
                    // lost.
                    GetEventLog().WriteEntry(contents, EVLoggerUtils.LogLevelToLogType(level), EVLoggerUtils.GetLogIdFromLevel(level), EVLoggerUtils.GetLogCategoryFromLevel(level));
                }
                catch
                {
                    // capsulate all for stopping crash of applciation for debugging
                }
            }

            /// <summary>
            /// EventLog.Entries covers the whole log, so the list holds entries from every source
            /// in it, not only this one. By default, live notifications are started first.
            /// </summary>
            public IList<ILogEntry> GetLogs(bool start = true)
            {
                if (start) Start();
                return GetEventLog().Entries.OfType<EventLogEntry>().Select(x => (ILogEntry)new LogEntry(x)).ToList();
            }


            public void Start()
            {
                // Checking EnableRaisingEvents keeps repeated Start calls from attaching the
                // handler and the exit hook again.
                if (!GetEventLog().EnableRaisingEvents)
                {
                    GetEventLog().EnableRaisingEvents = true;
                    GetEventLog().EntryWritten += new EntryWrittenEventHandler(EvTraceSource_EntryWritten);
                    // The watched log is closed before the process ends: left to its finalizer, Mono's
                    // file log stops a watcher that may already be gone, and the process dies there.
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => GetEventLog().Dispose();
                }
            }
            /// <summary>
            /// Each entry written to the log, by any source or process, is passed on to OnLog
            /// subscribers.
            /// </summary>
            void EvTraceSource_EntryWritten(object sender, EntryWrittenEventArgs e)
            {
                if (OnLog != null)
                {
                    OnLog(new LogEntry(e.Entry));
                }
            }

            public event OnLog OnLog;
            public void Stop()
            {
                GetEventLog().EnableRaisingEvents = false;
            }
        }

        /// <summary>
        /// Holds the configuration document in memory. The internal constructor adds Section
        /// entries for the default, Native and BeldeTo sources when they are missing; nothing
        /// reaches disk until Save.
        /// </summary>
        public class LoggerConfig
        {
            #region CTOR
            internal LoggerConfig()
            {
                //Defaults
                LogFileName = LogName;
                MachineName = ".";
                //Creates (if not exists) and retrives source
                GetTraceSource(LogName);
                GetTraceSource(AlvirexNativeSourceName);
                GetTraceSource(BeldeToSourceName);
            }
            #endregion

            #region Properties

            XmlDocument _XmlDoc = null;

            public string LogFileName { get; private set; }

            public string MachineName { get; set; }

            public string LogName
            {
                get
                {
                    return "Alvirex";
                }
            }

            /// <summary>
            /// Writes only when the document differs from the file on disk; a missing or unreadable
            /// file compares as empty and is overwritten. Returns false only for failures outside
            /// the inner try blocks, such as creating the directory or writing the file.
            /// </summary>
            public bool Save(string fileName = null)
            {
                try
                {
                    fileName = fileName ?? ConfigurationFileName;
                    var existingDoc = new XmlDataDocument();
                    //If the directory does not exist creates its
                    if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    }

                    //If the director exits but the file cannot be loaded
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            existingDoc.Load(fileName);
                        }
                        catch { }
                    }
                    //Compares with the latest content of the config file and saves it if changed
                    if (existingDoc != null && existingDoc.OuterXml != GetDocument().OuterXml)
                        GetDocument().Save(fileName);
                    try
                    {
                        // Adds an allow rule giving the world SID full control of the file, so
                        // processes under any account can read and rewrite it. Failures, such as
                        // on file systems without access control lists, are ignored.
                        FileSecurity fs = System.IO.File.GetAccessControl(fileName);
                        fs.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                        System.IO.File.SetAccessControl(fileName, fs);
                    }
                    catch { }
                    return true;
                }
                catch
                {
                    return false;
                }



            }
            #endregion

            #region Static
            static LoggerConfig _default = null;
            /// <summary>
            /// Created on first use and then shared; Configure() and the callback overload both
            /// apply this same object.
            /// </summary>
            public static LoggerConfig Default
            {
                get
                {
                    if (_default == null)
                        _default = new LoggerConfig();

                    return _default;
                }
            }

            public string ConfigurationFileName
            {
                // Replaces the token with the CommonApplicationData folder and backslashes with
                // the platform separator, so every account on the machine uses the same file.
                get { return AlvirexConfigPath.Replace("%APPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Replace('\\', Path.DirectorySeparatorChar); }
            }

            #endregion

            #region Xml Document Access

            /// <summary>
            /// Loaded from disk only on first use. Because Default lives for the whole process,
            /// later edits to the file by other processes are not picked up. A missing or
            /// unreadable file yields an empty Configuration root.
            /// </summary>
            XmlDocument GetDocument()
            {
                if (_XmlDoc == null)
                {
                    _XmlDoc = new XmlDocument();

                    if (File.Exists(ConfigurationFileName))
                    {
                        try
                        {
                            _XmlDoc.Load(ConfigurationFileName);
                        }
                        catch { }
                    }

                    if (string.IsNullOrEmpty(_XmlDoc.OuterXml))
                    {
                        _XmlDoc.LoadXml(@"<?xml version=""1.0"" encoding=""UTF-8""?> <Configuration> </Configuration>");
                    }
                }

                return _XmlDoc;
            }

            /// <summary>
            /// Returns fresh wrappers on each call; they share XML nodes with earlier wrappers but
            /// not their cached levels.
            /// </summary>
            internal List<EvTraceSource> GetTraceSources()
            {
                var doc = GetDocument();

                var node = GetTraceSourcesNode();

                if (node == null)
                    return new List<EvTraceSource>();

                return node.SelectNodes("Section").OfType<XmlNode>().ToList()
                    .Select(x => new EvTraceSource(x)).ToList();

            }

            /// <summary>
            /// Retrives "Section" node that has an "Name" attribute equal 
            /// to 'TraceSource'
            /// Section [@Name = "TraceSources"]
            /// </summary>
            /// <returns>If the node does not exists, null is returned.</returns>
            XmlNode GetTraceSourcesNode()
            {
                var doc = GetDocument();
                if (doc.DocumentElement == null)
                {
                    doc.LoadXml(@"<?xml version=""1.0"" encoding=""UTF-8""?> <Configuration> </Configuration>");
                }

                // The search spans the whole document, so the first Section named TraceSources at
                // any depth is used; if none exists, one is added under the root.
                var node = doc.SelectNodes("//Section").OfType<XmlNode>()
                    .Where(x => x.Attributes["Name"] != null && x.Attributes["Name"].Value == "TraceSources").FirstOrDefault();

                if (node == null)
                {
                    node = doc.CreateElement("Section");
                    doc.DocumentElement.AppendChild(node);
                    XmlAttribute idAtt = doc.CreateAttribute("Name");
                    node.Attributes.Append(idAtt);
                    node.Attributes["Name"].Value = "TraceSources";
                }



                return node;
            }
            #endregion

            #region functions

            public EvTraceSource GetTraceSource(string name, bool add = true, int? level = null)
            {
                EvTraceSource source = null;

                // Matching ignores case, and a new wrapper is returned even when the entry already
                // exists. The level argument therefore applies only to newly added entries.
                source = GetTraceSources().Where(x => string.Compare(x.Name, name, true) == 0).FirstOrDefault();

                if (source == null && add)
                {
                    var doc = GetDocument();
                    var node = GetTraceSourcesNode();
                    if (node == null)
                    {
                        node = doc.CreateElement("Section");
                        doc.AppendChild(node);
                    }

                    var xNode = doc.CreateElement("Section");
                    node.AppendChild(xNode);

                    source = new EvTraceSource(xNode);
                    source.Name = name;
                    // This check is case-sensitive: a new entry named Alvirex starts at 4, while
                    // alvirex or any other name starts at 6.
                    source.Level = (level.HasValue ? level.Value : (name == "Alvirex" ? 4 : 6));

                }

                return source;

            }



            #endregion




        }

        #endregion
    }
}
