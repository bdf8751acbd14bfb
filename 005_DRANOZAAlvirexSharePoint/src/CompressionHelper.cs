/*
 * Packs a directory tree into one GZip stream and unpacks it again, using its own entry format
 * rather than a zip archive. CompressDirectory walks every file under the input folder and calls
 * CompressFile for each one, which appends the relative path and the file bytes to the shared
 * stream. Each DecompressToDirectory overload opens the stream from a file or a byte array and
 * calls DecompressFile repeatedly. Each call consumes exactly one entry and returns false once
 * fewer than four bytes remain, so entries are read back in the order they were written.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace DRANOZA.Alvirex.SharePoint
{
    public class CompressionHelper
    {
        //Compress File
        public static void CompressFile(string sDir, string sRelativePath, GZipStream zipStream)
        {
            //Compress file name
            char[] chars = sRelativePath.ToCharArray();
            // An entry is a 4-byte char count, then each char as 2 bytes, then a 4-byte content
            // length, then the content. BitConverter uses the machine's byte order, so writer and
            // reader must agree on it. For "a\b.txt" with 10 bytes of content, that is 4 + 14 + 4
            // + 10 = 32 bytes.
            zipStream.Write(BitConverter.GetBytes(chars.Length), 0,
                4);
            foreach (char c in chars)
                zipStream.Write(BitConverter.GetBytes(c), 0,
                2);
            //Compress file content
            byte[] bytes = File.ReadAllBytes(Path.Combine(sDir,
                sRelativePath));
            zipStream.Write(BitConverter.GetBytes(bytes.Length), 0,
                4);
            zipStream.Write(bytes, 0, bytes.Length);
        }
        //Decompress file from zip file
        public static bool DecompressFile(string sDir, GZipStream zipStream, ProgressDelegate progress)
        {
            //Decompress file name
            byte[] bytes = new byte[4];
            int Readed = Library.Utility.ReadFully(zipStream, bytes, 4);
            // A short read here is the only end-of-archive signal, since the stream holds no entry
            // count or terminator.
            if (Readed < 4)
                return false;
            int nLength = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[2];
            StringBuilder sb = new StringBuilder();
            // Rebuilds the name one 2-byte char at a time, mirroring the loop in CompressFile.
            for (int i = 0; i < nLength; i++)
            {
                Library.Utility.ReadFully(zipStream, bytes, 2);
                char c = BitConverter.ToChar(bytes, 0);
                sb.Append(c);
            }
            string sFileName = sb.ToString();
            if (progress != null)
                progress(sFileName);
            //Decompress file content
            bytes = new byte[4];
            Library.Utility.ReadFully(zipStream, bytes, 4);
            int nFileLength = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[nFileLength];
            Library.Utility.ReadFully(zipStream, bytes, nFileLength);
            string sFilePath = Path.Combine(sDir,
                sFileName);
            // The check runs on the combined path because a rooted name or one containing ".."
            // would otherwise resolve outside sDir. It throws instead of returning false, so
            // extraction stops rather than skipping the entry.
            if (!IsInsideDirectory(sDir, sFilePath))
                throw new InvalidDataException("Archive entry '" + sFileName + "' points outside the target directory.");
            string sFinalDir = Path.GetDirectoryName(sFilePath);
            if (!Directory.Exists(sFinalDir))
                Directory.CreateDirectory(sFinalDir);

            using (FileStream outFile = new FileStream(sFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                outFile.Write(bytes, 0, nFileLength);
            return true;
        }
        //Check that a path lies within the given directory
        private static bool IsInsideDirectory(string sBaseDir, string sPath)
        {
            // An empty or null base directory means the current directory.
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sBaseDir) ? "." : sBaseDir);
            // The trailing separator keeps a sibling folder such as C:\outdir from passing as
            // inside C:\out.
            if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                sBase += Path.DirectorySeparatorChar;
            return Path.GetFullPath(sPath).StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
        }
        //Compress directory
        public static void CompressDirectory(string sInDir, string sOutFile, ProgressDelegate progress)
        {
            string[] sFiles = Directory.GetFiles(sInDir, "*.*", SearchOption.AllDirectories);
            // Skips the separator after the root. For "C:\in" (5 chars) the offset is 6, so
            // "C:\in\a\b.txt" becomes "a\b.txt", the name stored in the entry.
            int nDirLen = sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar ? sInDir.Length : sInDir.Length + 1;
            using (FileStream outFile = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
            using (GZipStream zipStream = new GZipStream(outFile, CompressionMode.Compress))
            {
                foreach (string sFilePath in sFiles)
                {
                    string sRelativePath = sFilePath.Substring(nDirLen);
                    if (progress != null)
                        progress(sRelativePath);
                    CompressFile(sInDir, sRelativePath, zipStream);
                }
            }

        }
        //Decompress to Directory
        public static void DecompressToDirectory(string sCompressedFile, string sDir, ProgressDelegate progress)
        {
            using (FileStream inFile = new FileStream(sCompressedFile, FileMode.Open, FileAccess.Read, FileShare.None))
            using (GZipStream zipStream = new GZipStream(inFile, CompressionMode.Decompress, true))
            {
                while (DecompressFile(sDir, zipStream, progress)) ;
            }
        }
        public static void DecompressToDirectory(byte[] zipBytes, string sDir, ProgressDelegate progress)
        {
            using (MemoryStream inFile = new MemoryStream(zipBytes))
            using (GZipStream zipStream = new GZipStream(inFile, CompressionMode.Decompress, true))
            {
                while (DecompressFile(sDir, zipStream, progress)) ;
            }
        }
        //Delegate used when decompressing
        public delegate void ProgressDelegate(string sMessage);
    }
}
