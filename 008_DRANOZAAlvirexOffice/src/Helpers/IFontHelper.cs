using System.Drawing;

namespace DRANOZA.Alvirex.Office.Helpers
{
    public interface IFontHelper
    {
        bool FontExists(string fontName);
        bool AddFont(string fontFileName);
        FontFamily[] GetInstalledFonts();
        string GetFontName(string fontFileName);
    }
}
