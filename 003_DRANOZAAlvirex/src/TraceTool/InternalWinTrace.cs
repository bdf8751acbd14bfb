namespace TraceTool
{
    /// <summary>
    /// Store a number of useful tracing properties for each window
    /// </summary>
    internal class InternalWinTrace
    {
        public string Id;               // id of the window
        public bool IsMultiColTree;     // is this window multicol (like multicoltreeview)
        public int MainCol;				// if multicol, wich col is the main column of the widnow
        public string TitleList;        // initial title of the window ( $1,  $3 (s), $3(i))
        public string LogFileName;
        public string LastLocalLogFileName;
        public int LogFileType;
        public int MaxLines;
        public int CurrentFileNumber;
        public int LinesWritten;

        /// <summary>
        /// Every field starts with a value, so a new window record never holds null strings and its
        /// counters start at zero. The log file type starts as Normal.
        /// </summary>
        public InternalWinTrace()
        {
            Id = "";
            IsMultiColTree = false;
            MainCol = 0;
            TitleList = "";
            LogFileName = "";
            LastLocalLogFileName = "";
            LogFileType = (int)(WinTrace.LogFileTypes.Normal);
            MaxLines = -1;
            CurrentFileNumber = 0;
            LinesWritten = 0;
        }
    }
}
