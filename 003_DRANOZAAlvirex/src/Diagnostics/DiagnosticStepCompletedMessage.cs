/*
 * Declares an empty message class that carries no data.
 */
namespace DRANOZA.Alvirex.Diagnostics
{
    public class DiagnosticStepCompletedMessage
    {
    }
}
