using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DRANOZA.Alvirex.Resources
{
    /// <summary>
    /// Strongly-typed access to Common.resx (command texts, captions). The images and icons are not
    /// shipped; reading them gives null.
    /// </summary>
    public class Common
    {
        static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("DRANOZA.Alvirex.Resources.Common", typeof(Common).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        static string S(string name) { return ResourceManager.GetString(name, Culture); }
        static Bitmap B(string name) { return ResourceManager.GetObject(name, Culture) as Bitmap; }
        static Icon I(string name) { return ResourceManager.GetObject(name, Culture) as Icon; }

        public static string CMD_HELP { get { return S("CMD_HELP"); } }
        public static string CMD_HELP_DESCRIPTION { get { return S("CMD_HELP_DESCRIPTION"); } }
        public static string CMD_HELP_HELP { get { return S("CMD_HELP_HELP"); } }
        public static string CMD_EXECUTE_METHOD { get { return S("CMD_EXECUTE_METHOD"); } }
        public static string CMD_EXECUTE_METHOD_DESCRIPTION { get { return S("CMD_EXECUTE_METHOD_DESCRIPTION"); } }
        public static string CMD_EXECUTE_METHOD_HELP { get { return S("CMD_EXECUTE_METHOD_HELP"); } }
        public static string ParnianFormCaption { get { return S("ParnianFormCaption"); } }

        public static Bitmap Banner { get { return B("Banner"); } }
        public static Bitmap Home_Icon { get { return B("Home_Icon"); } }
        public static Bitmap Help { get { return B("Help"); } }
        public static Bitmap Community_Help { get { return B("Community_Help"); } }
        public static Bitmap keepassx { get { return B("keepassx"); } }
        public static Bitmap Gears_16x16 { get { return B("Gears_16x16"); } }
        public static Icon None_yellow { get { return I("None_yellow"); } }
        public static Icon Succeed_green { get { return I("Succeed_green"); } }
        public static Icon Installed_Red { get { return I("Installed_Red"); } }
    }
}
