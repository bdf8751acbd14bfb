/*
 * Writes an assembly's embedded resources out as files under the user's local application data and
 * reports whether the native library is available. ExtractHTMLResources creates the target folder
 * and gets a per-assembly subfolder from CreateResourceDirectory. It then shortens each manifest
 * resource name with ExtractFileName and writes each stream with WriteStreamToFile, which skips
 * files whose size already matches. Errors become a false result rather than an exception.
 */
using System;
using System.IO;

using System.Reflection;
using System.Windows.Forms;

using System.Drawing.Design;

using Interop.AlvirexNativeLibrary;

namespace DRANOZA.Alvirex.Library
{
    public class Utility
    {
        /// <summary>
        /// Only checks that the native class can be constructed; unlike NativeLibraryHelper, it
        /// does not call Initialize.
        /// </summary>
        private static bool _IsAlvirexNativeAvailable()
        {
            try
            {
                AlvirexNativeInstanceClass alvirexInstance = new AlvirexNativeInstanceClass();

                return true;
            }
            catch
            {
            }
            return false;
        }

        private static bool m_IsAlvirexNativeAvailable = false;


        /// <param name="foldername">could be empty
        /// or it could be a directory relative to LocalApplicationData</param>
        public static bool ExtractHTMLResources(Assembly assembly, string foldername)
        {
            bool ret = true;
            try
            {
                // An empty foldername leaves just LocalApplicationData followed by a trailing
                // backslash.
                string localAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + "\\"+foldername;
                Directory.CreateDirectory(localAppData);
                string[] res = assembly.GetManifestResourceNames();

                // This library's own resources go straight into the folder; any other assembly
                // gets a subfolder named after it.
                string xx =CreateResourceDirectory(localAppData, assembly);
                if (string.IsNullOrEmpty(xx))
                    throw new IOException(string.Format("Cannot create directory."));
                string[] names = assembly.GetManifestResourceNames();
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    string resName = ExtractFileName(name);                    
                    Stream stream=assembly.GetManifestResourceStream(name);
                    string fName = Path.Combine(xx, resName);
                    // WriteStreamToFile is evaluated before "&& ret", so every resource is still
                    // written after an earlier one fails.
                    ret = WriteStreamToFile(stream, fName) && ret;
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        public static string CreateResourceDirectory(string rootPath, Assembly assembly)
        {
            string dirName = "";
            if (assembly.GetName().Name == typeof(Utility).Assembly.GetName().Name)
                dirName = rootPath;
            else
                dirName = Path.Combine(rootPath, assembly.GetName().Name);

            if (Directory.Exists(dirName))
                return dirName;

            // Creation errors are swallowed; the existence check that follows decides, and an
            // empty string signals failure.
            try
            {
                Directory.CreateDirectory(dirName);
            }
            catch
            {
            }

            if (Directory.Exists(dirName))
                return dirName;

            return "";
        }

        public static string ExtractFileName(string ResourceManifestName)
        {
            // Keeps the last two dot-separated parts: "Res.Sub.page.html" gives "page.html",
            // "Res.min.js" gives "min.js", and a name with at most one dot is returned unchanged.
            string[] split = ResourceManifestName.Split('.');
            if (split.Length > 2)
            {
                return split[split.Length - 2] + "." + split[split.Length - 1];
            }
            return ResourceManifestName;
        }

        /// <summary>
        /// Reads until count bytes are filled or the stream ends, as Read may return fewer bytes
        /// than asked. Returns the number of bytes read.
        /// </summary>
        public static int ReadFully(Stream stream, byte[] buffer, int count)
        {
            // Example: for count 10, reads of 4 and then 6 return 10; if the stream ends after the
            // first 4 bytes, 4 is returned.
            int total = 0;
            while (total < count)
            {
                int n = stream.Read(buffer, total, count - total);
                if (n <= 0)
                    break;
                total += n;
            }
            return total;
        }

        public static bool WriteStreamToFile(Stream stream,string fileName)
        {
            bool ret = true;
            try
            {
                long cur = 0;
                // A missing file counts as length 0, so an empty resource is never created.
                if(File.Exists(fileName))
                {
                    FileInfo fi = new FileInfo(fileName);
                    cur = new FileInfo(fileName).Length;
                }

                // Only sizes are compared, so an existing file with the same length but different
                // content is left as is.
                if (cur == stream.Length)
                    return ret;
                byte[] buffer = new byte[8192];
                // FileMode.Create truncates any existing file before the copy loop rewrites it in
                // 8192-byte chunks.
                FileStream fStream = new FileStream(fileName, FileMode.Create);
                int len;
                while ((len = stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    fStream.Write(buffer, 0, len);
                }
                fStream.Close();
            }
            catch
            {
                ret =false;
            }
            return ret;
        }

        public static bool IsAlvirexLibraryAvailable
        {
            get
            {
                // Reads availability from the global services object rather than
                // NativeLibraryHelper; Logger.GetLogger(string) relies on this value.
                return GlobalInsance.Default.NativeLibraryServices.IsNativeLibraryAvailable;
            }
        }

    }
}
