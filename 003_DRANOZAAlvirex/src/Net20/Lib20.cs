using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.Controls;
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.Misc;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Services.Platform;

namespace DRANOZA.Alvirex.Net20
{
    /// <summary>
    /// Settings given to GNLibInstance.Initialize.
    /// </summary>
    public interface ILib20Configuration : IContextConfiguration
    {
        string ApplicationName { get; set; }
        string LogFileName { get; set; }
    }

    public class Lib20Configuration : ContextConfiguration<Lib20Configuration, ILib20Context>, ILib20Configuration
    {
        /// <summary>
        /// When set, loggers also write through LogFactory's logger.
        /// </summary>
        public static bool UseAlvirexLogger { get; set; }

        /// <summary>
        /// Older name of UseAlvirexLogger.
        /// </summary>
        public static bool UseParnianLogger
        {
            get { return UseAlvirexLogger; }
            set { UseAlvirexLogger = value; }
        }

        public static FuncNet20<Type, DRANOZA.Alvirex.Library.ILogger> LogFactory { get; set; }

        public string ApplicationName { get; set; }

        public string LogFileName { get; set; }

        public override void ResetToDefaults()
        {
            ApplicationName = AppDomain.CurrentDomain.FriendlyName;
        }
    }

    public class Lib20Utils : ContextUtility<Lib20Utils, ILib20Context>
    {
        public bool CaseInsensitiveEndsWith(string This, string search)
        {
            if (This == null || search == null) return false;
            return This.EndsWith(search, StringComparison.OrdinalIgnoreCase);
        }

        public IResourceHelper GetResourceHelper(Assembly assembly)
        {
            return new ResourceHelper(assembly);
        }
    }

    /// <summary>
    /// Images of the library; absent images come back null.
    /// </summary>
    public class Lib20Resources : ContextResources<Lib20Resources, ILib20Context>
    {
        static Bitmap Get(string name)
        {
            return DRANOZA.Alvirex.Resources.Common.ResourceManager.GetObject(name, DRANOZA.Alvirex.Resources.Common.Culture) as Bitmap;
        }

        public Bitmap ICON_ERROR_16 { get { return Get("ICON_ERROR_16"); } }
        public Bitmap ICON_WARNING_16 { get { return Get("ICON_WARNING_16"); } }
        public Bitmap ICON_INFO_16 { get { return Get("ICON_INFO_16"); } }
        public Bitmap YellowBullet16x16 { get { return Get("YellowBullet16x16"); } }
        public Bitmap Critical_16x16 { get { return Get("Critical_16x16"); } }
        public Bitmap Check_16x16 { get { return Get("Check_16x16"); } }
    }

    /// <summary>
    /// The library's root context.
    /// </summary>
    public class Lib20Context : ServiceContextBase<Lib20Context, ILib20Context, Lib20Configuration, Lib20Utils, Lib20Resources, ILib20Application, ILib20Services>, ILib20Context
    {
        public ILogManager GetLogManager()
        {
            return GNLibInstance.GetLogManager();
        }

        public IJobScheduler GetJobScheduler()
        {
            return DomainServices.GetJobScheduler();
        }
    }

    public class Lib20Services : ContextDomaiServices<ILib20Context>, ILib20Services
    {
        public IJobScheduler GetJobScheduler()
        {
            return GlobalContextNet20.Current.Resolve<IJobScheduler>();
        }
    }

    /// <summary>
    /// Runs command lines: the parser turns a line into its [Command] class with the arguments
    /// filled in, and the bus hands it to the IMessageHandler of that class.
    /// </summary>
    public class Lib20Application : ContextApplication<ILib20Context>, ILib20Application
    {
        static readonly DRANOZA.ILogger log = GNExtensions.GetLogger(typeof(Lib20Application));

        /// <summary>
        /// Where the command's text (help, usage and errors) goes; the console by default.
        /// </summary>
        public static Action<string> Output = text => System.Console.WriteLine(text);

        public void ExecuteCommandLine(string commandLine)
        {
            if (string.IsNullOrWhiteSpace(commandLine))
                return;
            var parser = GlobalContext.GetService<ICommandParser>();
            var parsed = parser.Parse(commandLine);
            var name = parsed.Arguments.Count > 0 ? parsed.Arguments[0].Name : "";
            if (string.Equals(name, "HELP", StringComparison.OrdinalIgnoreCase) || name == "?")
            {
                var topic = parsed.Arguments[0].Value;
                var described = string.IsNullOrEmpty(topic) ? null : parser.GetCommand(topic);
                Output(described != null && !described.Disabled ? parser.GetUsage(described) : parser.GetHelp());
                return;
            }
            var command = parser.GetCommand(name);
            if (command == null)
            {
                Output(string.Format("Unknown command '{0}'. Type 'help' for the list of commands.", name));
                return;
            }
            if (command.Disabled)
            {
                Output(string.Format("The command '{0}' is disabled.", command.Name));
                return;
            }
            string error;
            var message = parser.CreateMessage(command, parsed, out error);
            if (message == null)
            {
                Output(error);
                Output(parser.GetUsage(command));
                return;
            }
            log.DebugFormat("Executing command '{0}'.", command.Name);
            GlobalContextNet20.Current.Bus.Send(message);
        }

        public IPlatformApplicationServices Platform
        {
            get { return GlobalContextNet20.Current.GetContext<IPlatformServiceContext>().ApplicationServices; }
        }

        /// <summary>
        /// Opens the command console on this process.
        /// </summary>
        public void DisplayConsoleForm()
        {
            ConsoleProgram.Instance.Start(cfg => { });
        }
    }
}
