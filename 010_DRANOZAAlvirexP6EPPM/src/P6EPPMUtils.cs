using System.IO;

using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.P6EPPM {
    /// <summary>
    /// Writes the module's embedded override files to the working folder.
    /// </summary>
    public class P6EPPMUtils {
        protected static ILogger logger = GNExtensions.GetLogger(typeof(P6EPPMUtils));

        P6EPPMConfiguration Configuration { get { return SimpleConfiguration<P6EPPMConfiguration>.Current; } }

        /// <summary>
        /// Returns the path of fileName in the working folder, writing the embedded resource there
        /// first when the file is missing or overrideExisting is set; null when the resource is not
        /// embedded.
        /// </summary>
        public string GetOverridingResourcePath(string fileName, string resourceName, bool overrideExisting) {
            var folder = this.Configuration.GetWorkingFolderFullPath();
            var path = Path.Combine(folder, fileName);
            if (File.Exists(path) && !overrideExisting) return path;

            using (var stream = this.Configuration.GetResourceStream(resourceName)) {
                if (stream == null) {
                    logger.ErrorFormat("Resource '{0}' not found.", resourceName);
                    return null;
                }
                Directory.CreateDirectory(folder);
                using (var file = File.Create(path)) {
                    stream.CopyTo(file);
                }
            }
            logger.InfoFormat("'{0}' written to '{1}'.", resourceName, path);
            return path;
        }

        /// <summary>
        /// Deletes fileName from the working folder; true when it is gone.
        /// </summary>
        public bool RemoveOverridingResource(string fileName) {
            var path = Path.Combine(this.Configuration.GetWorkingFolderFullPath(), fileName);
            if (File.Exists(path)) File.Delete(path);
            return !File.Exists(path);
        }
    }
}
