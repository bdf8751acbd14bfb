/*
 * Provides a static front over one native library instance object, which the static constructor
 * creates through Reset and stores in nativeInstance. Almost every member checks Instance first
 * and returns a neutral result when the native object could not be created: false, an empty
 * string, or a fixed message. License members get a module definition by name from the native
 * module manager through AddModule before reading or updating it. RegisterServer and _Ping do not
 * touch the native object.
 */
using System;
using System.Reflection;

using System.Security.Permissions;

using System.Diagnostics;


namespace DRANOZA.Alvirex.Library
{
    public class NativeLibraryHelper
    {
        static ILogger __logger;

        private static object nativeInstance = null;

        /// <summary>
        /// The logger is assigned before Reset so it exists by the time any member that logs is
        /// called.
        /// </summary>
        static NativeLibraryHelper()
        {
            __logger = Logger.GetLogger("NativeLibraryHelper");
            Reset();
        }

        /// <summary>
        /// Returns true whenever the native object exists; the outcome of the native call itself is
        /// not inspected.
        /// </summary>
        public static bool ConfigureTraceSource(string traceSourceName,bool CreateIfNotFound,int iLevel, bool Save)
        {
            if (Instance != null)
            {
                Instance.ConfigureTraceSource(traceSourceName,CreateIfNotFound, iLevel, Save);
                return true;
            }
            else
                return false;
        }



      

        public static bool NativeDiagnostics(int DiagnosticeItem, string traceSource, out string errMessage)
        {
            // Out parameters must be assigned on every path, so errMessage stays "" when there is
            // no native object.
            errMessage = "";
            if (Instance != null)
            {
                return Instance.ExecuteDiagnostics(DiagnosticeItem, traceSource, out errMessage);
            }
            else
                return false;
        }


        /// <summary>
        /// Starts regsvr32 in silent mode (/s) with the quoted path and does not wait for it, so
        /// true only means the process was launched, not that registration succeeded.
        /// </summary>
        public static bool RegisterServer(string fileName)
        {
            System.Diagnostics.Process process = new Process();
            process.StartInfo.FileName = "regsvr32";
            process.StartInfo.Arguments = String.Format(" /s \"{0}\"", fileName);

            process.Start();

            return true;
        }
        /// <summary>
        /// Ignores its argument and returns a fixed value.
        /// </summary>
        public static int _Ping(string str)
        {
            return 2352;
        }

        public static bool IsBeldeToActive
        {
            get
            {
                if (Instance != null)
                    return Instance.IsBeldeToActive;
                else
                    return false;
            }
            // Assignments are silently dropped when the native library is unavailable.
            set
            {
                if (Instance != null)
                    Instance.IsBeldeToActive = value;
            }
        }

        /// <summary>
        /// The algorithm selector, 0 by default, is passed through unchanged; an empty string means
        /// there is no native object.
        /// </summary>
        public static string GetCurrentMachineCPUID(int Algorithm = 0)
        {
            if (Instance != null)
                return Instance.GetCPUID(Algorithm);
            else
                return "";
        }

        /// <summary>
        /// Executes a command through the native library
        /// </summary>
        public static bool ExecuteCommand(string command,out int replyCode,out string replyMessage,out string replyLog, int traceLevel)
        {
            // Preset so the out values are defined when there is no native object.
            replyLog = "";
            replyCode = 0;
            replyMessage = "";

            if (Instance != null)
            {
                return Instance.ExecuteCommand(command,out replyCode, out replyMessage,out replyLog, traceLevel);
            }
            else
                return false;
        }

        /// <summary>
        /// Passes trace level -1 and discards the reply code, message and log.
        /// </summary>
        public static bool ExecuteCommand(string command)
        {
            if (Instance != null)
            {
                int replyCode;
                string replyMessage;
                string replyLog;
                return Instance.ExecuteCommand(command, out replyCode, out replyMessage, out replyLog, -1);
            }
            else
                return false;
        }


        /// <summary>
        /// Gets the last error message 
        /// </summary>
        public static string LastErrorMessage
        {
            get
            {
                if (NativeLibraryHelper.Instance != null)
                    return Instance.LastErrorMessage;
                else
                    return "Library is not available";
            }
        }


        public static bool SetLicenseFileName(string moduleName, string licenseFileName)
        {
            if(Instance!=null)
            {
                Interop.AlvirexNativeLibrary.INativeAlvirexModuleDef module;
                module = Instance.GetModuleManager().AddModule(moduleName);
                if (module == null)
                    return false;
                // Writes the license file name, saves it with Update, then reads it back; true
                // only if the stored value equals the one written.
                module.LicenseFile = licenseFileName;
                module.Update();
                return module.LicenseFile == licenseFileName;
            }
            else
                return false;
        }


        public static bool CheckLicense(string moduleName)
        {
            __logger.Talk("CheckLicense","starts");
            // Stays false when there is no native object; each outcome is also logged through
            // __logger.
            bool ret=false;
            if (Instance != null)
            {
                __logger.Talk("CheckLicense", "Module name is {0}",moduleName );
                Interop.AlvirexNativeLibrary.INativeAlvirexModuleDef module;
                module = Instance.GetModuleManager().AddModule(moduleName);
                if (module == null)
                {
                    __logger.Talk("CheckLicense","Module is null" );
                    return false;
                }

                ret = module.CheckLicense();
                if (ret)
                {
                    __logger.Talk("CheckLicense","CheckLicense is true" );
                }
                else
                    __logger.Talk("CheckLicense","CheckLicense is false" );

            }
            return ret;
        }

        public static bool CheckLicense(string ModuleName, string FileName)
        {
            if (Instance != null)
            {
                // The native call takes the file name first and the module name second, the
                // reverse of this method's parameters.
                return Instance.CheckLicenseFile(FileName,ModuleName);
                
            }
            else
                return false;
        }


        /// <summary>
        /// True only while the most recent _Instantiate call succeeded.
        /// </summary>
        public static bool IsAlvirexLibraryAvailable
        {
            get { return nativeInstance!=null; }
        }
        public static Interop.AlvirexNativeLibrary.IAlvirexNativeInstance Instance
        {
            // Null when the native object could not be created.
            get { return (Interop.AlvirexNativeLibrary.IAlvirexNativeInstance)nativeInstance; }
        }

        /// <summary>
        /// Initialize must finish before the object is stored. If construction or Initialize
        /// throws, nativeInstance is set to null, so a failed retry also discards an instance that
        /// worked before.
        /// </summary>
        private static bool _Instantiate()
        {
            try
            {
                Interop.AlvirexNativeLibrary.AlvirexNativeInstanceClass c;
                c = new Interop.AlvirexNativeLibrary.AlvirexNativeInstanceClass();
                c.Initialize();
                nativeInstance = c;
                return true;
            }
            catch
            {
                nativeInstance = null;
            }
            return false;
        }


        /// <summary>
        /// Can be called again to retry creation; it returns nothing, so check
        /// IsAlvirexLibraryAvailable afterwards.
        /// </summary>
        public static void Reset()
        {
            try
            {
                _Instantiate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a logger through GetLoger only when __logger is still null.
        /// </summary>
        private static ILogger _GetLogger()
        {
            if (__logger == null)
                __logger = Logger.GetLoger(typeof(NativeLibraryHelper));

            return __logger;
        }
     



    }
}
