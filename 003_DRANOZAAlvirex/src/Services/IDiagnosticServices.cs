/*
 * Start takes a callback that configures a DiagnosticServiceContext and returns that type.
 */
using System;

namespace DRANOZA.Alvirex.Services
{
    public interface IDiagnosticServices
    {
        DiagnosticServiceContext Start(Action<DiagnosticServiceContext> configure);
        void Stop();
    }
}
