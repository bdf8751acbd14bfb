using System.Collections.Generic;

namespace DRANOZA.Alvirex.SharePoint.Localization
{

    /// <summary>
    /// Interface ILocalizationFile
    /// </summary>
    public interface ILocalizationFile
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the locale.
        /// </summary>
        /// <value>The locale.</value>
        string Locale { get; }

        /// <summary>
        /// Gets the type of the file.
        /// </summary>
        /// <value>The type of the file.</value>
        LocalizationFileTypes FileType { get; }


        /// <summary>
        /// Gets the name of the invariant file.
        /// </summary>
        /// <value>The name of the invariant file.</value>
        string InvariantFileName { get; }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <param name="localeName">Name of the locale.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        /// <returns>System.String.</returns>
        string GetContent_deprecated(string localeName = null, bool refresh = false);




        /// <summary>
        /// Returns the content of this file itself; the health check reaches a specific locale by
        /// calling GetLocaleFile first.
        /// </summary>
        string GetContent(bool refresh=false);

        /// <summary>
        /// Gets the name of the java script class.
        /// </summary>
        /// <returns>System.String.</returns>
        string GetJsStringClassName();

        /// <summary>
        /// Pass refresh as true to re-read the string table instead of using a cached one.
        /// </summary>
        ILocaliztionTable GetResourceTable(bool refresh = false);

        /// <summary>
        /// Builds the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>System.Boolean.</returns>
        bool Build(LocalizationBuildOptions options);

        /// <summary>
        /// Deploys the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>System.Boolean.</returns>
        bool Deploy(LocalizationBuildOptions options);


        /// <summary>
        /// Default output path; GetOutputPath can vary it by language and build options.
        /// </summary>
        string OutputPath { get; }
        /// <summary>
        /// Gets the output path.
        /// 
        /// </summary>
        /// <param name="langCode">The language code.</param>
        /// <param name="buildOpions">The build opions.</param>
        /// <returns>System.String.</returns>
        string GetOutputPath(string langCode = null, LocalizationBuildOptions buildOpions = null);




        /// <summary>
        /// Gets the input path.
        /// </summary>
        /// <returns>System.String.</returns>
        string GetInputPath();


        /// <summary>
        /// Gets the input path.
        /// </summary>
        /// <param name="localeName">Name of the locale.</param>
        /// <returns>System.String.</returns>
        string GetInputPath(string localeName);

        /// <summary>
        /// Unit tests
        /// </summary>
        void Test();

        /// <summary>
        /// Gets the locale file.
        /// </summary>
        /// <param name="locale">The locale name.</param>
        /// <param name="refresh">Erase cachced values and refresh file from disk </param>
        /// <returns>ILocalizationFile.</returns>
        ILocalizationFile GetLocaleFile(string locale, bool refresh = false);

        /// <summary>
        /// Gets the known locale files.
        /// </summary>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        /// <returns>List&lt;ILocalizationFile&gt;.</returns>
        List<ILocalizationFile> GetKnownLocaleFiles(bool refresh = false);

        bool Exists { get; }
		/// <summary>
		/// Pass refresh as true to recompute the reconciled table instead of using a cached one.
		/// </summary>
		ILocaliztionTable GetReconciledTable(bool refresh=false);
		/// <summary>
		/// Drops cached content and tables; later calls must read them from disk again.
		/// </summary>
		void FreeMemory();
        /// <summary>
        /// By default Verify also tries to fix the problems it finds; pass false for a check that
        /// only reports.
        /// </summary>
        bool Verify(bool TryFix=true);
    }

}
