/*
 * Hands out ILogger instances and never returns null: whenever building the native-backed
 * AlvirexLogger throws, it substitutes a NullLogger. The Type overloads always try AlvirexLogger
 * first. The string overload picks a ConsoleLogger when UseConsoleLogger is set, an AlvirexLogger
 * when Utility reports the native library available, and a NullLogger otherwise.
 */
using System;

using Interop.AlvirexNativeLibrary;

namespace DRANOZA.Alvirex.Library
{
    public class Logger
    {
        public static bool UseConsoleLogger
        {
            get { return useConsoleLogger; }
            set { useConsoleLogger = value; }
        }

        static bool useConsoleLogger = false;

        public static bool DoNotUseNativeLogger { get; set; }

        /// <summary>
        /// Behaves exactly like GetLogger(Type); NativeLibraryHelper._GetLogger calls it under this
        /// spelling.
        /// </summary>
        public static ILogger GetLoger(Type type)
        {
            ILogger ret = null;
            try
            {
                ret = new AlvirexLogger(type);
            }
            catch
            {
            }
            if (ret == null)
                ret = new NullLogger(type);
            return ret;
        }

        public static ILogger GetLogger(Type type)
        {
            ILogger ret = null;
            try
            {
                ret = new AlvirexLogger(type);
            }
            catch
            {
            }
            if (ret == null)
                ret = new NullLogger(type);
            return ret;
        }

        /// <summary>
        /// Same fallback as GetLogger(Type), but it also clears the Internal property on the new
        /// logger before returning it.
        /// </summary>
        public static ILogger InternalGetLogger(Type type)
        {
            ILogger ret = null;
            try
            {
                ret = new AlvirexLogger(type);
                // If this assignment throws, ret is already set, so the AlvirexLogger is still
                // returned.
                ret.Internal = null;
            }
            catch
            {
            }
            if (ret == null)
                ret = new NullLogger(type);
            return ret;
        }

        public static ILogger GetLogger(String traceSource)
        {
            ILogger ret = null;
            try
            {
                // The console flag is checked first, so it wins even when the native library is
                // available.
                if(UseConsoleLogger)
                    ret = new ConsoleLogger(traceSource);
                else if (Utility.IsAlvirexLibraryAvailable)
                    ret = new AlvirexLogger(traceSource);
                else
                    ret = new NullLogger(typeof(Logger));
            }
            catch
            {
            }
            // Reached when a logger constructor threw; the fallback NullLogger is tagged with
            // Logger's type, not with the requested trace source.
            if (ret == null)
                ret = new NullLogger(typeof(Logger));
            return ret;
        }

       
    }
}
