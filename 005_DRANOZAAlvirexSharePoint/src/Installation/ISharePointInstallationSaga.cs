using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Health;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.SharePoint.Installation.Saga;

namespace DRANOZA.Alvirex.SharePoint.Installation
{
    /// <summary>
    /// An installation saga that can also report its own health; Hidden lets it be left out of
    /// listings.
    /// </summary>
    interface ISharePointInstallationSaga: ISagaActionEx<InstallationOptions>,ISharePointHealthCheckEx
    {
        bool Hidden { get; }
    }

    /// <summary>The health check an installation saga also is (its members are the saga's own).</summary>
    interface ISharePointHealthCheckEx
    {
    }

}
