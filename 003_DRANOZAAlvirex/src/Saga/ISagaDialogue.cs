/*
 * Contract for a dialogue shown around a saga run. It is opened with configured show options and
 * carries captions, a status label and a progress value. It is told about each action before
 * execution and receives the saga through UpdateSaga so the display can follow it.
 */
using System;

namespace DRANOZA.Alvirex.Saga
{
    public interface ISagaDialogue
    {
        void Show(Action<SagaDialogueShowOptions> configure);
        string PrimaryCaption { get; set; }

        string PrimaryDescription { get; set; }

        string StatusLabel { get; set; }

        /// <summary>
        /// Nullable, so no progress value at all can be set, as distinct from zero.
        /// </summary>
        int? StatusProgress { get; set; }


        void UpdateSaga(ISagaAction saga);

        bool IsRootActionVisible { get; set; }

        bool IsActionVisible { get; set; }

        void BeforeExecute(ISagaAction action);

        /// <summary>
        /// Reports a label together with a percentage.
        /// </summary>
        void ReportProgress(string lable, int percentage);

        /// <summary>
        /// Replaces the body text shown under the captions.
        /// </summary>
        void SetContent(string content);
    }
}
