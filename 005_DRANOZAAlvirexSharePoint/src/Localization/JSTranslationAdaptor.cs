/*
 * Loads a JS string file for a locale by reading the file's content, and logs any read failure
 * with the locale's input path before rethrowing it.
 */
using System;
using System.IO;
using DRANOZA.Alvirex.SharePoint.BeldeTo;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    internal class JSTranslationAdaptor : ITranslationFileAdatptor
    {
        protected static ILogger log = typeof(JSTranslationAdaptor).GetLogger();

        public bool Load(ILocalizationFile file, string locale)
        {
            bool retVal = false;
            string filePath = file.GetInputPath(locale);
            var utils = LocalizationUtils.Instance;

            try
            {
                string fileContent = file.GetContent_deprecated();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to load 'JS String File': '{0}', Error: '{1}'", filePath, ex.Message);
                // The bare throw passes the original exception on with its stack trace intact, so
                // callers still see the failure after it is logged.
                throw;
            }

            return retVal;
        }

    }
}
