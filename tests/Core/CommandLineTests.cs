using System.Collections.Generic;
using DRANOZA.Alvirex.Attributes;
using DRANOZA.Alvirex.CommandParser;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Net20;
using Xunit;

namespace DRANOZA.Parnian.Tests.Core
{
    [Command("CoreGreet", "Greets someone.", "Usage: CoreGreet [name] /times [count] /loud")]
    public class CoreGreetCommand
    {
        [CommandArgument(true)]
        public string Name { get; set; }
        public int Times { get; set; }
        public bool Loud { get; set; }
    }

    [Command("CoreDeploy", "Deploys.", "Usage: CoreDeploy /target [folder]")]
    public class CoreDeployCommand
    {
        [CommandArgument(Required = true)]
        public string Target { get; set; }
    }

    public class CoreCommandHandler : IMessageHandler<CoreGreetCommand>, IMessageHandler<CoreDeployCommand>
    {
        public static readonly List<object> Received = new List<object>();
        public void Handle(IMessageContext<CoreGreetCommand> context) { Received.Add(context.GetMessage()); }
        public void Handle(IMessageContext<CoreDeployCommand> context) { Received.Add(context.GetMessage()); }
    }

    [Collection("GlobalContext")]
    public class CommandLineTests : System.IDisposable
    {
        readonly List<string> output = new List<string>();
        readonly ILib20Application app;
        readonly System.Action<string> consoleOutput = Lib20Application.Output;

        public CommandLineTests()
        {
            GNLibInstance.Initialize(false, x => x.ApplicationName = "CoreTests");
            GNLibInstance.Context.Registrar.Register<IMessageHandler<CoreGreetCommand>, CoreCommandHandler>(DependencyLifetime.Singleton);
            GNLibInstance.Context.Registrar.Register<IMessageHandler<CoreDeployCommand>, CoreCommandHandler>(DependencyLifetime.Singleton);
            Lib20Application.Output = output.Add;
            CoreCommandHandler.Received.Clear();
            app = GNLibInstance.Context.Resolve<ILib20Application>();
        }

        public void Dispose()
        {
            Lib20Application.Output = consoleOutput;
        }

        [Fact]
        public void A_command_line_reaches_its_handler_with_the_arguments_filled()
        {
            app.ExecuteCommandLine("coregreet World /times 3 /loud");

            var greet = Assert.IsType<CoreGreetCommand>(Assert.Single(CoreCommandHandler.Received));
            Assert.Equal("World", greet.Name);
            Assert.Equal(3, greet.Times);
            Assert.True(greet.Loud);
            Assert.Empty(output);
        }

        [Fact]
        public void Unknown_disabled_and_incomplete_commands_are_refused_with_their_text()
        {
            var parser = DRANOZA.GlobalContext.GetService<ICommandParser>();
            app.ExecuteCommandLine("NoSuchCommand x");
            Assert.Contains("Unknown command 'NOSUCHCOMMAND'", output[0]);

            app.ExecuteCommandLine("CoreDeploy");
            Assert.Contains("Missing required argument 'Target'", output[1]);
            Assert.Contains("Usage: CoreDeploy /target [folder]", output[2]);

            app.ExecuteCommandLine("CoreGreet x /times many");
            Assert.Contains("Invalid value 'many' for argument 'Times'", output[3]);

            parser.GetCommand("coregreet").Disabled = true;
            try
            {
                app.ExecuteCommandLine("CoreGreet World");
                Assert.Contains("disabled", output[5]);
                app.ExecuteCommandLine("help");
                Assert.DoesNotContain("CoreGreet", output[6]);
                Assert.Contains("CoreDeploy", output[6]);
            }
            finally
            {
                parser.GetCommand("coregreet").Disabled = false;
            }
            Assert.Empty(CoreCommandHandler.Received);
        }

        [Fact]
        public void Parse_splits_switches_into_upper_case_names_and_values()
        {
            var parsed = DRANOZA.GlobalContext.GetService<ICommandParser>().Parse("start /url http://localhost:5000 /p6eppm.url=http://p6 /help");
            Assert.Equal(new[] { "START", "URL", "P6EPPM.URL", "HELP" }, parsed.Arguments.ConvertAll(x => x.Name));
            Assert.Equal("http://localhost:5000", parsed.Arguments[1].Value);
            Assert.Equal("http://p6", parsed.Arguments[2].Value);
            Assert.Null(parsed.Arguments[3].Value);
        }
    }

    static class ListExtensions
    {
        public static List<TOut> ConvertAll<TIn, TOut>(this IList<TIn> list, System.Func<TIn, TOut> convert)
        {
            var result = new List<TOut>();
            foreach (var item in list) result.Add(convert(item));
            return result;
        }
    }
}
