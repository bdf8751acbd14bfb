/*
 * Starts the application in one of three ways: as a Windows service when the process is
 * non-interactive, as a console host when command-line arguments are given, or as a windowed
 * module launch otherwise. Main configures the shared library through GN_Library_Net20.Initialize,
 * then hands control to StartUp.Start, whose callback disables three parser commands and picks the
 * mode. A second entry path, __Main, prepares a ./bin workspace from bin.zip, merges command-line
 * options into AppSettings.json and starts the service binary as a child process. The workspace
 * archive is a simple record format inside a GZip stream, written by CompressDirectory and
 * CompressFile and read back by DecompressToDirectory and DecompressFile.
 */
using DRANOZA.Alvirex.Asynch;
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Extensions;
using DRANOZA.Alvirex.Library.Test;
using DRANOZA.Alvirex.LicenseGenerating;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.IPCExchange;
using DRANOZA.Alvirex.ServiceContext;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace DRANOZA.Alvirex.P6EPPM.Console
{
    internal class Program
    {

        /// <summary>
        /// Shared log4net logger assigned in __Main; StartProxy and Readline write through it, so
        /// they rely on __Main having run first.
        /// </summary>
        static log4net.ILog logger = null;
        /// <summary>
        /// Progress callback invoked once per archive entry with that entry's relative file path,
        /// before the entry's content is processed.
        /// </summary>
        internal delegate void ProgressDelegate(string sMessage);


        /// <summary>
        /// Single-threaded apartment, which Windows Forms and COM components expect on the main
        /// thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            // Arguments are joined with a trailing space after each one, so "a b" becomes "a b ".
            // Later code only checks whether the result is blank, which decides between console
            // and windowed mode.
            string cmdLine = "";
            if (args != null && args.Length > 0)
            {
                ((IParnianUtils)null).AllocateConstole();
                foreach (var x in args) cmdLine += x + " ";

            }

            // In a development environment the native libraries are copied in from the shared
            // output folder. Any failure here is swallowed, so startup continues with whatever
            // files already exist.
            try
            {
                if (TestUtils.IsDevEnvironment())
                {
                    TestUtils.CopyFromPublicFolder("output", new string[] { "parnian32.dll", "parnian64.dll", "DRANOZA.Parnian.P6EPPM.Native64.dll" });
                }
            }
            catch
            {

            }

            // Mono reports every process as non-interactive; there a service is one run by mono-service.
            bool isService = !Environment.UserInteractive && (Type.GetType("Mono.Runtime") == null || Environment.GetCommandLineArgs()[0].EndsWith("mono-service.exe"));


            // Configures the library before StartUp.Start runs. The application name and mode
            // follow the service check, so a service run is named "P6EPPMService" and a desktop
            // run "P6EPPM". Notifications are turned off in both cases.
            GN_Library_Net20.Initialize(false, x =>
            {

                x.ApplicationName = isService ? "P6EPPMService" : "P6EPPM";
                x.Parnian().Mode = isService ? ApplicationModes.Service : ApplicationModes.UI;
                x.Parnian().EnableParnianLog = true;
                x.Parnian().NativeLibraryInitialization = ParnianModuleConfiguration.NativeLibraryInitializationOptions.None;
                x.Parnian().IPCRole = IPCRole.Client;
                x.Parnian().EnableParnianLog = false;
                x.Parnian().EnableParnianNativeLog = false;
                x.Parnian().GetNotificationsSettings().DisableAllNotification = true;
                if (cmdLine != "") x.Parnian().GetNotificationsSettings().DisableAllNotification = true;

            }
            );

            // StartUp.Start receives the raw arguments and runs this callback, which chooses the
            // run mode.
            StartUp.Start(args, x =>
            {
                // These parser commands are disabled in every mode. A name the parser returns null
                // for is skipped.
                string[] disableCommands = new string[] { "checklicense", "ParnianService", "ListActiveProcesses" };

                foreach (var cmd in disableCommands)
                {
                    var c = GlobalContext.GetService<ICommandParser>().GetCommand(cmd);
                    if (c != null) c.Disabled = true;
                }


                var disableAllNotification = SimpleConfiguration<ParnianModuleConfiguration>.Current.GetNotificationsSettings().DisableAllNotification;

                // Service mode blocks inside ServiceBase.Run, which hands the process to the
                // service control manager with a single P6EPPMWindowsService.
                if (isService)
                {
                    var servicesToRun = new List<System.ServiceProcess.ServiceBase>();
                    servicesToRun.Add(new P6EPPMWindowsService() );
                    System.ServiceProcess.ServiceBase.Run(servicesToRun.ToArray());

                }
                else
                {
                    // Any non-blank argument string selects the console host; an empty one selects
                    // the windowed launch.
                    if (!string.IsNullOrWhiteSpace(cmdLine))
                    {
                        StartConsole();
                    }
                    else
                    {

                        StartWinForm();
                    }



                }


            });


        }

        /// <summary>
        /// Runs the console host. It disables notifications and the license-check command, then
        /// starts ConsoleProgram with handlers for typed commands and log entries. After that it
        /// starts the extension's background services.
        /// </summary>
        private static void StartConsole()
        {

            SimpleConfiguration<ParnianModuleConfiguration>.Current.GetNotificationsSettings().DisableAllNotification = true;

            // Captured once so HandleLog can tell this process's entries apart from entries
            // relayed from other processes.
            var currentProcess = Process.GetCurrentProcess();

            {

                var cmd = GlobalContext.GetService<ICommandParser>().GetCommand("checklicense");
                if (cmd != null) cmd.Disabled = true;
            }

            //switch to console mode
            //############################################
            Controls.ConsoleProgram.Instance.Start(cfg =>
            {
                cfg.ConsoleLogging = true;
                // Only "quit", in any letter case, is acted on here: it stops the console and
                // exits with code 0. Every other command, and null, gets false.
                cfg.HandleCommand = cmd =>
                {

                    if (cmd?.ToLowerInvariant() == "quit")
                    {
                        Controls.ConsoleProgram.Instance.Stop();
                        Environment.Exit(0);
                    }

                    return false;
                };
                cfg.HandleLog = log =>
                {
                    // Entries below FATAL are reported as handled without printing, so only
                    // FATAL-level entries reach the screen. Entries from another process are
                    // indented with a tab and carry that process's name and id; local entries show
                    // just the level and message.
                    if (log.Level < Logging.LogLevel.FATAL) return true;
                    if (log.ProcessId != currentProcess.Id) System.Console.WriteLine("\t{0} {1}({2}): {3} ", log.Level.ToString(), log.Process, log.ProcessId, log.Message);
                    else System.Console.WriteLine("{0} {1}", log.Level.ToString(), log.Message);

                    return true;
                };
            }
            );

            // The service object is looked up from the registered extensions and started once the
            // console is running.
            var service = P6EPPMExtensions.GetP6EPPMServices(GlobalContext.Current.Extensions);
            service.Start();

        }

        /// <summary>
        /// Windowed path: disables the same three commands, starts the background services, then
        /// launches the module UI.
        /// </summary>
        private static void StartWinForm()
        {
            var disableCommands = "checklicense,ParnianService,ListActiveProcesses".Split(',');
            foreach (var cmd in disableCommands)
            {
                var c = GlobalContext.GetService<ICommandParser>().GetCommand(cmd);
                if (c != null) c.Disabled = true;
            }

            //Start the background Services of P6EPPM
            var logger = typeof(Program).GetLogger();

            var service = P6EPPMExtensions.GetP6EPPMServices(GlobalContext.Current.Extensions);
            service.Start();

            var module = service.AlvirexModule as P6EPPMAlvirexModule;
            // Launch is called with an empty string. When it returns, the process exits with code
            // 0, which also ends the background services started above.
            module.Launch("");
            Environment.Exit(0);


        }

        /// <summary>
        /// Queues the action through SyncInvoke.BeginInvoke instead of running it inline on the
        /// calling thread.
        /// </summary>
        public static void QueueAction(Action2 action, int after = 0)
        {

            SyncInvoke.BeginInvoke(action);

        }

        /// <summary>
        /// Reads console lines until one equals "quit" exactly, with matching case. Each non-empty
        /// line, "quit" included, is queued as a command line for the application services. An
        /// exception while reading or queuing is logged, and the loop keeps going.
        /// </summary>
        private static void Readline()
        {

            var quit = false;

            while (!quit)
            {

                try
                {
                    var str = System.Console.ReadLine();
                    quit = str == "quit";
                    if (!string.IsNullOrEmpty(str))
                    {
                        QueueAction(() => GN_Library_Net20.GetLibraryNet20(GlobalContext.Current.Extensions).ApplicationServices.ExecuteCommandLine(str));
                    }


                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("An error occured: {0}", ex.Message);
                }

            }

        }

        /// <summary>
        /// Writes only the message text, without the level or process details.
        /// </summary>
        private static void Pool_OnLog(Logging.ILogEntry log)
        {

            System.Console.WriteLine(log.Message);

        }

        /// <summary>
        /// Alternate entry point: prints help, unpacks the workspace, then parses the arguments
        /// into settings. A blank command line is treated as "start". Settings are saved before the
        /// mode is checked, so even HELP and CREATELICENSE runs keep any /url or /license that was
        /// passed.
        /// </summary>
        private static void __Main(string[] args)
        {
            PrintHelp();
            InitWorkSpace();

            logger = log4net.LogManager.GetLogger("Console");
            var commadnLine = "";
            // Each argument is prefixed with a space and the result is trimmed, so
            // ["start","/url","x"] becomes "start /url x".
            if (args != null)
                args.ToList().ForEach(x => commadnLine = commadnLine + " " + x);

            commadnLine = commadnLine.Trim();

            logger.InfoFormat("Current Settings: \r\n{0}", AppSettings.Current.ToString());


            bool isService = false;
            GN_Library_Net20.Initialize(false, x =>
            {

                x.ApplicationName = isService ? "ParnianService" : "ParnianUI";
                x.Parnian().Mode = isService ? ApplicationModes.Service : ApplicationModes.UI;
                x.Parnian().EnableParnianLog = true;
                x.Parnian().NativeLibraryInitialization = ParnianModuleConfiguration.NativeLibraryInitializationOptions.None;
                x.Parnian().IPCRole = IPCRole.Client;
                x.Parnian().EnableParnianLog = false;
                x.Parnian().EnableParnianNativeLog = false;

            }
            );

            var cli = GlobalContext.GetService<ICommandParser>();

            if (string.IsNullOrWhiteSpace(commadnLine)) commadnLine = "start";

            var option = cli.Parse(commadnLine);

            var url = option.Arguments.Where(x => x.Name == "URL").Select(x => x.Value).FirstOrDefault();
            var licenseFile = option.Arguments.Where(x => x.Name == "LICENSE").Select(x => x.Value).FirstOrDefault();
            var p6EPPMUrl = option.Arguments.Where(x => x.Name == "P6EPPM.URL").Select(x => x.Value).FirstOrDefault();

            // The mode is the name of the first parsed argument, for example "CREATELICENSE". With
            // no arguments it is empty and falls to the default branch, which starts the proxy.
            var mode = option.Arguments.Count > 0 ? option.Arguments[0].Name : "";

            // Command-line values override saved ones. A license path is made absolute against the
            // current directory before it is stored. If no Url is set after merging, it falls back
            // to a local address on port 5000.
            if (!string.IsNullOrWhiteSpace(url)) AppSettings.Current.Url = url;
            if (!string.IsNullOrWhiteSpace(licenseFile)) licenseFile = Path.GetFullPath(licenseFile);
            if (!string.IsNullOrWhiteSpace(licenseFile)) AppSettings.Current.LicenseFile = licenseFile;
            if (string.IsNullOrWhiteSpace(AppSettings.Current.Url)) AppSettings.Current.Url = "http://localhost:5000";
            if (!string.IsNullOrWhiteSpace(p6EPPMUrl)) AppSettings.Current.P6EPPMUrl = p6EPPMUrl;

            AppSettings.Current.Save();

            switch (mode)
            {
                // HELP needs nothing more, since PrintHelp already printed the text at the start
                // of __Main.
                case "HELP":
                    return;
                case "CREATELICENSE":
                    CreateLicenseFile();
                    return;
                default:
                    break;
            }

            //Start Proxy
            StartProxy();

        }

        /// <summary>
        /// Prompts for an output file name, a company and an e-mail address, builds a license
        /// object through LicenseFileHelper, and writes its serialized text to that file, replacing
        /// any existing file.
        /// </summary>
        private static void CreateLicenseFile()
        {
            System.Console.Write("FileName:");
            var fileName = System.Console.ReadLine();
            System.Console.Write("Company:");
            var company = System.Console.ReadLine();
            System.Console.Write("EMail:");
            var Email = System.Console.ReadLine();

            System.Console.WriteLine("Creating PrimaveraEPP License File...");
            var license = LicenseFileHelper.BuildLicenseFile("PrimaveraEPPM", company, Email);
            var licenseStr = LicenseFileHelper.Serialize(license);
            File.WriteAllText(fileName, licenseStr);
            System.Console.WriteLine("PrimaveraEPPM License File Successfully Created: {0}", fileName);

        }

        /// <summary>
        /// Prepares ./bin. In a development environment it first rebuilds bin.zip from the
        /// service's publish folder. Then, in every environment, it unpacks bin.zip into ./bin and
        /// registers the two COM libraries. A missing bin.zip throws, and the outer catch swallows
        /// it, so COM registration is skipped too.
        /// </summary>
        private static void InitWorkSpace()
        {
            System.Console.WriteLine("Initializing Workspace....");
            if (!System.IO.Directory.Exists("bin")) System.IO.Directory.CreateDirectory("bin");

            try
            {

                if (DRANOZA.Alvirex.Library.Test.TestUtils.IsDevEnvironment())
                {
                    DRANOZA.Alvirex.Library.Test.TestUtils.CopyFromPublicFolder("output", new string[] { "parnian32.dll", "parnian64.dll", "DRANOZA.Parnian.dll" });
                    var allfiles = Directory.GetFiles(@"..\..\..\DRANOZA.Parnian.P6EPPM.Service\bin\publish", "*.*", System.IO.SearchOption.AllDirectories);
                    System.Console.Write("Copying files from DRANOZA.Parnian.P6EPPM.Service\\bin\\publish");
                    var no = 0;
                    foreach (var item in allfiles)
                    {

                        try
                        {
                            // The source path is lowercased and cut after the first "publish\",
                            // keeping the relative part. For example,
                            // ...\bin\publish\runtimes\a.dll becomes runtimes\a.dll and is copied
                            // to the full path of ./bin/runtimes/a.dll, so destination names end
                            // up lowercase. A file that fails to copy is reported and skipped, and
                            // the count covers only copied files.
                            var itm = item.ToLowerInvariant();
                            var ind = itm.IndexOf(@"publish\");
                            itm = itm.Substring(ind + @"publish\".Length);
                            itm = Path.GetFullPath(Path.Combine(@"./bin", itm));
                            var dir = Path.GetDirectoryName(itm);
                            if (!(Directory.Exists(dir)))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            System.IO.File.Copy(item, itm, true);
                            System.Console.Write(".");
                            no++;
                        }
                        catch
                        {
                            System.Console.WriteLine("An error occured while trying to copy files.");
                        }

                    }

                    System.Console.WriteLine("\r\n{0} Files copied.", no);

                    //Cleaning .exe files
                    if (File.Exists("./bin/" + ServiceFileName + ".exe"))
                    {
                        // The service executable is kept only as a .srv copy, which is the name
                        // StartProxy launches.
                        File.Copy("./bin/" + ServiceFileName + ".exe", "./bin/" + ServiceFileName + ".srv", true);
                        File.Delete("./bin/" + ServiceFileName + ".exe");
                    }

                    // The native libraries in the working directory are copied over the ones in
                    // ./bin before packing, so the archive carries the current copies.
                    File.Copy("parnian32.dll", "./bin/parnian32.dll", true);
                    File.Copy("parnian64.dll", "./bin/parnian64.dll", true);
                    File.Copy("DRANOZA.Parnian.dll", "./bin/DRANOZA.Parnian.dll", true);

                    //Compressing files  

                    if (File.Exists("bin.zip")) File.Delete("bin.zip");
                    System.Console.Write("Compressing Files to bin.zip");
                    no = 0;
                    // The callback fires once per file, so no ends as the number of archived
                    // files.
                    CompressDirectory("./bin", "bin.zip", x =>
                    {
                        System.Console.Write(".");
                        no++;
                    });

                    System.Console.WriteLine("\r\n{0} Files Compressed", no);

                }
                //Decompressing files

                {
                    // Unpacking runs in every environment and overwrites files in ./bin with the
                    // archive's contents.
                    if (!File.Exists("bin.zip")) throw new FileNotFoundException("'bin.zip' file not found.");

                    System.Console.Write("Decompressing Files:");
                    var no = 0;
                    DecompressToDirectory("bin.zip", "./bin", x =>
                    {
                        System.Console.Write(".");
                        no++;
                    });
                    System.Console.WriteLine("\r\n({0}) Files Successfully Decompressed.", no);

                }

                //Register com
                try
                {
                    // The libraries are copied back from ./bin only when they are missing beside
                    // the executable; then both are registered. A registration failure is ignored.
                    if (!File.Exists("parnian32.dll")) File.Copy("./bin/parnian32.dll", "parnian32.dll", true);
                    if (!File.Exists("parnian64.dll")) File.Copy("./bin/parnian64.dll", "parnian64.dll", true);
                    System.Console.WriteLine("Registering Parnian Com Server...");
                    TestUtils.RegisterCom("parnian32.dll");
                    TestUtils.RegisterCom("parnian64.dll");
                }
                catch
                {

                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Prints usage for the Help, CreateLicense and Start commands that __Main handles.
        /// </summary>
        private static void PrintHelp()
        {

            var help = "\r\nGN.Parnian.P6EPPM.Console: Starts and configure P6EPPM Persian Service.\r\n\r\nUsage :\r\nConsole Help : Prints this help.\r\nConsole CreateLicense : Creates raw license file that should be later signed.\r\nConsole Start /url [url] /P6EPPM.Url [P6 EPPM Url] /license [fileName] : Starts P6EPPM Service with the specified url and license filename.\r\n\t\tUrl is the address that is provided and includes the Persian features.\r\n\t\tP6EPPM.Url is the url to original Primavera server (e.g. http://myserver:8203).\r\n\t\t\t\t";

            System.Console.WriteLine(help);
        }

        private static void StartProxy()
        {
            logger.InfoFormat("Starting Service: Url: {0}, P6EPPM.Url :'{1}', LicenseFile:'{2}'", AppSettings.Current.Url, AppSettings.Current.P6EPPMUrl, AppSettings.Current.LicenseFile);

            var p = new ProcessStartInfo();

            var args = "";
            if (!string.IsNullOrWhiteSpace(AppSettings.Current.Url)) args += ($"--server.urls {AppSettings.Current.Url}");
            if (!string.IsNullOrWhiteSpace(AppSettings.Current.P6EPPMUrl)) args += ($" --P6EPPM.Url {AppSettings.Current.P6EPPMUrl}");
            if (!string.IsNullOrWhiteSpace(AppSettings.Current.LicenseFile)) args += $" --license {AppSettings.Current.LicenseFile}";

            p.Arguments = args;
            p.UseShellExecute = false;
            // The relative path resolves against the current directory, so this depends on the
            // ./bin layout that InitWorkSpace creates.
            p.FileName = ".\\bin\\DRANOZA.Parnian.P6EPPM.Service.srv";
            p.WorkingDirectory = ".\\bin";
            p.CreateNoWindow = false;
            Process.Start(p);
        }


        /// <summary>
        /// Base name used both for the .exe-to-.srv rename in InitWorkSpace and, with the .srv
        /// extension, for the file StartProxy launches.
        /// </summary>
        static string ServiceFileName = "DRANOZA.Parnian.P6EPPM.Service";

        /// <summary>
        /// Reads one record: a 4-byte name length in characters, that many 2-byte chars, a 4-byte
        /// content length, then the content. It returns false only when fewer than 4 bytes remain
        /// for the name length, which is how the read loop detects the end of the stream.
        /// </summary>
        private static bool DecompressFile(string sDir, GZipStream zipStream, ProgressDelegate progress)
        {
            //Decompress file name
            byte[] bytes = new byte[4];
            int Readed = Library.Utility.ReadFully(zipStream, bytes, 4);
            if (Readed < 4)
                return false;

            int iNameLen = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[2];

            StringBuilder Filename = new StringBuilder();
            for (int i = 0; i < iNameLen; i++)
            {
                Library.Utility.ReadFully(zipStream, bytes, 2);
                char ch = BitConverter.ToChar(bytes, 0);
                Filename.Append(ch);
            }
            //Decompress file content
            var finalName = Filename.ToString();

            if (progress != null) progress(finalName);

            bytes = new byte[4];
            Library.Utility.ReadFully(zipStream, bytes, 4);
            int iFileLen = BitConverter.ToInt32(bytes, 0);

            bytes = new byte[iFileLen];
            Library.Utility.ReadFully(zipStream, bytes, bytes.Length);

            // The target is resolved to a full path and must begin with the base directory plus a
            // separator. Otherwise the entry is skipped, but true is still returned: its bytes are
            // already consumed, so the next record can be read. The trailing separator stops a
            // sibling such as bin2 from matching bin.
            string sBaseDir = Path.GetFullPath(string.IsNullOrEmpty(sDir) ? Directory.GetCurrentDirectory() : sDir);
            string sBasePrefix = sBaseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? sBaseDir : sBaseDir + Path.DirectorySeparatorChar;
            string sFilePath = Path.GetFullPath(Path.Combine(sBaseDir, finalName));
            if (!sFilePath.StartsWith(sBasePrefix, StringComparison.OrdinalIgnoreCase))
                return true;
            string sFinalDir = System.IO.Path.GetDirectoryName(sFilePath);
            if (!Directory.Exists(sFinalDir))
                Directory.CreateDirectory(sFinalDir);

            // FileMode.Create replaces any existing file of the same name.
            using (FileStream outFile = new FileStream(sFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                outFile.Write(bytes, 0, iFileLen);

            return true;
        }

        /// <summary>
        /// Writes one record in the layout DecompressFile reads. A relative path "a\b.dll" (7
        /// chars) with 100 bytes of content takes 4 + 14 + 4 + 100 = 122 bytes before compression.
        /// BitConverter uses the machine's byte order, so the writer and reader must share the same
        /// endianness.
        /// </summary>
        private static void CompressFile(string sDir, string sRelativePath, GZipStream zipStream)
        {
            //Compress file name
            char[] chars = sRelativePath.ToCharArray();

            zipStream.Write(BitConverter.GetBytes(chars.Length), 0, sizeof(int));
            foreach (char ch in chars)
                zipStream.Write(BitConverter.GetBytes(ch), 0, sizeof(char));

            //Compress file content
            byte[] bytes = File.ReadAllBytes(Path.Combine(sDir, sRelativePath));
            zipStream.Write(BitConverter.GetBytes(bytes.Length), 0, sizeof(int));
            zipStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Archives every file under sInDir, searching subdirectories, into a single GZip stream.
        /// </summary>
        private static void CompressDirectory(string sInDir, string sOutFile, ProgressDelegate progress)
        {
            string[] sFiles = System.IO.Directory.GetFiles(sInDir, "*.*", System.IO.SearchOption.AllDirectories);
            // iDirLen is the input path length plus one for the separator, unless the path already
            // ends with one. For example, "./bin" gives 6, so "./bin\x\y.dll" is stored as
            // "x\y.dll".
            int iDirLen = sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar ? sInDir.Length : sInDir.Length + 1;

            using (FileStream outFile = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
                using (GZipStream str = new GZipStream(outFile, CompressionMode.Compress))
                    foreach (string sFilePath in sFiles)
                    {
                        string sRelativePath = sFilePath.Substring(iDirLen);
                        if (progress != null) progress(sRelativePath);
                        CompressFile(sInDir, sRelativePath, str);
                    }
        }

        /// <summary>
        /// Opens the archive and reads records until DecompressFile reports the end. The GZip
        /// stream leaves the file stream open, and the outer using closes it.
        /// </summary>
        private static void DecompressToDirectory(string sCompressedFile, string sDir, ProgressDelegate progress)
        {
            using (FileStream inFile = new FileStream(sCompressedFile, FileMode.Open, FileAccess.Read, FileShare.None))
                using (GZipStream zipStream = new GZipStream(inFile, CompressionMode.Decompress, true))
                    while (DecompressFile(sDir, zipStream, progress)) ;
        }

        /// <summary>
        /// Same record loop, run over an archive held in memory.
        /// </summary>
        private static void DecompressToDirectory(byte[] zipBytes, string sDir, ProgressDelegate progress)
        {
            using (MemoryStream inFile = new MemoryStream(zipBytes))
                using (GZipStream zipStream = new GZipStream(inFile, CompressionMode.Decompress, true))
                    while (DecompressFile(sDir, zipStream, progress)) ;
        }
    }

    /// <summary>
    /// Settings stored as JSON in AppSettings.json in the current directory. The static constructor
    /// loads them the first time the class is used, so Current is set before any member is read.
    /// </summary>
    class AppSettings
    {
        public static string FileName = "AppSettings.json";
        public static AppSettings Current;
        public string Url { get; set; }
        public string LicenseFile { get; set; }
        public string P6EPPMUrl { get; set; }

        static AppSettings()
        {
            Load();
        }

        public override string ToString()
        {
            // Serializes through the JSON serializer service taken from GlobalContext; __Main logs
            // this text as the current settings.
            var jsonSer = GlobalContext.Current.GetService<Serialization.IJsonSerializer>();
            return jsonSer.Serialize(this);
        }

        /// <summary>
        /// Overwrites AppSettings.json with the current values.
        /// </summary>
        public void Save()
        {
            var jsonSer = GlobalContext.Current.GetService<Serialization.IJsonSerializer>();
            File.WriteAllText(AppSettings.FileName, jsonSer.Serialize(this));
        }

        public static AppSettings Load()
        {
            var jsonSer = GlobalContext.Current.GetService<Serialization.IJsonSerializer>();
            try
            {

                // Any read or parse failure, such as a missing file, is swallowed. A null result
                // then falls back to an empty instance, so Current is never null after Load.
                Current = jsonSer.Deserialize<AppSettings>(File.ReadAllText(FileName));
            }
            catch { }
            if (Current == null) Current = new AppSettings();
            return Current;
        }

    }
}
