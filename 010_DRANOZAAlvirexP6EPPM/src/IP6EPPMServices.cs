/*
 * Declares the public service contract: configuration, start and stop control, status reports,
 * resource path lookup, and saga actions for module and service install, uninstall and license
 * checks.
 */
using DRANOZA.Alvirex.Saga;
using System;
namespace DRANOZA.Alvirex.P6EPPM
{
    public interface IP6EPPMServices
    {
        P6EPPMConfiguration Configuration { get; }
        P6EPPMAlvirexModule AlvirexModule { get; }
        void Start();
        void Start(P6EPPMStartOptions options);
        /// <summary>
        /// The three Start overloads take no options, a ready options object, or a delegate that
        /// fills one in.
        /// </summary>
        void Start(Action<P6EPPMStartOptions> configure);
        void StartStatusReports();
        void Stop();
        string GetOverridingResourcePath(string fileName, string resourceName, bool overrideExisting);
        ISagaAction GetInstallModuleSaga();
        ISagaAction GetUnInstallModuleSaga();
        bool IsWinowsServiceRunnig();
        ISagaAction GetInstallServiceSaga();
        ISagaAction GetUnInstallServiceSaga();
        bool CheckLicense();
        ISagaAction GetCheckLicenseSaga();
    }
}
