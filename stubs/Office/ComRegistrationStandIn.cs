// Stand-in for Windows COM registration (regsvr32 and the self-registration of the native Office
// add-in DRANOZA.Parnian.Office32/64.dll, ProgID Parnian.Connect): registering writes the ProgID and
// CLSID keys under Software\Classes of HKCU (and HKLM for all users) in the registry, and the
// queries read them back.
using System;
using System.IO;
using DRANOZA.Alvirex.Library.Services;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Office.StandIn
{
    public class ComRegistrationStandIn : IComRegisterationHelper
    {
        public const string AddinProgId = "Parnian.Connect";
        public static readonly Guid AddinClsid = new Guid("00E66C14-6A56-4B8A-A731-7BA000524A47");

        static bool IsAddinFile(string file)
        {
            var name = Path.GetFileName(file ?? "");
            return name.StartsWith("DRANOZA.Parnian.Office", StringComparison.OrdinalIgnoreCase) && (name.EndsWith("32.dll", StringComparison.OrdinalIgnoreCase) || name.EndsWith("64.dll", StringComparison.OrdinalIgnoreCase));
        }

        static void Write(RegistryKey root, string file)
        {
            using (var k = root.CreateSubKey(@"Software\Classes\" + AddinProgId + @"\CLSID"))
                k.SetValue(null, AddinClsid.ToString("B"));
            using (var k = root.CreateSubKey(@"Software\Classes\CLSID\" + AddinClsid.ToString("B") + @"\InprocServer32"))
                k.SetValue(null, file);
        }

        static void Delete(RegistryKey root)
        {
            root.DeleteSubKeyTree(@"Software\Classes\" + AddinProgId, false);
            root.DeleteSubKeyTree(@"Software\Classes\CLSID\" + AddinClsid.ToString("B"), false);
        }

        /// <summary>Like regsvr32 /i:user, then regsvr32 for all users; only the add-in files register.</summary>
        public bool Register(string FileName, bool RegisterForAllUsers)
        {
            if (!IsAddinFile(FileName)) return false;
            Write(Registry.CurrentUser, FileName);
            if (RegisterForAllUsers) Write(Registry.LocalMachine, FileName);
            return true;
        }

        public bool Unregister(string FileName)
        {
            if (!IsAddinFile(FileName)) return false;
            Delete(Registry.CurrentUser);
            Delete(Registry.LocalMachine);
            return true;
        }

        public bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser, bool SysWow64, out string DllFilePath)
        {
            DllFilePath = "";
            var root = CurrentUser ? Registry.CurrentUser : Registry.LocalMachine;
            Guid clsid;
            if (!Guid.TryParse(ProgOrCLSID, out clsid))
            {
                using (var k = root.OpenSubKey(@"Software\Classes\" + ProgOrCLSID + @"\CLSID"))
                    if (k == null || !Guid.TryParse(k.GetValue(null) as string, out clsid)) return false;
            }
            var path = @"Software\Classes\" + (SysWow64 ? @"Wow6432Node\" : "") + @"CLSID\" + clsid.ToString("B") + @"\InprocServer32";
            using (var k = root.OpenSubKey(path))
                DllFilePath = k?.GetValue(null) as string ?? "";
            return DllFilePath != "";
        }

        public bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser)
        {
            string path;
            return IsComServerRegistered(ProgOrCLSID, CurrentUser, false, out path);
        }

        public bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser, bool SysWow64)
        {
            string path;
            return IsComServerRegistered(ProgOrCLSID, CurrentUser, SysWow64, out path);
        }
    }
}
