/*
 * Declares an installation saga whose advanced options are adjusted through Configure, which
 * returns an IAdvancedOperationsSaga so calls can be chained.
 */
using System;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Saga;
using System.IO.Compression;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    interface IAdvancedOperationsSaga:ISagaActionEx<InstallationOptions>
    {
        IAdvancedOperationsSaga Configure(Action<AdvancedOperationsOptions> configure);
    }
}
