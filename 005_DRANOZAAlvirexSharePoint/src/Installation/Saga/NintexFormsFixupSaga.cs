/*
 * Inserts a Persian date patch, read from the embedded ResourceFile resource, into Hijri-AR.js in
 * the layouts folder named by nintex_froms_lyaout_directory, between a start marker comment and an
 * end marker comment, and removes it on rollback. Commit and rollback both count a machine without
 * that file as success, and they turn any exception from patchFile into a false result.
 * Verification reports healthy without looking at the file.
 */
using System;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// نصب کننده 
    /// </summary>
    class NintexFormsFixupSaga : InstallationSagaBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static ILogger log = GNExtensions.GetLogger(typeof(HeroWebPartSaga));

        const string nintex_froms_lyaout_directory = @"Common Files\microsoft shared\Web Server Extensions\16\TEMPLATE\LAYOUTS\NintexForms";
        const string HIJRI_AR_JS_FILE_NAME = "Hijri-AR.js"; 
        string hijri_ar_file_name;
        const string PARNIAN_START_TAG = @"/*Parnian Start*/";
        const string PARNIAN_END_TAG = @"/*Parnian End*/";

        /// <summary>
        /// سازنده پیش فرض
        /// </summary>
        /// <param name="options"></param>
        public NintexFormsFixupSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "NintexForms";
            DisplayName = "Fixup for NintexFroms";
            Description = "Provides Persian date support for Nintex Forms";
            patch = DRANOZA.Alvirex.SharePoint.Resources.ResourceFile.Hijri_AR_Patch;
            // The target path is fixed at construction from the 64-bit Program Files folder, the
            // layouts folder and the file name.
            hijri_ar_file_name = Path.Combine(Context.Utils.GetProgramFilesFolder64(), nintex_froms_lyaout_directory, HIJRI_AR_JS_FILE_NAME);
        }

        private bool NintextFormExists()
        {
            return
                !String.IsNullOrWhiteSpace(hijri_ar_file_name) &&
                Directory.Exists(Path.GetDirectoryName(hijri_ar_file_name)) &&
                File.Exists(hijri_ar_file_name);
        }

        string patch;
        private bool patchFile(string file, bool remove = false)
        {
            if (!File.Exists(file)) throw new Exception(String.Format("File '{0}' does not exists", file));

            var text = File.ReadAllText(file);

            int start = text.IndexOf(PARNIAN_START_TAG);
            // An IndexOf result below 1 counts as missing, so a marker at the very first character
            // is appended again.
            if (start < 1) text += "\r\n" + PARNIAN_START_TAG;

            int end = text.IndexOf(PARNIAN_END_TAG);
            if (end < 1) text += "\r\n" + PARNIAN_END_TAG;

            start = text.IndexOf(PARNIAN_START_TAG);
            end = text.IndexOf(PARNIAN_END_TAG);

            var first_text = text.Substring(0, start + PARNIAN_START_TAG.Length + 1);
            var last_text = text.Substring(end);

            if (remove)
            {
                text = (first_text + last_text).Replace(PARNIAN_START_TAG, "").Replace(PARNIAN_END_TAG, "");
            }
            else
            {
                text = first_text + patch + last_text;

            }
            File.WriteAllText(file, text);
            // The file is read back so that the result reflects the disk: the start marker should
            // be present after patching and absent after removal.
            text = File.ReadAllText(file);
            return remove ? !text.Contains(PARNIAN_START_TAG) : text.Contains(PARNIAN_START_TAG);
        }


        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            bool result = false;
            try
            {
                // patchFile runs only when the file exists.
                result = !NintextFormExists() || patchFile(hijri_ar_file_name);
            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while tring to fix 'NintexForms'. Error: {0}", exp.GetBaseException().Message);
            }

            if (result) log.CriticlaInfoFormat("'NintexFroms' successfully fixed for Persian date support. ");
            else log.WarnFormat("We failed to fix up 'NintexForms'. Persian date will not be available in Nintext Froms.");

            return result;
        }

        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            var isHealthy = true; //in this way on error situtation we dont lost the log

      
            try
            {
            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while trying to CheckHealth of installed java script files: {0}", exp.Message);
            }

            return isHealthy;
        }


        protected override bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            bool result = false;
            try
            {
                // Rollback passes remove = true and otherwise works like commit, including
                // returning success when the file is absent.
                result = !NintextFormExists() || patchFile(hijri_ar_file_name, true);
            }
            catch (Exception exp)
            {
                log.ErrorFormat("An error occured while tring to unfix 'NintextFroms'. Error: {0}", exp.GetBaseException().Message);
            }

            if (result) log.CriticlaInfoFormat("'NintextFroms' successfully unfixed for Persian date support. ");
            else log.WarnFormat("We failed to unfix 'NintexForms'. ");

            return result;
        }


    }
}
