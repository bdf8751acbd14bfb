/*
 * Holds the options of the Build command as plain settable properties: flags that each skip one
 * step, plus paths for the translation file and output folder.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.SharePoint.Messages
{
    [Command("Build", "Builds the language pack.")]
    public class BuildCommand
    {
        public bool SkipAssemblies { get; set; }
        public bool SkipResxFiles { get; set; }
        public bool SkipJsFiles { get; set; }
        public bool SkipTranslation { get; set; }
        public bool SkipDeploy { get; set; }
        public string TranslationFile { get; set; }
        public string OutPutFolder { get; set; }
        /// <summary>
        /// FileName is the only property marked with CommandArgument; the others carry no
        /// attribute.
        /// </summary>
        [CommandArgument(true)]
        public string FileName { get; set; }
    }
}
