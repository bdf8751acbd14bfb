/*
 * A text report written through format strings, with or without line ends, and read back as one
 * string.
 */
using DRANOZA.Alvirex.Misc;

namespace DRANOZA.Alvirex.StatusReporting
{
    public interface IStatusReport
    {
        void Write(string format, params object[] args);
        void WriteLine(string format, params object[] args);

        string GetString();
    }
}
