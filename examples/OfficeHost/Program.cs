// Example host: the desktop application's part for the Office module (008). It loads the built
// module with the library's own loader, hands it an application with a tray menu, and opens the
// settings page from that menu. Run: xvfb-run -a mono OfficeHost.exe [module folder] [seconds]
// (with seconds, the settings window is closed after that long, as a user would close it).
using System;
using System.Linq;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Net20;

namespace DRANOZA.Alvirex.Office.Host
{
    /// <summary>The tray application: a context menu that starts with the Settings item.</summary>
    class TrayApplication : IParnianApplication, IParnianTrayIcon
    {
        readonly ContextMenuStrip _menu = new ContextMenuStrip();

        public TrayApplication()
        {
            _menu.Items.Add(new ToolStripMenuItem("Settings") { Name = "mnuSettings" });
        }

        public ContextMenuStrip GetContextMenu() => _menu;
        public IParnianTrayIcon TrayIcon => this;

        public ToolStripMenuItem GetMenuItem(string Name)
            => _menu.Items.Find(Name, true).OfType<ToolStripMenuItem>().FirstOrDefault();

        public void AddModuleMenuItem(IParnianModule module, ToolStripMenuItem item) => _menu.Items.Add(item);

        public void DisplayBaloonWindow(IParnianModule module, string Caption, string Message, string url, System.Drawing.Bitmap Icon)
            => Console.WriteLine("{0}: {1} - {2}", module.Name, Caption, Message);
    }

    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            GNLibInstance<GNLib20, IGNLibInstance>.Initialize(false, x => x.ApplicationName = "OfficeHost");
            var folder = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;
            var modules = GlobalInsance.Default.LibraryServices.GetUtility().LoadParnianModulesInFolder(folder);
            Console.WriteLine("Modules loaded: {0}", string.Join(", ", modules.Select(x => x.Name)));

            var app = new TrayApplication();
            foreach (var module in modules.OfType<BaseParnianModule>())
                module.InitializeInParnianApplication(app);
            foreach (ToolStripItem item in app.GetContextMenu().Items)
                Console.WriteLine("Menu: {0} '{1}' ({2} sub-items)", item.Name, item.Text, (item as ToolStripMenuItem)?.DropDownItems.Count ?? 0);

            var seconds = args.Length > 1 ? int.Parse(args[1]) : 0;
            var timer = new System.Threading.Timer(_ =>
            {
                var window = GlobalInsance.Default.WebBrowserForm;
                window.BeginInvoke((Action)(() =>
                {
                    Console.WriteLine("Settings window '{0}' shows {1}; elements bound: {2}", window.Text, window.Browser.Url,
                        string.Join(", ", window.Browser.WebControls.Select(x => x.Id)));
                    window.Close();
                }));
            }, null, seconds > 0 ? seconds * 1000 : System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            var settings = app.TrayIcon.GetMenuItem("mnuSettings");
            Console.WriteLine("Opening the settings page from the '{0}' menu item.", settings.Text);
            settings.PerformClick();
            return modules.Count > 0 ? 0 : 1;
        }
    }
}
