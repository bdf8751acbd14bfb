/*
 * Registers the office module's services during module initialization and exposes its startup
 * helper. Initialize maps interfaces to implementations, choosing lifetimes where it matters, and
 * returns true. Each diagnostics saga is registered twice: once as a named ISagaAction under its
 * SagaName, and once under its own interface. StartUpHelper resolves through the module on every
 * access instead of keeping a reference.
 */
#region

using System;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Office.Helpers;
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Saga;

#endregion

namespace DRANOZA.Alvirex.Office
{
    internal class ParnianOfficeContext : ModuleBase<ParnianOfficeContext, IParnianOfficeContext, ParnianOfficeConfiguration, ParnianOfficeUtility, ParnianOfficeResources, IParnianOfficeApplication>, IParnianOfficeContext
    {
        protected override bool Initialize(IDependencyRegistrar registrar)
        {
            var parnianLib = GNLib20.Extensions.GetParnianLibrary();
            
            // Transient means each resolve of IOfficeHelper builds a new OfficeHelper, while the
            // application is a singleton shared by every resolver.
            registrar.Register<IOfficeHelper, OfficeHelper>(DependencyLifetime.Transient);
            registrar.Register<IParnianOfficeApplication, ParnianOfficeApplication>(DependencyLifetime.Singleton);
            registrar.Register<ISagaHealthFactory, OfficeInstallationHelper>();
            // The controller is registered under the control name lowercased with invariant
            // culture, so a lookup by name must use the lowercase form "primavera.htm".
            registrar.Register<IBrowserController, PrimaveraPageController>(name: ParnianOfficeResources.Constants.PrimaveraControlName.ToLowerInvariant());
            registrar.Register<IPrimaveraHelper, Helpers.PrimaveraHelper>();
            #region Primavera Diagnostics
            // The named ISagaAction registrations let a diagnostics saga be found by its SagaName
            // among other saga actions. The typed registration beside each one serves callers that
            // ask for the specific interface, such as IPrimaveraDiagnostics used by the install
            // saga.
            registrar.Register<ISagaAction, PrimaveraParnianModuleDiagnosticsSaga>(name: PrimaveraParnianModuleDiagnosticsSaga.SagaName);
            registrar.Register<IPrimaveraParnianModuleDiagnosticsSaga, PrimaveraParnianModuleDiagnosticsSaga>();
            registrar.Register<ISagaAction, PrimaveraInstallationDiagnosticSaga>(name: PrimaveraInstallationDiagnosticSaga.SagaName);
            registrar.Register<IPrimaveraInstallationDiagnosticSaga, PrimaveraInstallationDiagnosticSaga>();
            registrar.Register<ISagaAction, PrimaveraLicenseCheckerSaga>(name: PrimaveraLicenseCheckerSaga.SagaName);
            registrar.Register<IPrimaveraLicenseCheckerSaga, PrimaveraLicenseCheckerSaga>();
            registrar.Register<ISagaAction, PrimaveraDiagnostics>(name: PrimaveraDiagnostics.SagaName);
            registrar.Register<IPrimaveraDiagnostics, PrimaveraDiagnostics>();
            registrar.Register<ISagaAction, PrimaveraRunningInstanceDiagnostics>(name: PrimaveraRunningInstanceDiagnostics.SagaName);
            registrar.Register<IPrimaveraRunningInstanceDiagnostiocs, PrimaveraRunningInstanceDiagnostics>();
            #endregion

            registrar.Register<IParnianStartUpHelper, ParnianStartUpHelper>();

            // Returning true reports that initialization succeeded.
            return true;
        }

        public IParnianStartUpHelper StartUpHelper
            => Resolve<IParnianStartUpHelper>();
    }
}
