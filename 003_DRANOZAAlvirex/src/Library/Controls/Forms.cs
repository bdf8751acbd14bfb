using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library.Commands;

namespace DRANOZA.Alvirex.Library.Controls
{
    #region Notification

    /// <summary>A small window near the tray showing one notification; a click on it is published as NotificationWindowClickedEvent.</summary>
    public class NotificationForm : Form
    {
        readonly Label _message = new Label();
        readonly Timer _timer = new Timer();

        public NotificationForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 110);
            RightToLeft = RightToLeft.Yes;
            _message.Dock = DockStyle.Fill;
            _message.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(_message);
            _timer.Interval = 5000;
            _timer.Tick += (x, y) => { _timer.Stop(); Close(); };
            _message.Click += (x, y) => OnNotificationClicked();
        }

        public DisplayNotificationOptions Options { get; private set; }

        public string Message
        {
            get { return _message.Text; }
        }

        public void Display(DisplayNotificationOptions options)
        {
            Options = options;
            Text = options.TopicName ?? options.Name ?? "Parnian";
            _message.Text = options.Message ?? "";
            var area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width - 10, area.Bottom - Height - 10);
            Show();
            _timer.Start();
        }

        void OnNotificationClicked()
        {
            try
            {
                GlobalContextNet20.Current.Bus.Send(new NotificationWindowClickedEvent { Form = this, Sender = Options }, null);
            }
            catch
            {
            }
        }
    }

    #endregion

    #region Options dialogue

    public class OptionControlListItem
    {
        public string Caption { get; set; }
        public int Value { get; set; }

        public override string ToString()
        {
            return Caption;
        }
    }

    public class OptionGridItem
    {
        public string DisplayName { get; set; }
        public OptionGridItemType OptionType { get; set; }
        public object Value { get; set; }
        public List<OptionControlListItem> ListItems { get; set; }
    }

    public class OptionGridOptions
    {
        public readonly List<OptionGridItem> Items = new List<OptionGridItem>();

        public OptionGridOptions AddItem(Action<OptionGridItem> configure)
        {
            var item = new OptionGridItem();
            if (configure != null) configure(item);
            Items.Add(item);
            return this;
        }
    }

    /// <summary>A modal grid of options: a check box, text box or list per item; OK writes the values back to the items.</summary>
    public class OptionsDialogue : Form, IOptionDialogue
    {
        readonly TableLayoutPanel _table = new TableLayoutPanel();
        readonly List<KeyValuePair<OptionGridItem, Control>> _editors = new List<KeyValuePair<OptionGridItem, Control>>();

        public OptionsDialogue()
        {
            Text = "Options";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(420, 300);
            _table.Dock = DockStyle.Fill;
            _table.ColumnCount = 2;
            _table.AutoScroll = true;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (x, y) => Apply();
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(_table);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public OptionGridOptions Options { get; private set; }

        public void Bind(OptionGridOptions options)
        {
            Options = options;
            _table.Controls.Clear();
            _editors.Clear();
            foreach (var item in options.Items)
            {
                Control editor;
                switch (item.OptionType)
                {
                    case OptionGridItemType.Boolean:
                        editor = new CheckBox { Checked = item.Value is bool && (bool)item.Value };
                        break;
                    case OptionGridItemType.List:
                        var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
                        foreach (var li in item.ListItems ?? new List<OptionControlListItem>())
                        {
                            combo.Items.Add(li);
                            if (item.Value != null && (li.Caption == item.Value.ToString() || li.Value.ToString() == item.Value.ToString()))
                                combo.SelectedItem = li;
                        }
                        editor = combo;
                        break;
                    default:
                        editor = new TextBox { Text = item.Value == null ? "" : item.Value.ToString(), Width = 200 };
                        break;
                }
                _table.Controls.Add(new Label { Text = item.DisplayName, AutoSize = true });
                _table.Controls.Add(editor);
                _editors.Add(new KeyValuePair<OptionGridItem, Control>(item, editor));
            }
        }

        /// <summary>Copies the editors' values to the items.</summary>
        public void Apply()
        {
            foreach (var pair in _editors)
            {
                if (pair.Value is CheckBox) pair.Key.Value = ((CheckBox)pair.Value).Checked;
                else if (pair.Value is ComboBox)
                {
                    var li = ((ComboBox)pair.Value).SelectedItem as OptionControlListItem;
                    pair.Key.Value = li == null ? null : (object)li.Value;
                }
                else pair.Key.Value = pair.Value.Text;
            }
        }

        public void Show(Action2<OptionGridOptions> configure)
        {
            var options = new OptionGridOptions();
            if (configure != null) configure(options);
            Bind(options);
            ShowDialog();
        }
    }

    #endregion
}

namespace DRANOZA.Alvirex
{
    /// <summary>
    /// A general question window: a caption, up to four labelled text boxes, a combo box, a message
    /// line and three buttons; callers label and wire what they need.
    /// </summary>
    public class GenericAskForm : Form
    {
        public Label CaptionLabel = new Label();
        public Label Label1 = new Label();
        public Label Label2 = new Label();
        public Label Label3 = new Label();
        public Label Label4 = new Label();
        public TextBox TextBox1 = new TextBox();
        public TextBox TextBox2 = new TextBox();
        public TextBox TextBox3 = new TextBox();
        public TextBox TextBox4 = new TextBox();
        public ComboBox ComboBox1 = new ComboBox();
        public Label MessageLabel = new Label();
        public Button Button1 = new Button();
        public Button Button2 = new Button();
        public Button Button3 = new Button();

