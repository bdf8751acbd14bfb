using System;
using System.Windows.Forms;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Collections.Implementations.Net20;

namespace DRANOZA.Alvirex.Saga
{
    /// <summary>
    /// Options handed to ConfigureDialogue before the dialogue is shown.
    /// </summary>
    public class SagaDialogueShowOptions
    {
        public ISagaDialogue Dialogue { get; set; }
        public IntPtr ParentWindowHandle { get; set; }
        public IWin32Window ParentWindow { get; set; }
        /// <summary>Asked when the user cancels; true lets the dialogue close.</summary>
        public Func<bool> OnCancel { get; set; }
        /// <summary>Asked when the user closes the dialogue; true lets it close.</summary>
        public Func<bool> OnClose { get; set; }
    }

    /// <summary>
    /// One run of a saga: its operation, dialogue, shared objects and cancel flag.
    /// </summary>
    public class SagaExecutionContext : ISagaExecutionContext
    {
        IObjectCollection _objects;

        public SagaExecutionContext()
        {
            Operation = SagaOperations.Commit;
        }

        public ISagaAction Saga { get; set; }

        public SagaOperations Operation { get; set; }

        public ISagaDialogue Dialogue { get; set; }

        public Action<SagaDialogueShowOptions> ConfigureDialogue { get; set; }

        public object ContextObject { get; set; }

        public bool Canceled { get; private set; }

        public bool IsRunning { get; internal set; }

        public IObjectCollection Objects
        {
            get
            {
                if (_objects == null) _objects = new ObjectCollection();
                return _objects;
            }
        }

        public string PrimaryDescription
        {
            get { return Dialogue == null ? null : Dialogue.PrimaryDescription; }
            set { if (Dialogue != null) Dialogue.PrimaryDescription = value; }
        }

        public void Cancel()
        {
            Canceled = true;
        }

        public void UseDefaultInteractiveDialogue()
        {
            Dialogue = new SagaDialogue();
        }

        public SagaOperations GetOperation(SagaAction action)
        {
            return action == null ? Operation : action.GetOperation(this);
        }

        internal void ShowDialogue()
        {
            var configure = ConfigureDialogue;
            Dialogue.Show(x =>
            {
                x.Dialogue = Dialogue;
                if (configure != null) configure(x);
            });
        }
    }
}
