using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;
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
        public void Saved_configuration_is_kept_as_json_in_the_users_registry()
        {
            var settings = SimpleConfiguration<CoreTestSettings>.Current;
            settings.Url = "http://saved.example:5000";
            settings.Port = 5001;
            settings.Save();

            using (var key = Registry.CurrentUser.OpenSubKey(ContextConfiguration.RegistryPath))
            {
                var json = (string)key.GetValue(ContextConfiguration.RegistryValue);
                Assert.Contains("\"Url\":\"http://saved.example:5000\"", json);
                Assert.Contains("\"Port\":5001", json);
            }
        }
    }
}
