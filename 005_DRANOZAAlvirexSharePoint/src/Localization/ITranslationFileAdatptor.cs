/*
 * Loads translations for one localization file in a given locale and returns a bool.
 */
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    public interface ITranslationFileAdatptor
    {
        bool Load(ILocalizationFile file, string locale);

    }
}
