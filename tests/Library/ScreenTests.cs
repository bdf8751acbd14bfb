using System;
using System.Windows.Forms;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Controls;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using Xunit;

namespace DRANOZA.Parnian.Tests.Library
{
    /// <summary>Each screen the library opens constructs and shows (under Xvfb, without a browser engine).</summary>
    public class ScreenTests
    {
        [Fact]
        public void ModuleBaseFormOpens()
        {
            var form = new ModuleBaseForm(new TestModule());
            form.Run(ModuleBaseForm.FormMode.Diagnostics, false);
            Assert.Equal(ModuleBaseForm.FormMode.FM_DIAGONIZE, form.Mode);
            Assert.NotNull(form.Diagnostics.Items);
            form.Close();
        }

        [Fact]
        public void NotificationFormOpens()
        {
            var form = new NotificationForm();
            form.Display(new DisplayNotificationOptions { Message = "hello", TopicName = "t" });
            Application.DoEvents();
            Assert.True(form.Visible);
            Assert.Equal("hello", form.Message);
            form.Close();
        }

        [Fact]
        public void ConsoleFormOpensAndRunsCommands()
        {
            var form = new ConsoleForm();
            form.Show();
            form.Execute("help");
            Assert.Contains("ExecuteMethod", form.Output);
            form.Close();
        }
    }
}
