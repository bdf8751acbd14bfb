namespace DRANOZA.Alvirex.Office.Helpers
{
    /// <summary>
    /// One value of a Windows "Run" key: its name, the command it starts, and whether it is the
    /// machine-wide (HKLM) or per-user (HKCU) key.
    /// </summary>
    public class WindowsStartupEntry
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public bool AllUsers { get; set; }
    }
}
