using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Saga;
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    /// <summary>
    /// This feature is for uploading 1033 localizable resources to server to be localized later
    /// </summary>
    public interface ITranslationApplicationServices
    {
        /// <summary>
        /// Generates a translation archive for all organizations on the server using user suppied server url, username 
        /// password in the configuration manager
        /// </summary>
        /// <param name="fileName">destination path of archive</param>
        /// <param name="organizationName">name of the organization to extract archive from, extracted from all organizations if null</param>
        /// <returns>returns the extracted archive physical path</returns>
        string BuildTranslationZipFile(string fileName = "CrmTranslation.zip", string organizationName = null);  

        /// <summary>
        /// Generates a translation archive for all organizations on the server using user suppied server url, username 
        /// password in the configuration manager
        /// </summary>
        /// <param name="fileName">destination path of archive</param>
        /// <param name="configure">configuration options for extraction</param>
        /// <returns>returns the extracted archive physical path</returns>
        string BuildTranslationZipFile(string fileName, Action<InstallationOptions> configure);

        /// <summary>
        /// returns a translation zip file for processing
        /// </summary>
        /// <param name="fileName">physical path of archive, if null returns the /installation/1033-progress.zip</param>
        /// <returns></returns>
        TranslationZipFile OpenTranslationZipFile(string fileName);     


        /// <summary>
        /// Returns the archive build as a saga instead of running it, so no archive path comes back
        /// here. Unlike the first BuildTranslationZipFile overload, fileName has no default value
        /// and must be passed.
        /// </summary>
        ISagaAction GetBuildTranslationZipFileSaga(string fileName, Action<InstallationOptions> configure);
    }
}
