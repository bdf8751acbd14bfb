using System.Collections.Generic;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Interface ILocaliztionTable
    /// </summary>
    public interface ILocaliztionTable
    {
        /// <summary>
        /// Gets the entry.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="table">The table.</param>
        /// <param name="name">The name.</param>
        /// <returns>LocalizationEntry.</returns>
        LocalizationEntry GetEntry(string file, string table, string name, bool add = false);

        /// <summary>
        /// Adds the entry.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="table">The table.</param>
        /// <param name="name">The name.</param>
        /// <param name="locale">The locale.</param>
        /// <param name="value">The value.</param>
        /// <returns>LocalizationEntry.</returns>
        LocalizationEntry AddEntry(string file, string table, string name, string locale, string value);

        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <value>The entries.</value>
        List<LocalizationEntry> Entries { get; }

        /// <summary>
        /// Translates the entries.
        /// </summary>
        /// <param name="options">The options.</param>
        void Translate(TranslationOptions options=null);

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="table">The table.</param>
        /// <param name="name">The name.</param>
        /// <returns>System.String.</returns>
        string GetValue(string file,string table,string name);
    }
}
