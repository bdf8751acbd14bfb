using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.Office
{
    public interface IPrimaveraDiagnostics : ISagaAction
    {
        IPrimaveraDiagnostics Configure(bool configureForInstllation = false);
    }
}
