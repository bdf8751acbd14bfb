/*
 * Declares a font scheme as a file of named font slots. Each slot has per-script typefaces that
 * can be read and set by language, and an enum lists known scheme names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRANOZA.Alvirex.SharePoint.Installation
{
    public interface IFontSlot
    {
        string Name { get; }
        string csTypeFace { get; set; }
        string ArabicTypeFace { get; set; }
        string GetScriptTypeFace(string lang);
        void SetScriptTypeFace(string lang, string typeface);
    }

    public interface ISPFontScheme
    {

        string FilName { get; }

        List<IFontSlot> GetFontSlots(bool refresh = false);
        void Save(string fileName = null);

        string Name { get; }
    }

    enum KnownSchems
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named scheme.
        /// </summary>
        Bodoni = 1,
        Georgia,
        Rockwell,
        Blueprint,
        Century_Gothic,
        Impact,
        Typewriter_Elite
    }



}
