/*
 * Records a language pack file by its full path, file type and language, which are fixed by the
 * constructor, along with working and server path strings that callers may set later.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class MissingFile
    {
        private string path;
        private LangPackFileTypes type;
        private string languageId; 
        private string workingPath;
        private string severPath;
        
        public string Path 
        {
            get => path;
            private set => path = value;
        }
        // ReSharper disable once ConvertToAutoProperty
        public LangPackFileTypes Type
        {
            get => type;
            private set => type = value;
        }
        // ReSharper disable once ConvertToAutoProperty
        public string LanguageId
        {
            get => languageId; 
            private set => languageId = value;
        }

        public string WorkingPath
        {
            get { return workingPath; }
            set { workingPath = value; }
        } 

        public string SeverPath { get { return severPath; } set { severPath = value; } }

        /// <summary>
        /// Path, Type and LanguageId have private setters, so after construction only WorkingPath
        /// and SeverPath can change. No argument is checked, so null values are stored as given.
        /// </summary>
        public MissingFile(string fullPath, LangPackFileTypes type, string language )
        {
            Path = fullPath;
            Type = type;
            LanguageId = language;
        }

    }
}
