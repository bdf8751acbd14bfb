/*
 * Packs a directory tree into one gzip stream and unpacks it again, using its own record format
 * rather than zip entries. Each record is a 4-byte name length, that many 2-byte chars of the
 * relative path, a 4-byte content length and then the raw content. CompressDirectory writes one
 * record per file through CompressFile. Both DecompressToDirectory overloads call DecompressFile
 * in a loop until it reports that no further length header could be read. Entry names pass through
 * GetPathInsideDirectory before any file is written.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace DRANOZA.Alvirex.CRM2016.Helpers
{
    public class CompressionHelper
    {
        public delegate void ProgressDelegate(string sMessage);

        /// <summary>
        /// Writes one record for the file at sDir combined with sRelativePath. For "a\b.txt" (7
        /// chars) holding 10 bytes, the record is 4 + 14 + 4 + 10 = 32 uncompressed bytes. The
        /// whole file is read into memory first. Integers and chars use BitConverter's machine byte
        /// order, so the writer and the reader must share it.
        /// </summary>
        public static void CompressFile(string sDir, string sRelativePath, GZipStream zipStream)
        {
            //Compress file name
            char[] chars = sRelativePath.ToCharArray();
            zipStream.Write(BitConverter.GetBytes(chars.Length), 0, sizeof(int));
            foreach (char c in chars)
                zipStream.Write(BitConverter.GetBytes(c), 0, sizeof(char));

            //Compress file content
            byte[] bytes = File.ReadAllBytes(Path.Combine(sDir, sRelativePath));
            zipStream.Write(BitConverter.GetBytes(bytes.Length), 0, sizeof(int));
            zipStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads one record and writes its file under sDir, creating parent folders as needed. It
        /// returns false only when fewer than four bytes arrive for the name length, which is how
        /// the loops in DecompressToDirectory find the end of the archive. The progress callback,
        /// when given, receives the entry name before the content is read.
        /// </summary>
        public static bool DecompressFile(string sDir, GZipStream zipStream, ProgressDelegate progress)
        {
            //Decompress file name
            byte[] bytes = new byte[sizeof(int)];
            int Readed = Library.Utility.ReadFully(zipStream, bytes, sizeof(int));
            if (Readed < sizeof(int))
                return false;

            int iNameLen = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[sizeof(char)];
            var sb = new StringBuilder();
            for (int i = 0; i < iNameLen; i++)
            {
                Library.Utility.ReadFully(zipStream, bytes, sizeof(char));
                char c = BitConverter.ToChar(bytes, 0);
                sb.Append(c);
            }
            string sFileName = sb.ToString();
            if (progress != null)
            {
                progress(sFileName);
            }

            //Decompress file content
            bytes = new byte[sizeof(int)];
            Library.Utility.ReadFully(zipStream, bytes, sizeof(int));
            int iFileLen = BitConverter.ToInt32(bytes, 0);
            // The buffer is sized from the stored length, so the whole entry is held in memory
            // before it is written.
            bytes = new byte[iFileLen];
            Library.Utility.ReadFully(zipStream, bytes, iFileLen);
            
            // This check runs before any directory or file is created for the entry.
            string sFilePath = GetPathInsideDirectory(sDir, sFileName);
            string sFileDir = Path.GetDirectoryName(sFilePath);
            if (!Directory.Exists(sFileDir))
                Directory.CreateDirectory(sFileDir);

            using (var outFile = new FileStream(sFilePath, FileMode.Create,
                FileAccess.Write, FileShare.None))
            {
                outFile.Write(bytes, 0, iFileLen);
            }
            return true;
        }

        /// <summary>
        /// Resolves sRelativePath against sDir, or against the current directory when sDir is
        /// empty, and throws InvalidDataException unless the result stays under that base. The
        /// trailing separator stops "C:\out" from accepting "C:\outer\x". With base "C:\out\", the
        /// entry "..\x.txt" resolves to "C:\x.txt" and is rejected. The prefix comparison ignores
        /// case.
        /// </summary>
        private static string GetPathInsideDirectory(string sDir, string sRelativePath)
        {
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sDir) ? "." : sDir);
            if (sBase[sBase.Length - 1] != Path.DirectorySeparatorChar)
                sBase += Path.DirectorySeparatorChar;
            string sFullPath = Path.GetFullPath(Path.Combine(sBase, sRelativePath));
            if (!sFullPath.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException(string.Format("Archive entry '{0}' is outside the target directory.", sRelativePath));
            return sFullPath;
        }

        public static void CompressDirectory(string sInDir, string sOutFile, ProgressDelegate progress)
        {
            // Subfolders are included. The archive stores no file count, because readers stop at
            // the first short length header.
            string[] sFiles = Directory.GetFiles(sInDir, "*.*", SearchOption.AllDirectories);
            // Gives the length of the prefix to strip from each found path. For "C:\in" (5 chars)
            // it is 6, so "C:\in\a.txt" becomes "a.txt". A trailing separator on sInDir is not
            // counted twice.
            int iDirLen = sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar ? sInDir.Length : sInDir.Length + 1;

            using (var outFile = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var zipStream = new GZipStream(outFile, CompressionMode.Compress))
                {
                    foreach (string sFilePath in sFiles)
                    {
                        string sRelativePath = sFilePath.Substring(iDirLen);
                        if (progress != null)
                        {
                            progress(sRelativePath);
                        }
                        CompressFile(sInDir, sRelativePath, zipStream);
                    }
                }
            }
        }

        public static void DecompressToDirectory(string sCompressedFile, string sDir, ProgressDelegate progress = null)
        {
            using (FileStream inFile = new FileStream(sCompressedFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // The gzip stream leaves the file open, so the outer using block is what closes
                // the file.
                using (var zipStream = new GZipStream(inFile, CompressionMode.Decompress, true))
                {
                    do
                    {
                    } while (DecompressFile(sDir, zipStream, progress));
                }
            }
        }

        /// <summary>
        /// Uses the same record loop as the file overload, reading the archive from bytes already
        /// in memory.
        /// </summary>
        public static void DecompressToDirectory(byte[] zipBytes, string sDir, ProgressDelegate progress)
        {
            using (Stream inMemoryStream = new MemoryStream(zipBytes))
            {
                using (var zipStream = new GZipStream(inMemoryStream, CompressionMode.Decompress, true))
                {
                    do
                    {
                    } while (DecompressFile(sDir, zipStream, progress));
                }
            }
        }
    }
}
