using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Saga
{
    /// <summary>
    /// Progress window of a running saga. Without a display (console, service) it keeps its texts
    /// and writes the progress to the log only.
    /// </summary>
    public class SagaDialogue : ISagaDialogue
    {
        static readonly DRANOZA.ILogger log = GNExtensions.GetLogger(typeof(SagaDialogue));
        static SagaDialogue _instance;

        Form _form;
        Label _caption;
        Label _description;
        Label _status;
        ProgressBar _progress;
        ListBox _actions;
        string _primaryCaption;
        string _primaryDescription;
        string _statusLabel;
        int? _statusProgress;

        public static SagaDialogue Instance
        {
            get
            {
                if (_instance == null) _instance = new SagaDialogue();
                return _instance;
            }
        }

        public SagaDialogue()
        {
            IsActionVisible = true;
        }

        public bool IsRootActionVisible { get; set; }

        public bool IsActionVisible { get; set; }

        public string PrimaryCaption
        {
            get { return _primaryCaption; }
            set { _primaryCaption = value; OnUI(() => { _caption.Text = value; _form.Text = value; }); }
        }

        public string PrimaryDescription
        {
            get { return _primaryDescription; }
            set { _primaryDescription = value; OnUI(() => _description.Text = value); }
        }

        public string StatusLabel
        {
            get { return _statusLabel; }
            set { _statusLabel = value; OnUI(() => _status.Text = value); }
        }

        public int? StatusProgress
        {
            get { return _statusProgress; }
            set
            {
                _statusProgress = value;
                OnUI(() => _progress.Value = Math.Max(0, Math.Min(100, value ?? 0)));
            }
        }

        public void SetContent(string content)
        {
            PrimaryDescription = content;
        }

        public void Show(Action<SagaDialogueShowOptions> configure)
        {
            var options = new SagaDialogueShowOptions { Dialogue = this };
            if (configure != null) configure(options);
            if (_form != null || !Environment.UserInteractive || !HasDisplay())
                return;
            try
            {
                CreateForm(options);
                if (options.ParentWindow != null) _form.Show(options.ParentWindow);
                else _form.Show();
            }
            catch (Exception exc)
            {
                log.WarnFormat("The saga dialogue could not be shown: {0}", exc.Message);
                _form = null;
            }
        }

        public void UpdateSaga(ISagaAction saga)
        {
            if (saga == null) return;
            StatusProgress = saga.GetPercentComplete();
            OnUI(() =>
            {
                _actions.Items.Clear();
                if (IsRootActionVisible) _actions.Items.Add(string.Format("{0} [{1}]", saga.OutlinedDisplayName, saga.Status));
                if (IsActionVisible)
                    foreach (var action in saga.GetAllActions())
                        _actions.Items.Add(string.Format("{0} [{1}]", action.OutlinedDisplayName, action.Status));
            });
        }

        public void BeforeExecute(ISagaAction action)
        {
            StatusLabel = action.DisplayName;
            log.InfoFormat("{0}", action.DisplayName);
        }

        public void ReportProgress(string lable, int percentage)
        {
            StatusLabel = lable;
            StatusProgress = percentage;
        }

        static bool HasDisplay()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) return true;
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
        }

        void CreateForm(SagaDialogueShowOptions options)
        {
            var form = new Form { Width = 480, Height = 360, StartPosition = FormStartPosition.CenterScreen, Text = _primaryCaption ?? "" };
            _caption = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Text = _primaryCaption ?? "" };
            _description = new Label { Dock = DockStyle.Top, Height = 40, Text = _primaryDescription ?? "" };
            _status = new Label { Dock = DockStyle.Bottom, Height = 20, Text = _statusLabel ?? "" };
            _progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 18, Minimum = 0, Maximum = 100 };
            _actions = new ListBox { Dock = DockStyle.Fill };
            form.Controls.Add(_actions);
            form.Controls.Add(_description);
            form.Controls.Add(_caption);
            form.Controls.Add(_status);
            form.Controls.Add(_progress);
            form.FormClosing += (s, e) =>
            {
                var ask = options.OnClose ?? options.OnCancel;
                if (ask != null && e.CloseReason == CloseReason.UserClosing && !ask()) e.Cancel = true;
            };
            form.FormClosed += (s, e) => _form = null;
            _form = form;
        }

        void OnUI(Action action)
        {
            var form = _form;
            if (form == null || form.IsDisposed) return;
            try
            {
                if (form.InvokeRequired) form.BeginInvoke(action);
                else action();
            }
            catch (Exception exc)
            {
                log.DebugFormat("Saga dialogue update failed: {0}", exc.Message);
            }
        }
    }
}
