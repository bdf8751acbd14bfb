using System;

namespace DRANOZA.Alvirex.Library.Services
{
    internal class PlatformServicesEx : IPlatformServicesEx
    {
        /// <summary>
        /// Determines whether [is windows64].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is windows64]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsWindows64()
        {
            // A 64-bit process can only run on 64-bit Windows, so the OS platform query is needed
            // only when this process is 32-bit.
            return IsCurrentProcess64()  ||
                OsVersionHelper.GetPlatform() == OsVersionHelper.Platform.X64;
        }

        /// <summary>
        /// Determines whether [is current process64].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is current process64]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCurrentProcess64()
        {
            // Pointer size is 8 bytes only in a 64-bit process and 4 in a 32-bit one.
            return System.IntPtr.Size == 8;
        }

        /// <summary>
        /// Determines whether [is w ow64].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is w ow64]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsWow64()
        {
            // WOW64 means a 32-bit process running on 64-bit Windows.
            return this.IsWindows64() && !this.IsCurrentProcess64();
        }
        public IComRegisterationHelper GetComRegisterationHelper() {
            return new ComRegisterationHelper();
        }
    }


}
