/*
 * Carries the translation file name used for language pack installation.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public class LangPackInstallationOptions
    {
        public string TranslationFileName { get; set; }
    
    }
}
