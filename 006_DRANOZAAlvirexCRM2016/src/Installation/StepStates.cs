/*
 * Step states of in progress, success and failure; InProgress is the default.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public enum StepStates
    {
        InProgress,
        Success,
        Failed
    }
}
