// Stand-in for Windows fusion.dll (the Global Assembly Cache COM API: CreateAssemblyCache,
// CreateAssemblyEnum, IAssemblyCache, IAssemblyEnum, IAssemblyName). It hands every call on to
// Mono's gacutil (-i install, -u uninstall, -l list); a delay-signed assembly whose strong-name
// verification is skipped, which gacutil refuses and fusion takes, is put into the cache's folders.
// GacUtilPath and GacRoot (gacutil -root) are settings, so a run can point the cache at a private folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Library.GAC
{
    public interface IAssemblyName
    {
        int GetDisplayName(StringBuilder szDisplayName, ref uint pccDisplayName, Enum dwDisplayFlags);
    }

    public interface IAssemblyEnum
    {
        int GetNextAssembly(IntPtr pvReserved, out IAssemblyName ppName, uint dwFlags);
        int Reset();
    }

    public interface IAssemblyCache
    {
        int InstallAssembly(uint dwFlags, string pszManifestFilePath, Array pRefData);
        int UninstallAssembly(uint dwFlags, string pszAssemblyName, Array pRefData, out uint pulDisposition);
    }

    public static class AssemblyCache
    {
        public static readonly Guid FUSION_REFCOUNT_OPAQUE_STRING_GUID = new Guid("2ec93463-b0c3-45e1-8364-327e96aea856");

        /// <summary>The gacutil to run (Mono's by default).</summary>
        public static string GacUtilPath = "gacutil";

        /// <summary>Optional gacutil -root folder; null means the machine's cache.</summary>
        public static string GacRoot = Environment.GetEnvironmentVariable("PARNIAN_GAC_ROOT");

        public static IAssemblyCache CreateAssemblyCache() { return new GacUtilCache(); }

        public static IAssemblyEnum CreateGACEnum() { return new GacUtilEnum(); }

        /// <summary>Runs gacutil with the given arguments (plus -root when set); returns the exit code.</summary>
        internal static int Run(string args, out string output)
        {
            if (!string.IsNullOrEmpty(GacRoot)) args += " -root \"" + GacRoot + "\"";
            var psi = new ProcessStartInfo(GacUtilPath, args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (var p = Process.Start(psi))
            {
                output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Fusion takes a delay-signed assembly when strong-name verification is skipped for it
        /// (HKLM\Software\Microsoft\StrongName\Verification\&lt;name or *&gt;,&lt;token&gt;); gacutil never
        /// does, so such a file is put into the cache's folder layout here.
        /// </summary>
        internal static bool InstallSkippingVerification(string path)
        {
            var name = AssemblyName.GetAssemblyName(path);
            var token = string.Concat((name.GetPublicKeyToken() ?? new byte[0]).Select(b => b.ToString("x2")));
            var skipped = token.Length > 0 && new[] { RegistryView.Registry64, RegistryView.Registry32 }.Any(view =>
            {
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(@"Software\Microsoft\StrongName\Verification"))
                    return key != null && key.GetSubKeyNames().Any(k => k.Equals("*," + token, StringComparison.OrdinalIgnoreCase)
                        || k.Equals(name.Name + "," + token, StringComparison.OrdinalIgnoreCase));
            });
            if (!skipped) return false;
            var root = string.IsNullOrEmpty(GacRoot) ? Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location)) : Path.Combine(GacRoot, "mono");
            var folder = Path.Combine(root, "gac", name.Name, string.Format("{0}_{1}_{2}", name.Version, name.CultureName, token));
            Directory.CreateDirectory(folder);
            File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
            return true;
        }
    }

    internal class GacUtilCache : IAssemblyCache
    {
        public int InstallAssembly(uint dwFlags, string pszManifestFilePath, Array pRefData)
        {
            string output;
            int code = AssemblyCache.Run(string.Format("-i \"{0}\"", pszManifestFilePath), out output);
            if (output.IndexOf("delay-signed", StringComparison.OrdinalIgnoreCase) >= 0 && AssemblyCache.InstallSkippingVerification(pszManifestFilePath))
                return 0;
            // gacutil returns 0 even for some refusals, so its message is checked as well.
            return code == 0 && output.IndexOf("Failure", StringComparison.OrdinalIgnoreCase) < 0 ? 0 : unchecked((int)0x80131044);
        }

        public int UninstallAssembly(uint dwFlags, string pszAssemblyName, Array pRefData, out uint pulDisposition)
        {
            string output;
            int code = AssemblyCache.Run(string.Format("-u \"{0}\"", pszAssemblyName), out output);
            // gacutil reports "Assemblies uninstalled = N"; N is 0 when nothing matched the name.
            var m = System.Text.RegularExpressions.Regex.Match(output, @"Assemblies uninstalled = (\d+)");
            bool removed = code == 0 && m.Success && m.Groups[1].Value != "0";
            pulDisposition = removed ? 1u : 3u; // IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED / _ALREADY_UNINSTALLED
            return removed ? 0 : 1;
        }
    }

    internal class GacUtilName : IAssemblyName
    {
        readonly string _name;
        public GacUtilName(string name) { _name = name; }
        public int GetDisplayName(StringBuilder szDisplayName, ref uint pccDisplayName, Enum dwDisplayFlags)
        {
            szDisplayName.Length = 0;
            szDisplayName.Append(_name);
            pccDisplayName = (uint)_name.Length + 1;
            return 0;
        }
    }

    internal class GacUtilEnum : IAssemblyEnum
    {
        List<string> _names;
        int _index;

        void Load()
        {
            _names = new List<string>();
            string output;
            AssemblyCache.Run("-l", out output);
            // gacutil -l prints one display name per line between its header and the count line.
            foreach (var line in output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var l = line.Trim();
                if (l.Contains(", Version=")) _names.Add(l);
            }
        }

        public int GetNextAssembly(IntPtr pvReserved, out IAssemblyName ppName, uint dwFlags)
        {
            if (_names == null) Load();
            ppName = _index < _names.Count ? new GacUtilName(_names[_index++]) : null;
            return ppName == null ? 1 : 0;
        }

        public int Reset()
        {
            _names = null;
            _index = 0;
            return 0;
        }
    }
}
