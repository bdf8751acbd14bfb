using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Office
{
    /// <summary>
    /// The installer's options window: which optional parts (fonts, service, Office add-in,
    /// start-up entry, Windows Persian calendar, keyboard) to install. Where no window can be shown
    /// (no user session or no display), the options stay as configured.
    /// </summary>
    public class InstallationOptionsForm : Form
    {
        private readonly CheckBox _fonts = new CheckBox { Text = "Persian fonts", AutoSize = true };
        private readonly CheckBox _service = new CheckBox { Text = "Windows service", AutoSize = true };
        private readonly CheckBox _keyboard = new CheckBox { Text = "Persian keyboard", AutoSize = true };
        private readonly CheckBox _office = new CheckBox { Text = "Office add-in", AutoSize = true };
        private readonly CheckBox _startUp = new CheckBox { Text = "Start with Windows", AutoSize = true };
        private readonly CheckBox _calendar = new CheckBox { Text = "Windows Persian calendar", AutoSize = true };
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK };

        public InstallationOptionsForm()
        {
            Text = "Parnian";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(260, 220);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            panel.Controls.AddRange(new Control[] { _office, _calendar, _service, _startUp, _keyboard, _fonts, _ok });
            Controls.Add(panel);
            AcceptButton = _ok;
        }

        public static bool CanShowWindow
            => Environment.UserInteractive &&
               (Environment.OSVersion.Platform != PlatformID.Unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")));

        /// <summary>
        /// Shows the options (after configure has set them) and returns the configuration the user
        /// accepted.
        /// </summary>
        public ParnianOfficeInstallationConfig Show(Action<ParnianOfficeInstallationConfig> configure)
        {
            var config = SimpleConfiguration<ParnianOfficeInstallationConfig>.Current;
            configure?.Invoke(config);
            if (config.GetSelectedOfficeApplications() == null)
                config.SetSelectedOfficeApplication(new List<IOfficeApplicationHelper>());

            if (CanShowWindow)
            {
                SetValues(config);
                if (ShowDialog(ParnianOfficeContext.Instance.Utils.GetParentWrapperForMSIExecForms()) == DialogResult.OK)
                    GetValues(config);
            }
            return config;
        }

        internal void SetValues(ParnianOfficeInstallationConfig config)
        {
            _fonts.Checked = config.PersianFonts;
            _service.Checked = config.WidowsService;
            _keyboard.Checked = config.PersianKeyboard;
            _office.Checked = config.Office;
            _startUp.Checked = config.StartUp;
            _calendar.Checked = config.WindowsPersianCalendar;
        }

        internal void GetValues(ParnianOfficeInstallationConfig config)
        {
            config.PersianFonts = _fonts.Checked;
            config.WidowsService = _service.Checked;
            config.PersianKeyboard = _keyboard.Checked;
            config.Office = _office.Checked;
            config.StartUp = _startUp.Checked;
            config.WindowsPersianCalendar = _calendar.Checked;
        }
    }
}
