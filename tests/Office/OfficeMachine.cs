using System;
using System.IO;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Office;
using DRANOZA.Alvirex.Office.StandIn;
using Microsoft.Win32;
using Xunit;

namespace DRANOZA.Parnian.Tests.Office
{
    [CollectionDefinition("Office", DisableParallelization = true)]
    public class OfficeCollection { }

    /// <summary>
    /// The machine the Office tests run on: the library started once, the add-in's COM registration
    /// going to its stand-in, and Office applications installed (stand-in) and removed per test.
    /// </summary>
    public abstract class OfficeMachine : IDisposable
    {
        static bool _started;
        protected const string Word = "Word", Excel = "Excel";

        protected OfficeMachine()
        {
            if (!_started)
            {
                _started = true;
                GNLibInstance<GNLib20, IGNLibInstance>.Initialize(false, x => x.ApplicationName = "OfficeTests");
                ((IServiceContext)GNLibInstance<GNLib20, IGNLibInstance>.Context).Registrar.Register<IComRegisterationHelper, ComRegistrationStandIn>(DependencyLifetime.Singleton);
            }
            Clean();
        }

        protected static string Install(string app)
            => OfficeApplicationStandIn.Install(app, 16, Path.Combine(Path.GetTempPath(), "OfficeStandIn", app));

        /// <summary>The add-in key as OfficeHelper opens it (HKLM of a 64-bit Office is the plain path here).</summary>
        protected static AddinRegistryHelper Key(OfficeApplicationNames app, bool currentUser)
            => AddinRegistryHelper.Create(app, Bitness.X64, currentUser, false, false);

        protected static string Resiliency(string app) => @"SOFTWARE\Microsoft\Office\16.0\" + app + @"\Resiliency";

        static void Clean()
        {
            foreach (var app in new[] { Word, Excel })
            {
                OfficeApplicationStandIn.Uninstall(app, 16);
                foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                {
                    root.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office\" + app + @"\Addins\Parnian.Connect", false);
                    root.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\Microsoft\Office\" + app + @"\Addins\Parnian.Connect", false);
                    root.DeleteSubKeyTree(Resiliency(app), false);
                }
            }
            using (var run = Registry.CurrentUser.CreateSubKey(DRANOZA.Alvirex.Office.Helpers.WindowsStartupHelper.RunKey))
                run.DeleteValue(DRANOZA.Alvirex.Office.Helpers.ParnianStartUpHelper.EntryName, false);
        }

        public void Dispose() => Clean();
    }
}
