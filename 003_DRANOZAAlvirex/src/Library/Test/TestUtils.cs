using System;
using System.Diagnostics;
using System.IO;

namespace DRANOZA.Alvirex.Library.Test
{
    /// <summary>
    /// Start-up helpers for a developer's machine: the native files of the build drop are copied
    /// from the public folder next to the program before the library loads them.
    /// </summary>
    public static class TestUtils
    {
        /// <summary>True when the program runs under a debugger (a developer's session).</summary>
        public static bool IsDevEnvironment()
        {
            return Debugger.IsAttached;
        }

        /// <summary>The machine's public folder (%PUBLIC%), or the common documents folder.</summary>
        public static string GetPublicFolder()
        {
            var folder = Environment.GetEnvironmentVariable("PUBLIC");
            if (string.IsNullOrEmpty(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            return folder;
        }

        /// <summary>
        /// Copies each named file from &lt;public&gt;\folder to the program folder when the source is
        /// newer; returns the number of files copied. Missing sources are skipped.
        /// </summary>
        public static int CopyFromPublicFolder(string folder, string[] fileNames)
        {
            int copied = 0;
            var source = Path.Combine(GetPublicFolder() ?? "", folder ?? "");
            var target = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var name in fileNames ?? new string[0])
            {
                var from = Path.Combine(source, name);
                var to = Path.Combine(target, name);
                if (!File.Exists(from))
                    continue;
                if (File.Exists(to) && File.GetLastWriteTimeUtc(to) >= File.GetLastWriteTimeUtc(from))
                    continue;
                File.Copy(from, to, true);
                copied++;
            }
            return copied;
        }

        /// <summary>Registers a COM server from the program folder (regsvr32); false where that cannot run.</summary>
        public static bool RegisterCom(string fileName)
        {
            try
            {
                return NativeLibraryHelper.RegisterServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
            }
            catch
            {
                return false;
            }
        }
    }
}
