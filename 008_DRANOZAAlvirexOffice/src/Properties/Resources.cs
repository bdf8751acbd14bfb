// Strongly typed access to Properties/Resources.resx (strings only; the menu images are not shipped and read as null).
using System.Drawing;
using System.Resources;

namespace DRANOZA.Alvirex.Office.Properties
{
    internal class Resources
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("DRANOZA.Alvirex.Office.Properties.Resources", typeof(Resources).Assembly);

        internal static string ERR_ADDINFAILED => ResourceManager.GetString("ERR_ADDINFAILED");
        internal static string MSG_SUCCEEDED => ResourceManager.GetString("MSG_SUCCEEDED");
        internal static string MSG_FAILED => ResourceManager.GetString("MSG_FAILED");
        internal static string MSG_LICENSE_SUCCEED => ResourceManager.GetString("MSG_LICENSE_SUCCEED");
        internal static string MSG_LICENSE_FAILED => ResourceManager.GetString("MSG_LICENSE_FAILED");
        internal static string MNU_Office_Module => ResourceManager.GetString("MNU_Office_Module");
        internal static string MNU_Office_Outlook => ResourceManager.GetString("MNU_Office_Outlook");
        internal static string MNU_Office_Project => ResourceManager.GetString("MNU_Office_Project");
        internal static string MNU_Office_Word => ResourceManager.GetString("MNU_Office_Word");
        internal static string MNU_Office_Excel => ResourceManager.GetString("MNU_Office_Excel");
        internal static string MNU_Office_Access => ResourceManager.GetString("MNU_Office_Access");
        internal static string MNU_Office_InfoPath => ResourceManager.GetString("MNU_Office_InfoPath");
        internal static string MNU_Office_PowerPoint => ResourceManager.GetString("MNU_Office_PowerPoint");

        internal static Bitmap Primavera32x32 => (Bitmap)ResourceManager.GetObject("Primavera32x32");
        internal static Bitmap OutLookIcon32x32 => (Bitmap)ResourceManager.GetObject("OutLookIcon32x32");
        internal static Bitmap MSP2010_32x32 => (Bitmap)ResourceManager.GetObject("MSP2010_32x32");
        internal static Bitmap Word32x32 => (Bitmap)ResourceManager.GetObject("Word32x32");
        internal static Bitmap Excel2010_32x32 => (Bitmap)ResourceManager.GetObject("Excel2010_32x32");
        internal static Bitmap Access32x32 => (Bitmap)ResourceManager.GetObject("Access32x32");
        internal static Bitmap InfoPath32x32 => (Bitmap)ResourceManager.GetObject("InfoPath32x32");
        internal static Bitmap PowerPnt32x32 => (Bitmap)ResourceManager.GetObject("PowerPnt32x32");
    }
}
