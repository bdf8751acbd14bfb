using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.CommandParser
{
    /// <summary>
    /// A command known to the parser: a class marked [Command].
    /// </summary>
    public interface ICommandDefinition
    {
        string Name { get; }
        string ShortText { get; }
        string Help { get; }
        Type Type { get; }
        /// <summary>
        /// A disabled command is refused when typed and left out of help.
        /// </summary>
        bool Disabled { get; set; }
    }

    public interface ICommandLineArgument
    {
        /// <summary>Upper-cased name; the first argument is the command word.</summary>
        string Name { get; }
        /// <summary>Text after the name, or null.</summary>
        string Value { get; }
    }

    public interface IParsedCommandLine
    {
        string CommandLine { get; }
        IList<ICommandLineArgument> Arguments { get; }
    }

    /// <summary>
    /// Reads command lines of the form "command [value] /name [value] /name=value ...".
    /// </summary>
    public interface ICommandParser
    {
        /// <summary>Null when no command has that name (case is ignored).</summary>
        ICommandDefinition GetCommand(string name);
        IList<ICommandDefinition> GetCommands();
        IParsedCommandLine Parse(string commandLine);
        /// <summary>
        /// An instance of the command's class with its properties filled from the arguments; null
        /// with the error text when a required argument is missing or a value does not convert.
        /// </summary>
        object CreateMessage(ICommandDefinition command, IParsedCommandLine commandLine, out string error);
        /// <summary>The list of enabled commands with their short text.</summary>
        string GetHelp();
        /// <summary>The command's help (usage) text.</summary>
        string GetUsage(ICommandDefinition command);
    }
}
