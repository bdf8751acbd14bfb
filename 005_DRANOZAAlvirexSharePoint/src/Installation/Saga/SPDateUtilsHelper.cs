using System;
using System.IO;
using DRANOZA.Alvirex.SharePoint.Resources;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// Replaces SharePoint's SP.DateTimeUtil(.debug).js in LAYOUTS with the patched copy shipped in
    /// the resources, keeping the original as ".bak" once, and puts the original back.
    /// </summary>
    internal class SPDateUtilsHelper
    {
        protected static ILogger log = GNExtensions.GetLogger(typeof(SPDateUtilsHelper));
        const string LAYOUTS = @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS";
        readonly ISharePointModuleContext _context;

        public SPDateUtilsHelper(ISharePointModuleContext context)
        {
            _context = context;
        }

        public string GetFileName(bool debug)
        {
            return Path.Combine(_context.Utils.GetProgramFilesFolder64(), LAYOUTS, debug ? "SP.DateTimeUtil.debug.js" : "SP.DateTimeUtil.js");
        }

        public bool OverrideWithLatestPatch(bool debug)
        {
            var file = GetFileName(debug);
            var patch = debug ? ResourceFile.SP_DateTimeUtil_debug_latestpatched : ResourceFile.SP_DateTimeUtil_latestpatched;
            if (!File.Exists(file) || string.IsNullOrEmpty(patch))
            {
                log.WarnFormat("SP.DateTimeUtil not patched; file or patch missing: {0}", file);
                return false;
            }
            var bak = file + ".bak";
            if (!File.Exists(bak)) File.Copy(file, bak);
            File.WriteAllText(file, patch);
            log.InfoFormat("SP.DateTimeUtil patched: {0}", file);
            return true;
        }

        public bool UnOverrideWithLatestPatch(bool debug)
        {
            var file = GetFileName(debug);
            var bak = file + ".bak";
            if (!File.Exists(bak)) return false;
            File.Copy(bak, file, true);
            File.Delete(bak);
            log.InfoFormat("SP.DateTimeUtil restored: {0}", file);
            return true;
        }

        public bool IsPatched(bool debug = false)
        {
            var file = GetFileName(debug);
            return File.Exists(file) && File.Exists(file + ".bak") && File.ReadAllText(file) == (debug ? ResourceFile.SP_DateTimeUtil_debug_latestpatched : ResourceFile.SP_DateTimeUtil_latestpatched);
        }
    }

    /// <summary>
    /// Deploys the advanced filter scripts shipped in the resources into LAYOUTS\Parnian and removes
    /// them on roll back.
    /// </summary>
    internal class AdvancedFilterSaga : InstallationSagaBase
    {
        protected static ILogger log = GNExtensions.GetLogger(typeof(AdvancedFilterSaga));

        public AdvancedFilterSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "AdvancedFilter";
            DisplayName = "Advanced Filter";
            Description = "Deploys the advanced filter scripts.";
        }

        string Folder { get { return Path.Combine(Context.Utils.GetProgramFilesFolder64(), @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\Parnian"); } }

        protected override bool OnCommit(Alvirex.Saga.SagaExecutionContext context = null, InstallationOptions options = null)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "jquery-ui-1.8.13.custom.min.js"), ResourceFile.AdvancedFilter__jquery_ui_1_8_13_custom_min ?? "");
            File.WriteAllText(Path.Combine(Folder, "ribbon.command.js"), ResourceFile.AdvancedFilter__ribbon_command ?? "");
            log.InfoFormat("Advanced filter deployed to {0}", Folder);
            return true;
        }

        protected override bool OnRollback(Alvirex.Saga.SagaExecutionContext context = null, InstallationOptions options = null)
        {
            foreach (var f in new[] { "jquery-ui-1.8.13.custom.min.js", "ribbon.command.js" })
                if (File.Exists(Path.Combine(Folder, f))) File.Delete(Path.Combine(Folder, f));
            return true;
        }

        protected override bool OnVerify(Alvirex.Saga.SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return File.Exists(Path.Combine(Folder, "ribbon.command.js"));
        }
    }

    /// <summary>
    /// Project Server queue overrides: the code carries no description of them, so the step reports
    /// that it cannot run here.
    /// </summary>
    internal class ProjectServerQueueOverridesSaga : InstallationSagaBase
    {
        protected static ILogger log = GNExtensions.GetLogger(typeof(ProjectServerQueueOverridesSaga));

        public ProjectServerQueueOverridesSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "ProjectServerQueueOverrides";
            DisplayName = "Project Server Queue Overrides";
            Description = "";
        }

        protected override bool OnCommit(Alvirex.Saga.SagaExecutionContext context = null, InstallationOptions options = null)
        {
            log.WarnFormat("Project Server queue overrides are not available on this host.");
            return false;
        }
    }
}
