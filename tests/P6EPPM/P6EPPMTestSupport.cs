using System;
using System.IO;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.P6EPPM;
using DRANOZA.Alvirex.ServiceContext;
using OpenSource;
using Xunit;

namespace DRANOZA.Parnian.Tests.P6EPPM
{
    /// <summary>
    /// Starts the library as the P6EPPM console does, with the service table in a folder of the test's.
    /// </summary>
    public class P6EPPMFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "p6eppm-" + Guid.NewGuid().ToString("N"));

        public P6EPPMFixture()
        {
            Directory.CreateDirectory(Folder);
            ServiceInstaller.StateFolder = Path.Combine(Folder, "scm");
            DRANOZA.Alvirex.Net20.GN_Library_Net20.Initialize(false, x => x.ApplicationName = "P6EPPM");
            Assert.NotNull(Services); // the module's context, as the console's start creates it
        }

        public string WorkingFolder { get { return Configuration.GetWorkingFolderFullPath(); } }

        public P6EPPMConfiguration Configuration { get { return SimpleConfiguration<P6EPPMConfiguration>.Current; } }

        public IP6EPPMServices Services { get { return GlobalContext.Current.Extensions.GetP6EPPMServices(); } }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); Directory.Delete(WorkingFolder, true); } catch { }
        }
    }

    [CollectionDefinition("P6EPPM")]
    public class P6EPPMCollection : ICollectionFixture<P6EPPMFixture> { }
}
