/*
 * Holds the command registry, keyed by each Command's cmd name with case-insensitive lookup.
 * GetAllCommands fills it with the help, BeldeToTest and execute-method commands, and Commander
 * searches it.
 */
using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Library.Commands
{

    public class AllCommands
    {
        public static AllCommands GetAllCommands()
        {
            AllCommands res = new AllCommands() ;
            Command[] allCommands = new Command[]{    
            
                new HelpCommand(),
                new BeldeToTestCommand(),
                new ExecuteMethodCommand(),
                                                 
            };
            res.AddCommands(allCommands);
            return res;
        }

        Dictionary<string, Command> m_commands;

        public Dictionary<string, Command> Commands
        {
            get { return m_commands; }
        }

        public AllCommands()
        {
            m_commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        }

        public Command FindCommand(string cmd)
        {
            // Returns null for an unknown name, so callers test the result for null instead of
            // catching an exception.
            if (m_commands.ContainsKey(cmd))
                return m_commands[cmd];
            else
                return null;
        }

        public void AddCommand(Command cmd)
        {
            // Dictionary.Add throws ArgumentException when the name is already present, ignoring
            // case; for example, adding "Help" after "help" throws.
            m_commands.Add(cmd.cmd, cmd);
        }

        public void AddCommands(Command[] commands)
        {
            foreach (var cmd in commands)
                AddCommand(cmd);
        }
    }
}
