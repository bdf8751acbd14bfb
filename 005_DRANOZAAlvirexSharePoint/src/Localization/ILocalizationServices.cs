using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.SharePoint.Installation;
using DRANOZA.Alvirex.Saga;


namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Listing, table building, spreadsheet export and build entry points for the localization
    /// files.
    /// </summary>
    public interface ILocalizationServices
    {
        /// <summary>
        /// Gets the localized files.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        /// <returns>List&lt;ILocalizationFile&gt;.</returns>
        List<ILocalizationFile> GetFiles(Func<ILocalizationFile, bool> predicate = null, bool refresh=false);

        /// <summary>
        /// Gets the localization table.
        /// </summary>
        /// <param name="refres">if set to <c>true</c> [refres].</param>
        /// <param name="progress">The progress.</param>
        /// <param name="predicate">The predicate.</param>
        /// <returns>LocalizationTable.</returns>
        LocalizationTable GetLocalizationTable(bool refres = false,
                                               Func<int, string, bool> progress = null,
                                               Func<ILocalizationFile, bool> predicate = null);

        /// <summary>
        /// Saves the excel file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileIncludes">The file includes.</param>
        /// <param name="stringsInclude">The strings include.</param>
        /// <returns>System.Boolean.</returns>
        bool SaveExcelFile(string fileName, string fileIncludes = null, string stringsInclude = null);

        /// <summary>
        /// Saves the excel file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="selector">The selector.</param>
        /// <returns>System.Boolean.</returns>
        bool SaveExcelFile(string fileName, Func<LocalizationEntry,bool> selector);


        /// <summary>
        /// Builds the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>System.Boolean.</returns>
        bool Build(LocalizationBuildOptions options);

        /// <summary>
        /// Builds the specified configure.
        /// </summary>
        /// <param name="configure">The configure.</param>
        bool Build(Action<LocalizationBuildOptions> configure);

        /// <summary>
        /// Gets the factory translation.
        /// </summary>
        /// <returns>ExcelTranslationFile.</returns>

        ExcelTranslationFile GetFactoryTranslation();
    }
}
