using System;
using System.IO;
using System.Reflection;
using DRANOZA.Alvirex.Library.GAC;
using DRANOZA.Alvirex.Library.Services;
using Xunit;

namespace DRANOZA.Parnian.Tests.Library
{
    public class GacTests
    {
        [Fact]
        public void InstallQueryUninstallGoThroughGacutil()
        {
            var root = Path.Combine(Path.GetTempPath(), "gac-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var saved = AssemblyCache.GacRoot;
            AssemblyCache.GacRoot = root;
            try
            {
                var service = new GacService();
                var assembly = typeof(Xunit.FactAttribute).Assembly;
                var name = assembly.GetName();
                Assert.False(service.IsInstalled(name));
                Assert.True(service.Install(assembly));
                Assert.True(GACHelper.IsInGac(name, true));
                Assert.True(service.Uninstall(name));
                Assert.False(service.IsInstalled(name));
                Assert.False(service.Uninstall(name));
            }
            finally
            {
                AssemblyCache.GacRoot = saved;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void InstallOfAMissingFileFails()
        {
            Assert.False(new GacService().Install("/nonexistent/x.dll"));
        }
    }
}
