using System;
using System.Globalization;
using System.IO;

namespace DRANOZA.Alvirex.SharePoint.Localization.Helpers
{
    /// <summary>
    /// Splits a resx file name "folder\base[.culture].resx" into its parts and names its culture
    /// variants.
    /// </summary>
    internal class ResXFileNameHelper
    {
        public string Folder { get; private set; }
        public string BaseName { get; private set; }
        public string Culture { get; private set; }
        public bool IsValid { get; private set; }

        public static ResXFileNameHelper Parse(string fileName)
        {
            var result = new ResXFileNameHelper();
            if (string.IsNullOrWhiteSpace(fileName)) return result;
            var cut = Math.Max(fileName.LastIndexOf('\\'), fileName.LastIndexOf('/'));
            result.Folder = cut < 0 ? "" : fileName.Substring(0, cut + 1);
            var name = fileName.Substring(cut + 1);
            if (!name.EndsWith(".resx", StringComparison.OrdinalIgnoreCase)) return result;
            name = name.Substring(0, name.Length - ".resx".Length);
            var dot = name.LastIndexOf('.');
            if (dot > 0 && IsCulture(name.Substring(dot + 1)))
            {
                result.Culture = name.Substring(dot + 1);
                name = name.Substring(0, dot);
            }
            result.BaseName = name;
            result.IsValid = name.Length > 0;
            return result;
        }

        static bool IsCulture(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length > 10) return false;
            try { return new CultureInfo(name).Name.Length > 0; }
            catch { return false; }
        }

        /// <summary>
        /// The file name for a culture; null, empty or "neutral" gives the neutral file.
        /// </summary>
        public string GetName(string culture)
        {
            var neutral = string.IsNullOrEmpty(culture) || string.Equals(culture, "neutral", StringComparison.OrdinalIgnoreCase);
            return Folder + BaseName + (neutral ? "" : "." + culture) + ".resx";
        }
    }
}
