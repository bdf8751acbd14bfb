using System;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Commands;
using DRANOZA.Alvirex.Library.Services;
using Xunit;

namespace DRANOZA.Parnian.Tests.Library
{
    public class CommandTests
    {
        static CaptureLogger Run(string line)
        {
            var logger = new CaptureLogger();
            var commander = new Commander { Logger = logger };
            Assert.True(commander.Execute(line));
            return logger;
        }

        [Fact]
        public void HelpListsEveryCommandOrDescribesOne()
        {
            var all = Run("help").Text;
            Assert.Contains("ExecuteMethod", all);
            Assert.Contains("BeldeToTest", all);

            var one = Run("HELP ExecuteMethod").Text;
            Assert.Contains("/Assembly=", one);
            Assert.DoesNotContain("BeldeToTest", one);
        }

        [Fact]
        public void ExecuteMethodInvokesTheNamedStaticMethod()
        {
            var asm = typeof(ExecuteMethodTarget).Assembly.GetName().Name;
            Run("ExecuteMethod Remember /Assembly=" + asm + " /Type=" + typeof(ExecuteMethodTarget).FullName + " /Argument=abc");
            Assert.Equal("abc", ExecuteMethodTarget.LastArgument);
        }

        [Fact]
        public void UnknownCommandsAndFailingMethodsAreLoggedAsErrors()
        {
            Assert.Contains("ERROR Error No such command.", Run("nothing").Text);
            Assert.Contains("ERROR", Run("ExecuteMethod X /Assembly=no.such.assembly /Type=T").Text);
        }

        [Fact]
        public void BeldeToTestReportsTheRiders()
        {
            Assert.Contains("rider(s) found.", Run("BeldeToTest").Text);
        }
    }

    public class DiagnosticsTests
    {
        class Item : IDiagnosticsItem
        {
            public Func<bool> Run;
            public string Caption { get { return "x"; } }
            public string Description { get { return "x"; } }
            public DiagnosticsStatus Status { get; set; }
            public bool IsMandatory { get; set; }
            public bool IsMandatoryUninstall { get; set; }
            public bool Install() { return Run(); }
            public bool Uninstall() { return Run(); }
        }

        [Fact]
        public void OnlyMandatoryFailuresFailTheRun()
        {
            var ok = new Item { Run = () => true };
            var optionalFails = new Item { Run = () => false };
            var mandatoryThrows = new Item { Run = () => { throw new InvalidOperationException(); }, IsMandatory = true };
            var items = new DiagnosticsItems { ok, optionalFails };
            Assert.True(items.Install());
            Assert.Equal(new[] { 1, 1, 0 }, new[] { items.SucessCount, items.WarningCount, items.ErrorCount });

            items.Add(mandatoryThrows);
            Assert.False(items.Install());
            Assert.Equal(DiagnosticsStatus.InError, mandatoryThrows.Status);
            // Uninstall judges by IsMandatoryUninstall, so the same failure is only a warning there.
            Assert.True(items.Uninstall());
            Assert.Equal(2, items.WarningCount);
        }
    }

    public class ServiceRuleTests
    {
        [Fact]
        public void RemoteInfoIsParsedFromTheReply()
        {
            var info = new ParnianProcessRemoteInfo("Process Name=w3wp\r\nProcess ID=42\r\nActiveModule=CRM2016\r\n");
            Assert.Equal("w3wp", info.Name);
            Assert.Equal("42", info.ProcessIdString);
            Assert.Equal("CRM2016", info.ActiveModule);
            Assert.Equal("", info.GetInfo("Missing"));
        }

        [Fact]
        public void ObjectFactoryCreatesOnlyWhenAskedAndKnown()
        {
            var f = new ObjectFactory();
            Assert.Null(f.GetObject<IUtilityService>(true));
            f.SetObjectCreator<IUtilityService, UtilityService>();
            Assert.Null(f.GetObject<IUtilityService>());
            var created = f.GetObject<IUtilityService>(true);
            Assert.NotNull(created);
            Assert.Same(created, f.GetObject<IUtilityService>(true));
            f.ResetObjects();
            Assert.NotSame(created, f.GetObject<IUtilityService>(true));
        }

        [Fact]
        public void ResourceNamesKeepTheirLastTwoParts()
        {
            Assert.Equal("Default.htm", Utility.ExtractFileName("DRANOZA.Alvirex.src.Library.HTML.Default.htm"));
            Assert.Equal("a.b", Utility.ExtractFileName("a.b"));
        }

        [Fact]
        public void ModuleEnableIsKeptButNeverLicensed()
        {
            var module = new TestModule("RULEMODULE");
            Assert.True(module.DoEnable());
            Assert.True(module.IsEnabled && module.IsValid);
            Assert.False(module.Islicensed);
            Assert.False(module.IsActive);
            Assert.True(module.DoDisable());
            Assert.False(module.IsEnabled);
        }
    }
}

namespace DRANOZA.Parnian.Tests.Library
{
    using DRANOZA;
    using DRANOZA.Alvirex.Net20;

    public class LibraryContextTests
    {
        [Fact]
        public void LibraryModuleIsEnabledAndDisabledThroughTheApplication()
        {
            GNLibInstance.Initialize(false, null);
            var app = GlobalContextNet20.GetContext<IParnianModuleContext>(false).ApplicationServices;
            Assert.True(app.EnableLibraryModule());
            Assert.True(app.IsLibraryModuleActive());
            Assert.True(app.DisableLibraryModule());
            Assert.False(app.IsLibraryModuleActive());
        }
    }
}
