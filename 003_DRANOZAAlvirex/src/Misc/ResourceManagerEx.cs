using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Resources;
using System.IO;

namespace DRANOZA.Alvirex.Misc
{
    /// <summary>
    /// Wraps one manifest resource by name and maps that name to a relative file path.
    /// </summary>
    internal class ResourceManagerEx : IResourceManager
    {
        private Assembly _assembly;
        private string _manifestName;

        private ResourceManager _manager;

        public ResourceManagerEx(Assembly assembly, string manifestName)
        {
            _assembly = assembly;
            _manifestName = manifestName;

            _manager = new ResourceManager(manifestName, assembly);
        }

        /// <summary>
        /// Resource File Name
        /// </summary>
        public string FileName
        {
            get
            {
                return string.IsNullOrEmpty(RelativePath) ? "" : Path.GetFileName(RelativePath);
            }
        }

        /// <summary>
        /// Resource File Extension
        /// </summary>
        public string FileExtension
        {
            get
            {
                return string.IsNullOrEmpty(FileName) || !FileName.Contains(".") ? "" : FileName.Split('.')[1];
            }
        }

        /// <summary>
        /// Resource Full Path.
        /// </summary>
        public string RelativePath
        {
            get
            {
                // Names ending in ".resources" get a null path, so FileName is empty and IsFile is
                // false.
                string retValue = _manifestName == null || _manifestName.ToLowerInvariant().EndsWith(".resources") ? null : _manifestName;

                // With assembly "App", "App.Setup.data.zip" becomes "Setup.data.zip", then
                // "Setup/data/zip", then "Setup/data.zip".
                if (!string.IsNullOrEmpty(retValue))
                {
                    //Remove Default Resource Folder
                    retValue = retValue.Replace(_assembly.GetName().Name + ".", "");

                    //Replace dot with slash.
                    retValue = retValue.Replace(".", "/");

                    //Last Slash belongs to File Extension
                    int index = retValue.LastIndexOf("/");
                    // A name with no slash left, or whose only slash comes first, is kept as it
                    // is.
                    if (index > 0)
                    {
                        StringBuilder builder = new StringBuilder(retValue);
                        // Only the last separator goes back to a dot, so only one extension
                        // segment is kept.
                        builder[index] = '.';
                        retValue = builder.ToString();
                    }
                }

                return retValue;
            }
        }

        /// <summary>
        /// Return True If Resources is a File.
        /// It can be for example an archive which includes multiple files for installer.
        /// </summary>
        public bool IsFile
        {
            get
            {
                return !string.IsNullOrEmpty(FileName);
            }
        }

        /// <summary>
        /// Save File.
        /// </summary>
        /// <param name="filePath">Save As File Path. If If it is empty, RelativePath returns.</param>
        /// <param name="overwrite">If It is True, Fileoverwrites as defined or else does not save.</param>
        public void SaveAs(string filePath, bool overwrite)
        {
            // Resources without a file name cannot be written to disk.
            if (!IsFile)
            {
                throw new InvalidOperationException("Resource is not File and cannot be saved.");
            }

            //Relative Path
            if (string.IsNullOrEmpty(filePath))
            {
                // An empty path resolves against the current working directory, not the assembly's
                // folder.
                filePath = Path.Combine(Environment.CurrentDirectory, RelativePath);
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                Stream strm = _assembly.GetManifestResourceStream(_manifestName);

                // With overwrite false an existing file is left alone, and the method returns
                // without writing.
                if (File.Exists(filePath) && overwrite)
                {
                    //Try to Delete The File
                    File.Delete(filePath);
                }

                if (File.Exists(filePath))
                {
                    //Otherwise Do Not Save.
                    return;
                }


                // The copy uses 8 KB chunks until Read returns 0. The target directory must
                // already exist, because FileMode.Create creates only the file.
                byte[] buffer = new byte[8192];
                System.IO.FileStream fsOut = new FileStream(filePath, FileMode.Create);
                int count;
                while ((count = strm.Read(buffer, 0, buffer.Length)) != 0)
                {
                    fsOut.Write(buffer, 0, count);
                }
                fsOut.Close();

            }

        }
    }
}
