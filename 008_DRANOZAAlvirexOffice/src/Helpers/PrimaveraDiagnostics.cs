using System;
using System.IO;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.Office.Helpers
{
    internal interface IPrimaveraInstallationDiagnosticSaga : ISagaAction { }
    internal interface IPrimaveraParnianModuleDiagnosticsSaga : ISagaAction { }
    internal interface IPrimaveraRunningInstanceDiagnostiocs : ISagaAction { }

    /// <summary>
    /// The Primavera diagnostics: installation, the Office module files, the dongle licence and,
    /// outside installation, the running PM.exe. Findings go to the PrimaveraDiagnosticContext
    /// passed as the context object.
    /// </summary>
    internal class PrimaveraDiagnostics : SagaAction, IPrimaveraDiagnostics
    {
        public static string SagaName = "PRIMAVERA_DIAGNOSTICS";

        public PrimaveraDiagnostics()
        {
            var res = ParnianOfficeResources.Instance;
            Name = SagaName;
            DisplayName = res.PRIMAVERA_DIAG_SAGA;
            Description = res.PRIMAVERA_DIAG_SAGA_DESCRIPTION;
            BeforeExecute = ctx =>
            {
                if (ctx.ContextObject == null) ctx.ContextObject = PrimaveraDiagnosticContext.Default;
            };
        }

        public IPrimaveraDiagnostics Configure(bool configureForInstllation = false)
        {
            var ctx = ParnianOfficeContext.Instance;
            AddAction(ctx.Resolve<IPrimaveraInstallationDiagnosticSaga>());
            AddAction(ctx.Resolve<IPrimaveraParnianModuleDiagnosticsSaga>());
            AddAction(ctx.Resolve<IPrimaveraLicenseCheckerSaga>());
            if (!configureForInstllation)
                AddAction(ctx.Resolve<IPrimaveraRunningInstanceDiagnostiocs>());
            return this;
        }

        /// <summary>Run as resolved (the Primavera page's button), it runs the full diagnostics.</summary>
        ISagaAction ISagaAction.Execute(Action<SagaExecutionContext> configure)
        {
            if (GetActions().Count == 0) Configure();
            return Execute(configure);
        }
    }

    internal class PrimaveraInstallationDiagnosticSaga : SagaAction, IPrimaveraInstallationDiagnosticSaga
    {
        public static string SagaName = "PRIMAVERA_INSTALLATION_DIAGNOSTICS";

        public PrimaveraInstallationDiagnosticSaga(IPrimaveraHelper helper)
        {
            var res = ParnianOfficeResources.Instance;
            Name = SagaName;
            DisplayName = res.PRIMAVERA_DIAG_SAGA_INSTALATION;
            Description = res.PRIMAVERA_DIAG_SAGA_INSTALATION_DESCRIPTION;
            Action = ctx =>
            {
                if (!helper.IsPrimaveraInstalled()) return SagaStatus.NotRequired;
                var pctx = ctx.ContextObject as PrimaveraDiagnosticContext;
                if (pctx != null) pctx.InstalledVersion = helper.GetInstalledProductVersion();
                return helper.IsSupportedVersion() ? SagaStatus.Completed : SagaStatus.CompletedWithWarning;
            };
        }
    }

    internal class PrimaveraParnianModuleDiagnosticsSaga : SagaAction, IPrimaveraParnianModuleDiagnosticsSaga
    {
        public static string SagaName = "PRIMAVERA_MODULE_DIAGNOSTICS";

        /// <summary>
        /// The native library must load, and the native Office module the library injects into
        /// PM.exe must sit beside this assembly.
        /// </summary>
        public PrimaveraParnianModuleDiagnosticsSaga(INativeLibraryService nativeLibrary)
        {
            var res = ParnianOfficeResources.Instance;
            Name = SagaName;
            DisplayName = res.PRIMAVERA_DIAG_SAGA_MODULE;
            Description = res.PRIMAVERA_DIAG_SAGA_MODULE_DESCRIPTION;
            Action = ctx =>
            {
                var module = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ParnianOfficeResources.Constants.AddinFileName32);
                return nativeLibrary.IsNativeLibraryOk(true, false) && File.Exists(module)
                    ? SagaStatus.Completed : SagaStatus.CompletedWithWarning;
            };
        }
    }

    internal static class PrimaveraDiagnosticExtensions
    {
        public static PrimaveraDiagnosticContext GetPrimaveraDiagnosticReportModel(this SagaExecutionContext ctx)
            => ctx?.ContextObject as PrimaveraDiagnosticContext ?? PrimaveraDiagnosticContext.Default;
    }
}
