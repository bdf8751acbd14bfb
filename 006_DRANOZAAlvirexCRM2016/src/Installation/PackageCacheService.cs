/*
 * Manages the CRM serviceability package archives by extracting each zip into a folder inside a
 * version-named cache folder. GetPackages scans the CRMApps folder under the CRM installation path
 * for top-level zip files. It builds a Package for each one and caches the list in a field that is
 * rebuilt only when it is empty or a refresh is asked for. TryExtractLatestServiceablityPackages
 * extracts the packages that are not yet extracted, logs each outcome and then re-checks the whole
 * set. The dependencies come from the constructor or, when null, from the global context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    class PackageCacheService : IPackageCacheService
    {
        ICrmModuleUtils utils;
        ICrmModuleContext context;

        /// <summary>
        /// Describes one archive and its target folder. The properties are recomputed against the
        /// disk on every read.
        /// </summary>
        class Package
        {
            public Version Version { get; set; }
            public string Name { get; set; }
            public string ArchiveFile { get; set; }
            public string Folder { get; set; }

            public bool IsValid
            {
                get
                {
                    return !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Folder) && !string.IsNullOrWhiteSpace(ArchiveFile) && File.Exists(ArchiveFile);
                }
            }

            /// <summary>
            /// This only checks that the folder exists. The folder's contents are not compared with
            /// the archive.
            /// </summary>
            public bool IsExtracted
            {
                get { return IsValid && Directory.Exists(Folder); }
            }

            /// <summary>
            /// Extracts only when IsExtracted is false. If extraction throws, the folder is deleted
            /// only when it did not exist beforehand, so a folder that was already there is left
            /// alone. Errors are swallowed, and the caller sees the result through IsExtracted.
            /// </summary>
            public bool TryExtract()
            {
                bool existed = Directory.Exists(Folder);
                try
                {
                    if (!IsExtracted)
                    {
                        // Disposing the ZipArchive also closes the stream opened by File.Open.
                        using (ZipArchive archive = new ZipArchive(File.Open(this.ArchiveFile, FileMode.Open)))
                        {
                            archive.ExtractToDirectory(Folder);
                        }
                    }
                }
                catch
                {
                    if (!existed && Directory.Exists(Folder))
                    {
                        try
                        {
                            Directory.Delete(Folder, true);
                        }
                        catch
                        {
                        }
                    }
                }
                return IsExtracted;
            }

        }
        protected static DRANOZA.ILogger logger = DRANOZA.GNExtensions.GetLogger(typeof(PackageCacheService));

        public PackageCacheService(ICrmModuleContext context, ICrmModuleUtils utils)
        {
            init(context, utils);
        }

        /// <summary>
        /// If context is null, the global ICrmModuleContext is used. If utils is null, it is
        /// resolved from whichever context was chosen.
        /// </summary>
        IPackageCacheService init(ICrmModuleContext context = null, ICrmModuleUtils utils = null)
        {

            this.context = context ?? GlobalContext.Current.GetContext<ICrmModuleContext>();

            this.utils = utils ?? this.context.GetService<ICrmModuleUtils>();

            return this;
        }


        /// <summary>
        /// Strips the extension and a trailing "_managed_package" suffix, which is matched without
        /// regard to case. For example, "Foo_Managed_Package.zip" becomes "Foo". A null or blank
        /// name gives an empty string.
        /// </summary>
        string GetPackageNameFromArchiveName(string archiveName)
        {
            string result = string.Empty;
            if (!string.IsNullOrWhiteSpace(archiveName))
            {
                result = Path.GetFileNameWithoutExtension(archiveName);
                if (result.ToLowerInvariant().EndsWith("_managed_package"))
                {
                    result = result.Substring(0, result.Length - "_managed_package".Length);
                }
            }
            return result;
        }


        /// <summary>
        /// Creates the version cache folder as a side effect. It returns an empty string when the
        /// CRM version is unknown, or when the folder could not be made.
        /// </summary>
        string GetPackageFolder(string name)
        {
            string result = string.Empty;
            string folder = GetLatestPackageFolder();
            if (!string.IsNullOrWhiteSpace(folder))
            {
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                if (Directory.Exists(folder))
                {
                    result = Path.Combine(folder, name);
                }
            }
            return result;
        }


        List<Package> packages = null;

        /// <summary>
        /// The cached list is returned on later calls. When the packages folder is missing, the
        /// result is an empty list rather than null.
        /// </summary>
        List<Package> GetPackages(bool refersh = false)
        {
            if (packages == null || refersh)
            {
                packages = new List<Package>();
                string path = GetServiceablityPackagesFolder();
                if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
                {
                    var archives = Directory.GetFiles(path, "*.zip", SearchOption.TopDirectoryOnly);

                    packages = archives.Select(x => new Package()
                    {
                        Name = GetPackageNameFromArchiveName(x),
                        ArchiveFile = x,
                        Version = utils.GetCRMServicablityVersion(),
                        Folder = GetPackageFolder(GetPackageNameFromArchiveName(x))
                    }).ToList();
                }
            }
            return packages;
        }

        string GetPackageFolderName(Version version)
        {
            return string.Format("PkgCache_{0}_{1}_{2:D4}_{3:D4}", version.Major, version.Minor, version.Build, version.Revision);
        }


        /// <summary>
        /// Returns an empty string, not null, when the folder does not exist.
        /// </summary>
        public string GetServiceablityPackagesFolder()
        {
            string result = Path.Combine(utils.GetCRMInstallationPath(), @"Setup\Serviceability\Latest\Actions_Org\Install\Packages\CRMApps");
            return Directory.Exists(result) ? result : string.Empty;
        }

        /// <summary>
        /// Uses the cached list. An empty list counts as fully extracted.
        /// </summary>
        public bool IsSeviceablityLatestExtracted()
        {
            int cachedCount = GetPackages().Count(x => !x.IsExtracted);
            bool result = cachedCount == 0;
            return result;
        }

        public string GetLatestPackageFolder()
        {
            string result = string.Empty;
            Version version = utils.GetCRMServicablityVersion();
            if (version != null)
            {
                result = Path.Combine(GetServiceablityPackagesFolder(), GetPackageFolderName(version));
            }
            return result;
        }

        /// <summary>
        /// Exceptions thrown while listing or extracting are logged, not rethrown. The return value
        /// always comes from a fresh IsSeviceablityLatestExtracted check.
        /// </summary>
        public bool TryExtractLatestServiceablityPackages()
        {
            try
            {
                foreach (var package in GetPackages().Where(x => !x.IsExtracted))
                {
                    if (!package.TryExtract())
                    {
                        logger.WarnFormat("Failed to extract package: '{0}', Folder:'{1}'", package.Name, package.Folder);
                    }
                    else
                    {
                        logger.InfoFormat("Package '{0}' successfully extracted to folder : {1}", package.Name, package.Folder);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to 'Extract Latest Serviceablity Package. Error: '{0}", ex.Message);
            }

            bool result = IsSeviceablityLatestExtracted();
            if (result)
            {
                logger.NoticeFormat("'Serviceablity Packages' are all available. Folder: '{0}', Count: '{1}'", GetLatestPackageFolder(), GetPackages().Count);
            }
            else
            {
                // Only the first package that is still missing is named in the warning.
                var invalid = GetPackages().FirstOrDefault(x => !x.IsExtracted);
                if (invalid != null)
                {
                    logger.WarnFormat("At least one of the 'Serviceablity Packages' is not available. Name: {0}, Archive:{1}", invalid.Name, invalid.ArchiveFile);
                }
            }
            return result;
        }




        /// <summary>
        /// True only when more than one package has a name, a folder and an existing archive.
        /// </summary>
        public bool IsValid()
        {
            bool result = GetPackages().Count(x => x.IsValid) > 1;
            return result;
        }
    }
}
