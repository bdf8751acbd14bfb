/*
 * Carries progress and cancel state for an auto-translation callback in one mutable object.
 * Counters cover items overall (total, processed, auto-translated) and worksheets (count,
 * processed, current name). Every property is a plain get/set over its own private field, with no
 * checks or links between values. Because Cancel has a public setter, whoever holds this object
 * can raise the flag.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    public class AutoTranslationCallBackArgs
    {
        /// <summary>
        /// Until set, the flag is false, counters are 0 and the worksheet name is null.
        /// </summary>
        bool _cancel;
        int _total;
        int _processed;
        int _autoTranslated;
        int _worksheetCount;
        int _worksheetProcessed;
        string _worksheetName;

        /// <summary>
        /// Only stored here; this class never reads the flag itself.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        public int Total
        {
            get { return _total; }
            set { _total = value; }
        }

        public int Processed
        {
            get { return _processed; }
            set { _processed = value; }
        }

        /// <summary>
        /// No check keeps this at or below Processed or Total.
        /// </summary>
        public int AutoTranslated
        {
            get { return _autoTranslated; }
            set { _autoTranslated = value; }
        }

        public int WorksheetCount
        {
            get { return _worksheetCount; }
            set { _worksheetCount = value; }
        }

        /// <summary>
        /// Nothing here ties this count to WorksheetCount or stops it from going past it.
        /// </summary>
        public int WorksheetProcessed
        {
            get { return _worksheetProcessed; }
            set { _worksheetProcessed = value; }
        }

        public string WorksheetName
        {
            get { return _worksheetName; }
            set { _worksheetName = value; }
        }
    }
}