        public GenericAskForm()
        {
            Text = "";
            RightToLeft = RightToLeft.Yes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 260);
            CaptionLabel.SetBounds(10, 10, 400, 24);
            var labels = new[] { Label1, Label2, Label3, Label4 };
            var boxes = new[] { TextBox1, TextBox2, TextBox3, TextBox4 };
            for (int i = 0; i < 4; i++)
            {
                labels[i].SetBounds(290, 44 + i * 32, 120, 22);
                boxes[i].SetBounds(10, 44 + i * 32, 270, 22);
                Controls.Add(labels[i]);
                Controls.Add(boxes[i]);
            }
            ComboBox1.SetBounds(10, 44, 270, 22);
            ComboBox1.Visible = false;
            MessageLabel.SetBounds(10, 176, 400, 22);
            Button1.SetBounds(10, 215, 90, 28);
            Button2.SetBounds(110, 215, 120, 28);
            Button3.SetBounds(240, 215, 90, 28);
            Controls.Add(CaptionLabel);
            Controls.Add(ComboBox1);
            Controls.Add(MessageLabel);
            Controls.Add(Button1);
            Controls.Add(Button2);
            Controls.Add(Button3);
        }
    }
}

namespace DRANOZA.Alvirex.Library
{
    using DRANOZA.Alvirex.Library.Controls;

    /// <summary>
    /// The module's install/uninstall/diagnostics window: the module's diagnostic items in a
    /// DiagnosticControl, run for the form's mode.
    /// </summary>
    public class ModuleBaseForm : Form
    {
        public enum FormMode
        {
            FM_DIAGONIZE,
            FM_ENABLE,
            FM_DISABLE,
            Diagnostics = FM_DIAGONIZE,
            Enable = FM_ENABLE,
            Disable = FM_DISABLE
        }

        readonly IParnianModule m_Module;
        readonly DiagnosticControl m_Diagnostics = new DiagnosticControl();

        public ModuleBaseForm(IParnianModule module)
        {
            m_Module = module;
            Text = module.DisplayName;
            RightToLeft = RightToLeft.Yes;
            RightToLeftLayout = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(600, 400);
            m_Diagnostics.Dock = DockStyle.Fill;
            Controls.Add(m_Diagnostics);
        }

        public FormMode Mode { get; private set; }

        public DiagnosticControl Diagnostics
        {
            get { return m_Diagnostics; }
        }

        /// <summary>Loads the items for the mode (install items to enable, uninstall items to disable) and shows the window.</summary>
        public bool Run(FormMode mode, bool modal)
        {
            Mode = mode;
            switch (mode)
            {
                case FormMode.FM_ENABLE:
                    m_Diagnostics.Items = m_Module.InstallDiagnosticItems;
                    break;
                case FormMode.FM_DISABLE:
                    m_Diagnostics.Items = m_Module.UninstallDiagnosticItems;
                    break;
                default:
                    m_Diagnostics.Items = m_Module.DiagnosticItems;
                    break;
            }
            if (modal) ShowDialog(); else Show();
            return m_Diagnostics.Items != null && m_Diagnostics.Items.ErrorCount == 0;
        }
    }
}

namespace DRANOZA.Alvirex.Controls
{
    using DRANOZA.Alvirex.Library;
    using DRANOZA.Alvirex.Library.Commands;
    using DRANOZA.Alvirex.Library.Controls;

    /// <summary>The log of this process (LogGrid over the log pool).</summary>
    public class LogViewerForm : Form
    {
        readonly LogGrid m_Grid = new LogGrid();

        public LogViewerForm()
        {
            Text = "Log";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(800, 500);
            m_Grid.Dock = DockStyle.Fill;
            Controls.Add(m_Grid);
            Load += (x, y) => m_Grid.Start();
            FormClosed += (x, y) => m_Grid.Stop();
        }
    }

    /// <summary>The library console (help, BeldeToTest, ExecuteMethod) in a window: commands typed below, output above.</summary>
    public class ConsoleForm : Form, IListenerInterface
    {
        readonly TextBox m_Output = new TextBox();
        readonly TextBox m_Input = new TextBox();
        readonly Commander m_Commander = new Commander();

        public ConsoleForm()
        {
            Text = "Console";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(700, 420);
            m_Output.Multiline = true;
            m_Output.ReadOnly = true;
            m_Output.ScrollBars = ScrollBars.Vertical;
            m_Output.Dock = DockStyle.Fill;
            m_Output.Font = new Font(FontFamily.GenericMonospace, 9f);
            m_Input.Dock = DockStyle.Bottom;
            m_Input.KeyDown += (x, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    Execute(m_Input.Text);
                    m_Input.Text = "";
                }
            };
            Controls.Add(m_Output);
            Controls.Add(m_Input);
            m_Commander.Logger = new _logger(this);
        }

        public string Output
        {
            get { return m_Output.Text; }
        }

        public bool Execute(string command)
        {
            SendLog("> " + command, (int)LogMessageType.Talk, 0, 0);
            return m_Commander.Execute(command);
        }

        public void SendLog(string str, int iLevel, int threadID, int processID)
        {
            if (string.IsNullOrEmpty(str)) return;
            m_Output.AppendText(str + Environment.NewLine);
        }
    }
}
