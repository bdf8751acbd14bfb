/*
 * Declares a tray icon contract: find menu items by name, add a module's menu item, and show a
 * module's balloon message.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
    public interface IParnianTrayIcon
    {
        ToolStripMenuItem GetMenuItem(string Name);
        void AddModuleMenuItem(IParnianModule module, ToolStripMenuItem item);
        void DisplayBaloonWindow(IParnianModule module,string Caption,string Message,string url,Bitmap Icon);

    }
}
