using System;
using System.Runtime.InteropServices;

namespace DRANOZA.Alvirex.Library.Extensions
{
    public static class UtilityExtensions
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AttachConsole(int processId);

        const int ATTACH_PARENT_PROCESS = -1;

        /// <summary>
        /// Gives a windowed program a console: the parent's when it was started from one, else a new
        /// one. Elsewhere than Windows the process already writes to its terminal.
        /// </summary>
        public static bool AllocateConstole()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return true;
            try
            {
                return AttachConsole(ATTACH_PARENT_PROCESS) || AllocConsole();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool AllocateConstole(this IParnianUtils utils)
        {
            return AllocateConstole();
        }
    }
}
