/*
 * Builds the content localization output by copying one whole resource file, not by filling a
 * table. Table loading only creates an empty LocalizationTable, and FillResourceTable adds nothing
 * to it. DoBuild picks the first input file that exists, in the order fa-IR, prs-AF, en-US, and
 * copies it to the output path.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    using System;
    using System.IO;
    using DRANOZA.Alvirex.ServiceContext;
    using DRANOZA.Alvirex.SharePoint.Installation;
    using DRANOZA.Alvirex.SharePoint.Resources;

    class ContentLocalizationFile : LocalizationFile
    {
        protected override bool LoadResourceTable_deprecated()
        {
            _table = new LocalizationTable();

            return true;
        }

        public override string GetInputPath(string localeName)
        {
            return base.GetInputPath(localeName);
        }

        public override string GetOutputPath(string langCode = null, LocalizationBuildOptions buildOpions = null)
        {
            return base.GetOutputPath(langCode, buildOpions);
        }

        protected override bool DoBuild(LocalizationBuildOptions options)
        {
            var result = false;

            // With no options passed, the current shared configuration is used instead, so
            // LangCode and OverrideInPlaceTranslation are read from it.
            options = options ?? SimpleConfiguration<LocalizationBuildOptions>.Current;

            var outFile = GetOutputPath(options.LangCode, options);

            try
            {
                var inFile = GetInputPath("fa-IR");

                // Clearing the path makes the next check skip fa-IR and start at prs-AF. For
                // example, with the override off and only an en-US file present, inFile moves from
                // fa-IR to prs-AF to en-US.
                if (options.OverrideInPlaceTranslation)
                    inFile = "";

                if (inFile == "" || !File.Exists(inFile))
                    inFile = GetInputPath("prs-AF");

                if (!File.Exists(inFile))
                    inFile = GetInputPath("en-US");

                if (!File.Exists(inFile))
                    throw new FileNotFoundException(String.Format("Content Resource file not found"));

                // The output folder is created first, because File.Copy fails when the target
                // directory does not exist.
                if (!Directory.Exists(Path.GetDirectoryName(outFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(outFile));

                // Overwrite is true, so an earlier build's output is replaced.
                File.Copy(inFile, outFile, true);

                log.InfoFormat("'Content Resource Successfully Built' :{0}", outFile);

                result = File.Exists(outFile);


            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to build 'Resource Content'. File :{0}, Error: {1}", outFile, ex.Message);
                // After logging, the exception is rethrown, so the caller sees the failure rather
                // than a false result.
                throw;
            }

            return result;
        }



        protected override void FillResourceTable(ILocaliztionTable table)
        {
            // do nothing
        }
    }
}
