/*
 * Copies files matching a wildcard pattern from one folder to another, optionally through
 * subfolders, keeping their relative layout. XCopy splits the source into a root folder and a
 * pattern, lists the matches, rebuilds each target path with Replace, creates folders through
 * DirectoryExists and copies. An optional callback gets an XCopyContext at each step and on
 * errors, and a false return stops the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.CRM2016
{
    public class FileSystemServices
    {
        public class XCopyContext
        {
            public enum StatusCodes { Start, Finished, Error }
            /// <summary>
            /// A null file list becomes an empty array, so TotalCount is 0, and a null current file
            /// becomes an empty string.
            /// </summary>
            public XCopyContext(string[] sourceFiles, string current, int count, Exception err, StatusCodes status)
            {
                LastError = err;
                SourceFiles = (sourceFiles == null) ? new List<string>().ToArray() : sourceFiles;
                CurrentFile = current ?? "";
                CurrentCount = count;
                TotalCount = SourceFiles.Length;
                Status = status;
            }

            /// <summary>
            /// Integer percent of files passed: 3 of 8 gives 300 / 8 = 37. A TotalCount of 0
            /// divides by 1 instead of throwing.
            /// </summary>
            public int PercentComplete => (CurrentCount * 100) / ((TotalCount == 0) ? 1 : TotalCount);
            public string CurrentFile { get; set; }
            public Exception LastError { get; set; }
            public int TotalCount { get; set; }
            public int CurrentCount { get; set; }
            public string[] SourceFiles { get; set; }
            public StatusCodes Status { get; set; }
        }


        /// <summary>
        /// Lists matching files at any depth, or returns an empty list when path does not exist.
        /// </summary>
        static List<string> ProbeDirectory(string path, string pattern)
        {
            var ret = new List<string>();
            if (Directory.Exists(path))
            {
                var files = Directory.GetFiles(path, pattern, SearchOption.AllDirectories);
                foreach (var x in files) ret.Add(x);

            }
            return ret;
        }

        /// <summary>
        /// With create set, makes a missing folder first, then reports whether it exists.
        /// </summary>
        public static bool DirectoryExists(string path, bool create = false)
        {
            if (!Directory.Exists(path) && create) Directory.CreateDirectory(path);
            return Directory.Exists(path);
        }
        /// <summary>
        /// Swaps the first case-insensitive match of search for replace: source C:\Src\a.txt,
        /// search c:\src and replace D:\Out give D:\Out\a.txt. Blank input or no match returns
        /// source unchanged.
        /// </summary>
        static string Replace(string source, string search, string replace)
        {
            var ret = source;
            if (!string.IsNullOrWhiteSpace(source) && !string.IsNullOrWhiteSpace(search))
            {
                var n = source.ToLowerInvariant().IndexOf(search.ToLowerInvariant());
                if (n > -1) ret = source.Substring(0, n) + replace + source.Substring(n + search.Length, source.Length - n - search.Length);
            }
            return ret;
        }
        public static bool XCopy(string sourcePath, string destPath, bool overwrite = true, bool includeSubFolders = true, Func<XCopyContext, bool> callBack = null)
        {
            bool ret = false;
            
                try
                {
                sourcePath.Replace("/", @"\");
                // The trailing backslash on an existing directory makes GetFileName return empty,
                // so the pattern becomes *.* and the root is that directory. C:\data\*.txt gives
                // pattern *.txt and root C:\data.
                if (DirectoryExists(sourcePath, false) && !sourcePath.EndsWith(@"\")) sourcePath += @"\";
                // parse source path

                var baseName = Path.GetFileName(sourcePath);
                if (string.IsNullOrEmpty(baseName)) baseName = "*.*";
                var rootPath = Path.GetFullPath(Path.GetDirectoryName(sourcePath));


                destPath.Replace("/", @"\");
                var searchPattern = (baseName.Contains("*") || baseName.Contains("?")) ? baseName : "";
                // With a pattern, destPath is treated as a folder: the trailing backslash makes
                // GetDirectoryName return the whole path as destRootFolder.
                if ((!string.IsNullOrEmpty(searchPattern) || DirectoryExists(destPath, false)) && !destPath.EndsWith(@"\")) destPath += @"\";
                // parse destination path
                var destFileSpec = Path.GetFileName(destPath);
                var destRootFolder = Path.GetFullPath(Path.GetDirectoryName(destPath));
                if (!Directory.Exists(destRootFolder)) Directory.CreateDirectory(destRootFolder);
                // A source with no wildcard that is not an existing directory ends here, and the
                // outer catch passes the exception to the callback.
                if (string.IsNullOrEmpty(searchPattern)) throw new NotImplementedException("Pattern Expected");

                // prepare the file list
                var files = Directory.GetFiles(rootPath, searchPattern, includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                var fileCounter = 0;
                var stopped = false;
                foreach (var file in files)
                {
                    try
                    {

                        // Swaps the source root prefix for the destination root, so files in
                        // subfolders keep their layout.
                        var destinationFile = Replace(file, rootPath, destRootFolder);
                        // When the copy succeeds, the Finished answer overwrites the Start answer,
                        // so only the later return decides whether the loop stops.
                        if (callBack != null) stopped = !callBack(new XCopyContext(files, file, fileCounter, null, XCopyContext.StatusCodes.Start));
                        if (!DirectoryExists(Path.GetDirectoryName(destinationFile), true)) throw new DirectoryNotFoundException(string.Format("Failed to create directory: {0}", Path.GetDirectoryName(destinationFile)));
                        File.Copy(file, destinationFile, overwrite);
                        if (callBack != null) stopped = !callBack(new XCopyContext(files, destinationFile, fileCounter, null, XCopyContext.StatusCodes.Finished));
                    }
                    catch (Exception ex)
                    {
                        // Per-file failures go to the callback as Error. Without a callback the
                        // copy stops there and XCopy returns false.
                        if (callBack != null) stopped = !callBack(new XCopyContext(files, file, fileCounter, ex, XCopyContext.StatusCodes.Error));
                        else stopped = true;
                    }
                    if (stopped) break;
                    fileCounter++;
                }
                // True whenever the loop was not stopped, even if some files failed and the
                // callback let the copy go on.
                ret = !stopped;
            }
                catch (Exception ex)
                {
                ret = false;
                // Outer failures go to the callback with an empty file list. A true answer makes
                // XCopy return true; otherwise the exception is rethrown.
                if (callBack != null) ret = callBack(new XCopyContext(null, null, 0, ex, XCopyContext.StatusCodes.Error));
                if (!ret) throw;
            }

            return ret;
        }
    }
}
