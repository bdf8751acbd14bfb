/*
 * Defines the Command base that each console command derives from, plus the concrete commands.
 * Commander sets commander and calls Execute. The base Execute copies commander.Logger into
 * logger, which PrintHelp, SyntaxError, Debug and Talk all use, so overrides call it first.
 * Commands read their options through commander.GetStringArg, where the key equal to the command's
 * own name holds the first value on the line.
 */
using System;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Library.Commands
{
    public class Command
    {
        /// <summary>
        /// The key AllCommands registers this command under; lookups on it ignore case.
        /// </summary>
        public string cmd = "";
        public string Help = "";
        public string Description = "";

        public string[] SubCommands =new string[]{""};
        public string[] Arguments ={""};
        public Commander commander;



        protected ILogger logger = null;

        public void PrintHelp()
        {
            logger.Talk("",Description);
            logger.Talk("", Help);
        }

        /// <summary>
        /// Prints the message and the help, then throws, so Commander.Execute logs the error and
        /// the rest of the command is skipped.
        /// </summary>
        public void SyntaxError()
        {
            logger.Talk("", "Syntax Error \r\n");

            PrintHelp();
            throw new Exception("Syntax Error");
        }


        public virtual bool Execute(Commander commander)
        {
            logger = commander.Logger;
            return true;
        }


        public void Debug(string fmt, params object[] args)
        {
            logger.Debug(this.cmd, fmt, args);
        }

        public void Talk(string fmt, params object[] args)
        {
            logger.Talk(this.cmd, fmt, args);
        }
      

    }
    
    public class HelpCommand : Command
    {
        public HelpCommand()
        {
            cmd = DRANOZA.Alvirex.Resources.Common.CMD_HELP;
            Description = DRANOZA.Alvirex.Resources.Common.CMD_HELP_DESCRIPTION;
            Help = DRANOZA.Alvirex.Resources.Common.CMD_HELP_HELP;
        }

        public override bool Execute(Commander commander)
        {

            
            base.Execute(commander);
            // The args keys are upper-cased, but the dictionary ignores case, so cmd still finds
            // the value typed after the command name; that value names the command to describe.
            String CommandName = commander.GetStringArg(cmd);
            Command found = null;
            if (!String.IsNullOrEmpty(CommandName))
                found = commander.m_AllCommands.FindCommand(CommandName);
            if (found != null)
            {
                Talk(string.Format("{0} \r\n {1} \r\n", found.Description, found.Help));
            }
            else
            {
                // When no name is given, or the name matches no command, every registered command
                // is listed with its description.
                foreach (var cmd in commander.m_AllCommands.Commands.Values)
                {
                    Talk(string.Format("{0} \t --{1} \r\n", cmd.cmd, cmd.Description));
                }
            }
            return true;
        }

    }
    
    public class BeldeToTestCommand : Command
    {
        public BeldeToTestCommand()
        {
            cmd = "BeldeToTest";
            Description = "Used in BeldeTo Test";
            Help = "";
        }

        public override bool Execute(Commander commander)
        {
            base.Execute(commander);
            Library.MockTest.TestClass.TestMocks(logger);
            // Returns false after running the mocks; Commander.Execute does not use the result.
            return false;
        }

    }
    
    public class ExecuteMethodCommand : Command
    {
        public ExecuteMethodCommand()
        {
            cmd = DRANOZA.Alvirex.Resources.Common.CMD_EXECUTE_METHOD;
            Description = DRANOZA.Alvirex.Resources.Common.CMD_EXECUTE_METHOD_DESCRIPTION;
            Help = DRANOZA.Alvirex.Resources.Common.CMD_EXECUTE_METHOD_HELP;
        }

        public override bool Execute(Commander commander)
        {
            base.Execute(commander);
            var res = false;

            string funcName = cmd;
            try
            {
                logger.Start(funcName, "");
                // The method name is the value after the command name; Assembly, Type and Argument
                // come from the options with those names.
                var method = commander.GetStringArg(this.cmd);
                var assemblyName = commander.GetStringArg("Assembly");
                var arg = commander.GetStringArg("Argument");
                var typeName = commander.GetStringArg("Type");

                logger.Talk(funcName, "Trying to execute Method:{0} in class:{1} in assembly {2} with Argument {3}", method, typeName, assemblyName, arg);
                logger.Talk(funcName, "Loading Assembly:{0}",assemblyName);
                var a = System.Reflection.Assembly.Load(assemblyName);
                logger.Talk(funcName, "Loading type :{0}", typeName);
                // Assembly.GetType returns null when the type is not found, and t is passed to
                // InvokeHelper as it is.
                Type t = a.GetType(typeName);

                var helper = new InvokeHelper(t);
                logger.Talk(funcName, "Invoking method :{0}", method);
                helper.Invoke(method,arg);


            }
            catch (Exception e)
            {
                logger.ReturnsWithError(funcName, "{0}", e.Message);
                // The exception is logged here and rethrown, so Commander.Execute logs it again.
                throw;
            }

            logger.Returns(res, funcName);

            // res is never set to true, so a successful call also returns false.
            return res;
        }

    }

    public class ExecuteModuleCommand : Command
    {
        /// <summary>
        /// Has no behaviour of its own and is not among the commands GetAllCommands registers.
        /// </summary>
        public ExecuteModuleCommand()
        {
        }
    }
}
