namespace DRANOZA.Alvirex.Office
{
    public enum OfficeApplicationNames
    {
        Unknown = 0,
        Word = 1,
        Project = 2,
        Excel = 3,
        Outlook = 4,
        Access = 5,
        OneNote = 6,
        PowerPoint = 7,
        InfoPath = 8,
        All = 9,
    }
}
