/*
 * Describes one override entry: the target file name, the embedded resource name and the
 * configuration section name.
 */
using DRANOZA.Alvirex.P6EPPM.Internals;

namespace DRANOZA.Alvirex.P6EPPM.Internals {
    public class ResourceOverrideModel {
        public string FileName { get; set; }
        public string ResourceName { get; set; }
        public string ConfigSectionName { get; set; }
    }
}
