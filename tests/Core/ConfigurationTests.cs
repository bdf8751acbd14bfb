using DRANOZA.Alvirex.ServiceContext;
using Xunit;

namespace DRANOZA.Parnian.Tests.Core
{
    public class CoreTestSettings : SimpleConfiguration<CoreTestSettings>
    {
        public string Url { get; set; }
        public int Port { get; set; }

        public override void ResetToDefaults()
        {
            Url = "http://localhost";
            Port = 80;
            Persistancy = ConfigurationPersistancyOptions.User;
        }
    }

    [Collection("GlobalContext")]
    public class ConfigurationTests
    {
        [Fact]
        public void Saved_configuration_is_read_back_after_the_store_is_reloaded()
        {
            var settings = SimpleConfiguration<CoreTestSettings>.Current;
            settings.Url = "http://saved.example:5000";
            settings.Port = 5000;
            settings.Save();

            // Forget everything held in memory, as a new process would.
            ContextConfiguration.Reload();
            SimpleConfiguration<CoreTestSettings>.GetProvider = null;

            var read = SimpleConfiguration<CoreTestSettings>.Current;
            Assert.NotSame(settings, read);
            Assert.Equal("http://saved.example:5000", read.Url);
            Assert.Equal(5000, read.Port);

            // A block never saved starts from its defaults.
            read.Url = "http://unsaved";
            ContextConfiguration.Reload();
            SimpleConfiguration<CoreTestSettings>.GetProvider = null;
            Assert.Equal("http://saved.example:5000", SimpleConfiguration<CoreTestSettings>.Current.Url);
        }
    }
}
