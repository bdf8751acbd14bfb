using System;

namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// Microsoft Office Applications enum
    /// </summary>
    public enum OfficeApplications
    {
        /// <summary>
        /// Excel 2003
        /// </summary>
        Excel = 0,
        /// <summary>
        /// Word 2003
        /// </summary>
        Word = 1,
        /// <summary>
        /// Outlook 2003
        /// </summary>
        Outlook = 2,

        /// <summary>
        /// OneNote 2003
        /// </summary>
        OneNote = 3,

        /// <summary>
        /// Project 2003
        /// </summary>
        Project = 4
    }
    /// <summary>
    /// Dfefines tha Services available in the system 
    /// </summary>
    [Flags]
    public enum ServiceOptions
    {
        /// <summary>
        /// Each member is its own bit, so they combine: Monitoring | Diagnostics is 0x05. Nothig is
        /// zero, so HasFlag(Nothig) is always true.
        /// </summary>
        Nothig = 0x0,
        Monitoring = 0x01,
        Injection = 0x02,
        Diagnostics = 0x04
    }
}
