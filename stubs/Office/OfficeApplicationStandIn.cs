// Stand-in for an installed desktop Office application (Word, Excel, Project...): installing writes
// the InstallRoot key Office writes (HKLM\SOFTWARE\Microsoft\Office\<n>.0\<App>\InstallRoot, Path) and
// creates the folder; starting reads the add-in's LoadBehavior as Office does (HKCU before HKLM) and, when
// it is 3, loads the add-in, which creates its managed call-back (OfficeManagedComHelper) by class name.
using System;
using System.IO;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Office.StandIn
{
    public static class OfficeApplicationStandIn
    {
        public const string CallbackAssembly = "DRANOZA.Parnian.Office";
        public const string CallbackClass = "DRANOZA.Alvirex.Office.OfficeManagedComHelper";

        static string InstallRootKey(string app, int version)
            => string.Format(@"SOFTWARE\Microsoft\Office\{0}.0\{1}\InstallRoot", version, app);

        static string AddinKey(string app)
            => @"SOFTWARE\Microsoft\Office\" + (app == "Project" ? "MS Project" : app) + @"\Addins\Parnian.Connect";

        public static string Install(string app, int version, string folder)
        {
            Directory.CreateDirectory(folder);
            using (var k = Registry.LocalMachine.CreateSubKey(InstallRootKey(app, version)))
                k.SetValue("Path", folder);
            return folder;
        }

        public static void Uninstall(string app, int version)
        {
            Registry.LocalMachine.DeleteSubKeyTree(InstallRootKey(app, version), false);
        }

        /// <summary>The LoadBehavior Office applies: the per-user value when present, else the machine value.</summary>
        public static int? GetLoadBehavior(string app)
        {
            foreach (var root in new[] { Registry.CurrentUser, Registry.LocalMachine })
                using (var k = root.OpenSubKey(AddinKey(app)))
                {
                    var v = k?.GetValue("LoadBehavior");
                    if (v != null) return Convert.ToInt32(v);
                }
            return null;
        }

        /// <summary>Starts the application; returns the add-in's call-back when the add-in loads, else null.</summary>
        public static object Start(string app)
        {
            if (GetLoadBehavior(app) != 3) return null;
            return Activator.CreateInstance(CallbackAssembly, CallbackClass).Unwrap();
        }
    }
}
