using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.Extensions;

namespace DRANOZA.Alvirex.CommandParser.Implementations
{
    /// <summary>
    /// Base of the library's older command types.
    /// </summary>
    public class CommandType
    {
    }

    class CommandDefinition : ICommandDefinition
    {
        public string Name { get; set; }
        public string ShortText { get; set; }
        public string Help { get; set; }
        public Type Type { get; set; }
        public bool Disabled { get; set; }
    }

    class CommandLineArgument : ICommandLineArgument
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    class ParsedCommandLine : IParsedCommandLine
    {
        public string CommandLine { get; set; }
        public IList<ICommandLineArgument> Arguments { get; set; }
    }

    /// <summary>
    /// Finds the [Command] classes of the loaded assemblies (assemblies loaded later are scanned
    /// when next asked) and turns command lines into instances of them.
    /// </summary>
    public class CommandParser : ICommandParser
    {
        readonly Dictionary<string, CommandDefinition> _commands = new Dictionary<string, CommandDefinition>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

        void Scan()
        {
            lock (_commands)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!_scanned.Add(assembly) || assembly.IsDynamic)
                        continue;
                    foreach (var type in assembly.TryGetTypes().Where(x => x.IsClass && !x.IsAbstract))
                    {
                        CommandAttribute attribute;
                        try { attribute = type.GetCustomAttributes(typeof(CommandAttribute), false).OfType<CommandAttribute>().FirstOrDefault(); }
                        catch { continue; }
                        if (attribute == null)
                            continue;
                        var name = !string.IsNullOrEmpty(attribute.Type) ? attribute.Type
                            : type.Name.EndsWith("Command") && type.Name.Length > 7 ? type.Name.Substring(0, type.Name.Length - 7) : type.Name;
                        if (_commands.ContainsKey(name))
                            continue;
                        _commands.Add(name, new CommandDefinition
                        {
                            Name = name,
                            ShortText = !string.IsNullOrEmpty(attribute.ShortText) ? attribute.ShortText : attribute.Description ?? "",
                            Help = attribute.Help,
                            Type = type
                        });
                    }
                }
            }
        }

        public ICommandDefinition GetCommand(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Scan();
            CommandDefinition result;
            lock (_commands)
                return _commands.TryGetValue(name.Trim(), out result) ? result : null;
        }

        public IList<ICommandDefinition> GetCommands()
        {
            Scan();
            lock (_commands)
                return _commands.Values.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).Cast<ICommandDefinition>().ToList();
        }

        /// <summary>
        /// "Connect myorg /user u /pass=p" gives CONNECT=myorg, USER=u, PASS=p: the line is split
        /// at " /", each part once at its first space or '='.
        /// </summary>
        public IParsedCommandLine Parse(string commandLine)
        {
            var result = new ParsedCommandLine { CommandLine = commandLine, Arguments = new List<ICommandLineArgument>() };
            if (string.IsNullOrWhiteSpace(commandLine))
                return result;
            var line = commandLine.Trim();
            if (line.StartsWith("/")) line = line.Substring(1);
            // A last word "quiet" is the consoles' own flag (their Program.cs looks for it in the
            // whole line), not a value of the command.
            if (line == "quiet" || line.EndsWith(" quiet")) line = line.Substring(0, line.Length - 5).TrimEnd();
            foreach (var part in line.Split(new[] { " /" }, StringSplitOptions.None))
            {
                if (string.IsNullOrWhiteSpace(part))
                    continue;
                var info = part.Trim().Split(new[] { " ", "=" }, 2, StringSplitOptions.None);
                var value = info.Length > 1 ? info[1].Trim() : null;
                result.Arguments.Add(new CommandLineArgument
                {
                    Name = info[0].Trim().ToUpperInvariant(),
                    Value = string.IsNullOrEmpty(value) ? null : value
                });
            }
            return result;
        }

        public object CreateMessage(ICommandDefinition command, IParsedCommandLine commandLine, out string error)
        {
            error = null;
            var message = Activator.CreateInstance(command.Type, true);
            var arguments = commandLine.Arguments.Skip(1).ToList();
            var commandValue = commandLine.Arguments.Count > 0 ? commandLine.Arguments[0].Value : null;
            foreach (var property in command.Type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0)
                    continue;
                var attribute = property.GetCustomAttributes(typeof(CommandArgumentAttribute), true).OfType<CommandArgumentAttribute>().FirstOrDefault();
                string value;
                bool given;
                if (attribute != null && attribute.IsDefault)
                {
                    value = commandValue;
                    given = value != null;
                }
                else
                {
                    var argument = arguments.FirstOrDefault(x => string.Equals(x.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                    given = argument != null;
                    value = given ? argument.Value : null;
                }
                if (!given || (value == null && property.PropertyType != typeof(bool)))
                {
                    if (attribute != null && attribute.Required)
                    {
                        error = string.Format("Missing required argument '{0}'.", property.Name);
                        return null;
                    }
                    continue;
                }
                object converted;
                if (!TryConvert(value, property.PropertyType, out converted))
                {
                    error = string.Format("Invalid value '{0}' for argument '{1}'.", value, property.Name);
                    return null;
                }
                property.SetValue(message, converted, null);
            }
            return message;
        }

        static bool TryConvert(string value, Type type, out object result)
        {
            result = null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string)) result = value;
                else if (target == typeof(bool))
                {
                    if (value == null) result = true;
                    else
                    {
                        var text = value.Trim().ToLowerInvariant();
                        if (text == "1" || text == "yes" || text == "on" || text == "true") result = true;
                        else if (text == "0" || text == "no" || text == "off" || text == "false") result = false;
                        else return false;
                    }
                }
                else if (target.IsEnum) result = Enum.Parse(target, value, true);
                else
                {
                    var converter = TypeDescriptor.GetConverter(target);
                    if (converter == null || !converter.CanConvertFrom(typeof(string))) return false;
                    result = converter.ConvertFromString(null, CultureInfo.InvariantCulture, value);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetHelp()
        {
            var text = new StringBuilder();
            text.AppendLine("Commands:");
            foreach (var command in GetCommands().Where(x => !x.Disabled))
                text.AppendLine(string.Format("  {0,-20} {1}", command.Name, (command.ShortText ?? "").Trim()));
            text.AppendLine(string.Format("  {0,-20} {1}", "help [command]", "Lists the commands, or shows the help of one command."));
            return text.ToString();
        }

        public string GetUsage(ICommandDefinition command)
        {
            var help = !string.IsNullOrWhiteSpace(command.Help) ? command.Help : command.ShortText;
            return string.Format("{0}: {1}", command.Name, (help ?? "").Trim());
        }
    }
}
