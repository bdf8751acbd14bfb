/*
 * Declares reading font schemes and installing fonts, one or all, and lists the font file formats
 * ttf, woff, eot and svg.
 */
using System.Collections.Generic;
using System.Drawing.Text;
using System.Xml.Serialization;

namespace DRANOZA.Alvirex.SharePoint.Installation
{
    public interface ISPFontHelper
    {
        List<ISPFontScheme> GetFontSchema(bool refresh = false);
        bool InstallFont(string typeFaceName);
        int InstallFonts();
    }


    enum FontType
    {
        ttf,
        woff,
        eot,
        svg
    }
}
