/*
 * Event data sent through InstallationOptions.OnStepChange: step, state, message, nullable
 * progress and the options object that raised it.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;


    public class StepChangeEventArgs
    {
        public string Name { get; set; }
        public KnownSteps_Deprecated Step { get; set; }
        public StepInfo StepInfo;

        public StepStates State { get; set; }
        public string StepMessage { get; set; }
        public int? StepProgess { get; set; }
        public InstallationOptions Option { get; set; }
    }


}
