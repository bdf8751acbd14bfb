using System;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Maps between numeric locale ids and locale names; the string properties expose the locale
    /// names the add-on uses.
    /// </summary>
    public interface ILocaleHelper
    {
        /// <summary>
        /// Gets the locale id.
        /// </summary>
        /// <param name="locale">The locale.</param>
        /// <returns>System.Int32.</returns>
        int GetLocaleId(string locale);

        /// <summary>
        /// Locale names exposed as properties, so callers do not repeat string literals.
        /// </summary>
        string dari { get; }

        /// <summary>
        /// Gets the name of the locale.
        /// </summary>
        /// <param name="localeId">The locale identifier.</param>
        /// <returns>System.String.</returns>
        string GetLocaleName(int localeId);

        /// <summary>
        /// Gets the name of the locale.
        /// </summary>
        /// <param name="localeName">Name of the locale.</param>
        /// <returns>System.String.</returns>
        string GetLocaleName(string localeName);

        string en_us { get; }

        string fa_ir { get; }

        /// <summary>
        /// Gets the fa 15.
        /// </summary>
        /// <value>The fa 15.</value>
        string fa_15 { get; }

        /// <summary>
        /// Gets the neutral.
        /// </summary>
        /// <value>The neutral.</value>
        string neutral { get; }
    }
}
