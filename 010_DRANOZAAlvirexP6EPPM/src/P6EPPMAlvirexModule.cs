using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.P6EPPM.Internals;

namespace DRANOZA.Alvirex.P6EPPM {
    /// <summary>
    /// The P6EPPM module (older name P6EPPMParnianModule). Its status is the native library's
    /// module definition (BaseAlvirexModule); Activate/Deactivate enable and disable it there, and
    /// its window opens on the settings page.
    /// </summary>
    public class P6EPPMAlvirexModule : BaseAlvirexModule {
        public const string MODULE_NAME = "PrimaveraEPPM";
        public const string SETTINGS_PAGE = "Settings.htm";

        public static P6EPPMAlvirexModule Instance = new P6EPPMAlvirexModule();
        static ILogger logger = GNExtensions.GetLogger(typeof(P6EPPMAlvirexModule));

        public P6EPPMAlvirexModule() {
            this._Name = MODULE_NAME;
            this._DisplayName = "Primavera P6 EPPM";
        }

        /// <summary>
        /// Callers here name the argument forceReload.
        /// </summary>
        public override void ReadStatus(bool forceReload) {
            base.ReadStatus(forceReload);
        }

        public bool Activate() {
            var result = this.DoEnable();
            logger.InfoFormat("P6EPPM module enabled: {0}", result);
            return result;
        }

        public bool Deactivate() {
            var result = this.DoDisable();
            logger.InfoFormat("P6EPPM module disabled: {0}", result);
            return result;
        }

        public override IBrowserController GetController(string path) {
            var fn = System.IO.Path.GetFileName(path);
            if (fn != null && fn.ToLowerInvariant().Contains("settings.ht")) {
                return SettingsPageController.Instance.Initialize();
            }
            return base.GetController(fn);
        }

        /// <summary>
        /// Opens the module window on the settings page (or the page given) until it closes.
        /// </summary>
        public override int Launch(string arg) {
            return base.Launch(string.IsNullOrEmpty(arg) ? SETTINGS_PAGE : arg);
        }
    }
}
