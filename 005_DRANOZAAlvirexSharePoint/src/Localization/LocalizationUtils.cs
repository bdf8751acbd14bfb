/*
 * Resolves SharePoint 16 hive folders from the 64-bit Program Files path, and converts between
 * locale names and numeric locale ids. It also extracts class names and key/value pairs from
 * JavaScript resource files with regular expressions. Locale conversion feeds the satellite
 * resource assembly names. A resx helper derives culture-specific file names, and a JS parser
 * reports script errors.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    using DRANOZA.Alvirex.ServiceContext;
    using DRANOZA.Alvirex.SharePoint.Localization.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    public class LocalizationUtils : ContextUtility<LocalizationUtils, ILocalzationServiceContext>
    {

        public string GetProgramFilesFolder() => SharePointModuleUtility.Instance.GetProgramFilesFolder64();
        /// <summary>
        /// Builds on GetProgramFilesFolder with the fixed hive-16 path; IsSharePoint2016Instaled
        /// only checks that this folder exists.
        /// </summary>
        public string GetLayoutsFolder() => GetProgramFilesFolder() + "\\Common Files\\microsoft shared\\Web Server Extensions\\16\\TEMPLATE\\LAYOUTS";

        public string GetTemplateFolder() => GetProgramFilesFolder() + "\\Common Files\\microsoft shared\\Web Server Extensions\\16\\TEMPLATE";

        public string GetStringClassNameFromJsContent(string JsResourceContent)
        {
            // The lazy group captures the first quoted name after registerClass(, ignoring case;
            // with no match the result is an empty string.
            var m = Regex.Match(JsResourceContent, "registerClass\\s*\\(\"(.+?)\"", RegexOptions.IgnoreCase);
            return m.Groups.Count < 2 ? "" : m.Groups[1].Value;
        }

        public List<KeyValuePair<string, string>> ReadJsResourceEntries(string jsContent, string className)
        {
            var items = new List<KeyValuePair<string, string>>();
            // Dots in the class name are escaped so they match literally, e.g. class "Res.Strings"
            // matches Res.Strings.title="Hi" and yields ("title", "Hi"); no whitespace is allowed
            // around the equals sign.
            var pattern = $"{className.Replace(".", "\\.")}\\.(.+?)=\"(.+?)\"";
            var mc = Regex.Matches(jsContent, pattern, RegexOptions.IgnoreCase);
            for (int i = 0; i < mc.Count; i++)
            {
                var m = mc[i];
                if (m.Groups.Count > 2)
                {
                    items.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value));
                }
            }
            return items;
        }
        public int GetLocaleId(string locale)
        {
            // Null or blank input defaults to 1033, and input is trimmed and lowercased, so "
            // EN-US " gives 1033; any unlisted value returns 0, the same as "neutral".
            locale = !string.IsNullOrWhiteSpace(locale) ? locale : "1033";
            switch (locale.ToLowerInvariant().Trim())
            {
                case "neutral":
                    return 0;
                case "1033":
                case "en-us":
                    return 1033;
                case "1065015":
                case "fa-15":
                    return 1065015;
                case "1065":
                case "fa-ir":
                    return 1065;
                case "1025":
                case "ar-sa":
                    return 1025;
                case "1164":
                case "prs-af":
                    return 1164;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Unlisted ids return an empty string.
        /// </summary>
        public string GetLocaleName(int localeId)
        {
            switch (localeId)
            {
                case 0:
                    return "neutral";
                case 1065:
                    return "fa-IR";
                case 1033:
                    return "en-US";
                case 1025:
                    return "ar-SA";
                case 1164:
                    return "prs-AF";
                case 1065015:
                    return "fa-15";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Round-trips through the id, so "fa-ir" becomes "fa-IR" and an unknown name becomes
        /// "neutral".
        /// </summary>
        public string GetLocaleName(string locale) => GetLocaleName(GetLocaleId(locale));

        public bool IsSharePoint2016Instaled() => Directory.Exists(GetLayoutsFolder());

        public AssemblyName GetResourceAssemblyName(string assembly, string locale) => new AssemblyName($"{assembly.ToLowerInvariant().Replace(".dll", "")}, Version=16.0.0.0, Culture={(locale == "neutral" ? locale : GetLocaleName(GetLocaleId(locale)))}, PublicKeyToken=71e9bce111e9429c");

        /// <summary>
        /// Compares culture names case-insensitively over all cultures and returns null when none
        /// matches.
        /// </summary>
        public CultureInfo GetCulture(string culture) => CultureInfo.GetCultures(CultureTypes.AllCultures).Where(x => string.Compare(x.Name, culture, true) == 0).FirstOrDefault();

        internal ResXFileNameHelper GetResxFileHelper(string fileName) => ResXFileNameHelper.Parse(fileName);

        public string GetResxFileNameForCulture(string baseName, string culture)
        {
            var h = GetResxFileHelper(baseName);
            if (!h.IsValid) throw new Exception($"Invalid Resx FileName :{baseName}");
            return h.GetName(culture);
        }
        public List<String> GetJsErrors(String source,bool includeWarnings = false)
        {

            JSUtils jsutils;
            jsutils = new JSUtils();
            jsutils.Parse(source, "JS1273,JS1281");
            // Keeps only entries flagged as errors unless includeWarnings is true, in which case
            // every entry is returned.
            return jsutils.Errors.Where(x => x.IsError || includeWarnings).Select(x => x.ToString()).ToList();

        }
    }
}
