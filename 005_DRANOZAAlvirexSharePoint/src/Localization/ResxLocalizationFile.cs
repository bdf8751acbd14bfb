using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using DRANOZA.Alvirex.SharePoint.Localization.Helpers;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// A neutral .resx of the hive (English); its strings form one table named after the file, and
    /// the build writes "name.fa-IR.resx" beside it.
    /// </summary>
    internal class ResxLocalizationFile : LocalizationFile
    {
        string TableName { get { return ResXFileNameHelper.Parse(InvariantFileName).BaseName; } }

        protected override void FillResourceTable(ILocaliztionTable table)
        {
            if (!File.Exists(FileName)) return;
            using (var reader = new ResXResourceReader(FileName))
                foreach (DictionaryEntry e in reader)
                    if (e.Value is string)
                        table.AddEntry(Name, TableName, e.Key.ToString(), Locale, (string)e.Value);
        }

        protected override bool DoBuild(LocalizationBuildOptions options)
        {
            var output = GetOutputPath(null, options);
            using (var reader = new ResXResourceReader(InvariantFileName))
            using (var writer = new ResXResourceWriter(output))
            {
                foreach (DictionaryEntry e in reader)
                {
                    var entry = _table.GetEntry(Name, TableName, e.Key.ToString());
                    // A string without an entry keeps its invariant text; other values are copied.
                    writer.AddResource(e.Key.ToString(), e.Value is string && entry != null ? entry.FarsiOrEnglish : e.Value);
                }
            }
            log.InfoFormat("Resx successfully built: {0}", output);
            return File.Exists(output);
        }
    }

    /// <summary>
    /// An en-US satellite resource assembly of the hive (Resources\en-US\x.resources.dll): each
    /// .resources table's strings are translated and saved as the fa-IR satellite.
    /// </summary>
    internal class ResourceAssemblyLocalizationFile : LocalizationFile
    {
        Helpers.ResourceAssemblyHelper Open(string fileName)
        {
            var helper = new Helpers.ResourceAssemblyHelper();
            helper.Open(fileName);
            return helper;
        }

        protected override void FillResourceTable(ILocaliztionTable table)
        {
            if (!File.Exists(FileName)) return;
            foreach (var t in Open(FileName).GetResourceTables())
                foreach (var s in t.ResourceStrings)
                    table.AddEntry(Name, Neutral(t.Name), s.Key, Locale, s.Value);
        }

        /// <summary>The manifest name without its culture, so every locale shares the table.</summary>
        static string Neutral(string manifestName)
        {
            var tokens = manifestName.Split('.').ToList();
            if (tokens.Count > 2)
            {
                try { if (new System.Globalization.CultureInfo(tokens[tokens.Count - 2]).Name.Length > 0) tokens.RemoveAt(tokens.Count - 2); }
                catch { }
            }
            return string.Join(".", tokens);
        }

        protected override bool DoBuild(LocalizationBuildOptions options)
        {
            var output = GetOutputPath(null, options);
            var helper = Open(InvariantFileName);
            foreach (var t in helper.GetResourceTables())
                foreach (var s in t.ResourceStrings.ToList())
                {
                    var entry = _table.GetEntry(Name, Neutral(t.Name), s.Key);
                    if (entry != null) t.AddResourceString(s.Key, entry.FarsiOrEnglish);
                }
            var result = helper.SaveAs(o =>
            {
                o.Culture = new System.Globalization.CultureInfo(options.LangCode);
                o.Path = Path.GetDirectoryName(output);
                o.FileName = Path.GetFileName(output);
                o.PublicToken = null;
            });
            log.InfoFormat("Resource assembly successfully built: {0}", output);
            return result && File.Exists(output);
        }
    }
}
