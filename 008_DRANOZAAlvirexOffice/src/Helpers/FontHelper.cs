using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace DRANOZA.Alvirex.Office.Helpers
{
    /// <summary>
    /// Installs a font file for every user: copies it into the system fonts folder and records it
    /// under the Windows fonts registry key.
    /// </summary>
    public class FontHelper : IFontHelper
    {
        public const string FontsRegistryKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

        public bool FontExists(string fontName)
            => GetInstalledFonts().Any(x => string.Compare(x.Name, fontName, true) == 0)
               || GetRegisteredFontFile(fontName) != null;

        public bool AddFont(string fontFileName)
        {
            var name = GetFontName(fontFileName);
            if (string.IsNullOrEmpty(name)) return false;

            var fontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (string.IsNullOrEmpty(fontsFolder))
                fontsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".fonts");
            Directory.CreateDirectory(fontsFolder);
            var target = Path.Combine(fontsFolder, Path.GetFileName(fontFileName));
            if (string.Compare(Path.GetFullPath(fontFileName), Path.GetFullPath(target), true) != 0)
                File.Copy(fontFileName, target, true);

            using (var key = Registry.LocalMachine.CreateSubKey(FontsRegistryKey))
                key.SetValue(name + " (TrueType)", Path.GetFileName(target));

            return FontExists(name);
        }

        public FontFamily[] GetInstalledFonts()
        {
            using (var fonts = new InstalledFontCollection())
                return fonts.Families;
        }

        /// <summary>
        /// The family name held in the font file, or null when the file is not a font.
        /// </summary>
        public string GetFontName(string fontFileName)
        {
            try
            {
                using (var fonts = new PrivateFontCollection())
                {
                    fonts.AddFontFile(fontFileName);
                    return fonts.Families.Length > 0 ? fonts.Families[0].Name : null;
                }
            }
            catch
            {
                return null;
            }
        }

        private static string GetRegisteredFontFile(string fontName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(FontsRegistryKey))
                return key?.GetValue(fontName + " (TrueType)") as string;
        }
    }
}
