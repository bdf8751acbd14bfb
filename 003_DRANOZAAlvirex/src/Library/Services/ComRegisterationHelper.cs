/*
 * Registers and unregisters COM servers by running regsvr32 and regasm as child processes. It also
 * checks whether a ProgID or CLSID is registered by reading its CLSID key under HKCU or HKLM, and
 * creates COM objects from either form. Each tool run blocks until the child process exits.
 * Register, Unregister and Regasm log through the logger field set in the constructor. The lookup
 * and creation methods share ParseGuid, which decides whether the input text is treated as a CLSID
 * or as a ProgID.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;


namespace DRANOZA.Alvirex.Library.Services
{
    public class ComRegisterationHelper : IComRegisterationHelper 
    {
        /// <summary>
        /// Set once in the constructor and used by the register, unregister and regasm paths for
        /// start, debug, result and error logging.
        /// </summary>
        ILogger logger = null;
        /// <summary>
        /// P/Invoke into ole32 ProgIDFromCLSID, which returns an HRESULT and writes the ProgID
        /// registered for a CLSID as a wide string.
        /// </summary>
        [DllImport("ole32.dll")]
        static extern int ProgIDFromCLSID(
           [In] ref Guid clsid,
           [MarshalAs(UnmanagedType.LPWStr)] out string lplpszProgID);

        public ComRegisterationHelper()
        {
            logger = Library.Logger.GetLogger(typeof(ComRegisterationHelper));
        }

        #region IComRegisterationHelper Members

        public bool Register(string FileName, bool RegisterForAllUsers)
        {
            string _name = typeof(ComRegisterationHelper).Name + ".Resgister";
            bool retval = false;
            try
            {
                // A missing file goes to the else branch. Its FileNotFoundException is logged by
                // the catch below and rethrown, so the caller gets an exception rather than false.
                if (System.IO.File.Exists(FileName))
                {

                    Process p = new Process();
                    p.StartInfo.FileName = "regsvr32";
                    // First run is a silent per-user install: /n skips DllRegisterServer, and
                    // /i:user calls DllInstall with the text "user".
                    string str = string.Format(" /s /i:user /n \"{0}\"",  FileName);
                    p.StartInfo.Arguments = str;

                    p.Start();
                    p.WaitForExit();
                    // This exit code is read, but it does not feed into retval.
                    int result = p.ExitCode;

                    // The second run happens only when all users are wanted. A plain silent
                    // regsvr32 call invokes DllRegisterServer.
                    if (RegisterForAllUsers)
                    {
                        p = new Process();
                        p.StartInfo.FileName = "regsvr32";
                        str = string.Format(" /s \"{0}\"", FileName);
                        p.StartInfo.Arguments = str;
                        p.Start();
                        p.WaitForExit();

                    }
                    // Reached once every regsvr32 run has exited. True records that the runs
                    // finished; their exit codes are not part of the result.
                    retval = true;
                }
                else
                {
                    throw new System.IO.FileNotFoundException(string.Format("File Not Found: {0}", FileName));
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("An error occured while trying to register componnet. Error: {0}", ex.Message);
                throw;
            }
            return retval;

        }

        public bool Unregister(string FileName)
        {
            string _name = typeof(NativeLibraryService_Deprecated).Name + ".UnRegisterComServer";
            bool retval = false;
            try
            {
                logger.Start(_name, "UnRegistering com Server:{0}", FileName);
                    // Reverses Register: a per-user DllInstall uninstall first, then a silent
                    // DllUnregisterServer. Both always run, and the file is not checked for
                    // existence first.
                    Process p = new Process();
                    string str = string.Format("  /u /i:user /n /s \"{0}\"", FileName);
                    logger.Debug( _name,"Unregistering per user by calling regsvr32 {0}", str);
                    p.StartInfo.FileName = "regsvr32";
                    p.StartInfo.Arguments = str;
                    p.Start();
                    p.WaitForExit();
                    int result = p.ExitCode;
                    logger.Debug(_name, "regsvr32 return code:{0}", p.ExitCode);

                    // Runs whatever exit code the per-user pass returned. Both codes are only
                    // logged.
                    p = new Process();
                    str = string.Format(" /u /s \"{0}\"", FileName);
                    logger.Debug(_name,"Unregistering by calling regsvr32 {0}", str);
                    p.StartInfo.FileName = "regsvr32";
                    p.StartInfo.Arguments = str;
                    p.Start();
                    p.WaitForExit();
                    logger.Debug(_name, "regsvr32 return code:{0}", p.ExitCode);
                    retval = true;
             
            }
            catch (Exception ex)
            {


                // Unlike Register, the error is logged and not rethrown, so a failure such as
                // regsvr32 not starting returns false.
                logger.ReturnsWithError(_name,  "{0}", ex.Message);


            }
            logger.Returns(retval, _name);
            return retval; ;
        }

        /// <summary>
        /// Maps any string the Guid constructor rejects, including null, to Guid.Empty. Callers
        /// read that value as "treat the text as a ProgID".
        /// </summary>
        Guid ParseGuid(string str)
        {
            Guid retval;
            try
            {
                retval = new Guid(str);
            }
            catch
            {
                retval = Guid.Empty;
            }
            return retval;
                
        }

        bool Is64()
        {
            // Pointers are 8 bytes in a 64-bit process and 4 in a 32-bit one.
            return IntPtr.Size == 8;

        }
        /// <summary>
        /// Resolves the text to a COM type, then reads the InprocServer32 default value under that
        /// type's CLSID key. The hive is HKCU or HKLM, and the Wow6432Node branch is used when
        /// SysWow64 is set. DllFilePath receives that value, and the result is true only when it is
        /// non-empty. Any exception is swallowed, giving false.
        /// </summary>
        public bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser, bool SysWow64, out string DllFilePath)
        {
            bool retval = false;
            Type type = null;
            DllFilePath = "";
            try
            {
                
                // A ProgID that is not registered yields a null type from GetTypeFromProgID, so
                // the method skips to returning false.
                if (ParseGuid(ProgOrCLSID) == Guid.Empty)
                    type = Type.GetTypeFromProgID(ProgOrCLSID);
                else
                    type = Type.GetTypeFromCLSID(ParseGuid(ProgOrCLSID));
                if (type != null)
                {
                    
                    Guid guid = type.GUID;
                    string ProgIDFromCLSID1;
                    ProgIDFromCLSID(ref guid, out ProgIDFromCLSID1);
                    string keyName;
                    // guid.ToString() yields the hyphenated form without braces, so braces are
                    // added around it. Registry key names ignore case, so the lower-case hex still
                    // matches.
                    if (SysWow64)
                        keyName = @"Software\Classes\Wow6432Node\CLSID\{" + guid.ToString() + "}";
                    else
                        keyName = @"Software\Classes\CLSID\{" + guid.ToString() + "}";
                    RegistryKey reg = CurrentUser ? Registry.CurrentUser : Registry.LocalMachine;
                    using (RegistryKey rk = reg.OpenSubKey(keyName, false))
                    {
                        if (rk != null)
                        {

                            using (RegistryKey InProcKey = rk.OpenSubKey("InprocServer32"))
                            {
                                // A missing InprocServer32 subkey leaves InProcKey null. The
                                // resulting exception lands in the empty catch, and the method
                                // returns false.
                                DllFilePath = (string)InProcKey.GetValue(null);
                                retval = !string.IsNullOrEmpty(DllFilePath);
                            }

                        }
                    }
                }
            }
            catch { }
            return retval;
        }


        /// <summary>
        /// Creates a COM object from ProgID or CLSID text. It returns null when the ProgID is
        /// unknown or when creation throws, because the catch swallows every exception.
        /// </summary>
        public object Instantiate(string ProgOrCLSID)
        {
            object retval = null;

            try
            {
                Type type;
                if (ParseGuid(ProgOrCLSID) == Guid.Empty)
                    type = Type.GetTypeFromProgID(ProgOrCLSID);
                else
                    type = Type.GetTypeFromCLSID(ParseGuid(ProgOrCLSID));
                if (type != null)
                {
                    retval = Activator.CreateInstance(type);
                }
                 


            }
            catch 
            {
             
            }
            return retval;
        }


        public bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser)
        {
            string str;
            // Discards the DLL path and reads the key without the Wow6432Node branch.
            return IsComServerRegistered(ProgOrCLSID, CurrentUser, false, out str);
        }

        public bool IsComServerRegistered(string ProgOrCLSID, bool CurrentUser, bool SysWow64)
        {
            string str;
            // Same lookup with the view chosen by the caller, discarding the DLL path.
            return IsComServerRegistered(ProgOrCLSID, CurrentUser, SysWow64, out str);
        }

 
        /// <summary>
        /// Runs one regasm executable on the assembly with /silent /codebase, with no window and
        /// with redirected output, and waits for it. It returns true only for exit code 0. A regasm
        /// path that does not exist returns false without running anything.
        /// </summary>
        private bool _regasm(string RegasmFileName, string assemblyFileName)
        {
            bool retval = false;
            if (System.IO.File.Exists(RegasmFileName))
            {
                Process p = new Process();
                p.StartInfo.FileName = RegasmFileName;
                string str = string.Format(" \"{0}\" /silent /codebase", assemblyFileName);
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = str;
                p.Start();
                p.WaitForExit();
                int result = p.ExitCode;
                retval = result == 0;

            }
            return retval;

        }

        /// <summary>
        /// Registers a .NET assembly for com interoperabilty using the regasm utility.
        /// </summary>
        public bool Regasm(string assemblyFile)
        {
            string _name = GetType().Name + ".Regasm";
            // Starts true, so if none of the four regasm executables exist, the method reports
            // success. Each regasm that runs overwrites retval, so the result comes from the last
            // one. Example: if the 2.0 32-bit run exits 0 and the 4.0 64-bit run exits 1, the
            // method returns false; the reverse gives true.
            bool retval = true;
            try
            {
                logger.Start(_name, "Assembly File: {0}", assemblyFile);

                // Tried in order: the 32-bit and 64-bit framework folders for runtime 2.0, then
                // those for 4.0, each under %windir%. Running both bitnesses registers the
                // assembly in both registry views.
                string RegasmFileName = @"Microsoft.NET\Framework\v2.0.50727\regasm.exe";
                // If windir is unset, Path.Combine receives null and throws. The catch logs that
                // exception and rethrows it.
                string winDirEnvVariable = System.Environment.GetEnvironmentVariable("windir");
                string regasmPath = System.IO.Path.Combine(winDirEnvVariable, RegasmFileName);
                
                if (System.IO.File.Exists(regasmPath))
                {
                    logger.Informantion(_name, "Registring using Regasm at:{0}", regasmPath);
                    retval = _regasm(regasmPath, assemblyFile);
                }
                else
                {
                    logger.Informantion(_name, "Regasm not found in location:{0}", regasmPath );
                }

                regasmPath = System.IO.Path.Combine(winDirEnvVariable, @"Microsoft.NET\Framework64\v2.0.50727\regasm.exe");

                if (System.IO.File.Exists(regasmPath))
                {
                    logger.Informantion(_name, "Registring using Regasm at:{0}", regasmPath );
                    retval = _regasm(regasmPath, assemblyFile);
                }
                else
                {
                    logger.Informantion(_name, "Regasm not found in location:{0}", regasmPath );
                }

                regasmPath = System.IO.Path.Combine(winDirEnvVariable, @"Microsoft.NET\Framework\v4.0.30319\regasm.exe");

                if (System.IO.File.Exists(regasmPath))
                {
                    logger.Informantion(_name, "Registring using Regasm at:{0}", regasmPath);
                    retval = _regasm(regasmPath, assemblyFile);
                }
                else
                {
                    logger.Informantion(_name, "Regasm not found in location:{0}",  regasmPath );
                }

                regasmPath = System.IO.Path.Combine(winDirEnvVariable, @"Microsoft.NET\Framework64\v4.0.30319\regasm.exe");

                if (System.IO.File.Exists(regasmPath))
                {
                    logger.Informantion(_name, "Registring using Regasm at:{0}", regasmPath);
                    retval = _regasm(regasmPath, assemblyFile);
                }
                else
                {
                    logger.Informantion(_name, "Regasm not found in location:{0}", regasmPath );
                }

            }
            catch (Exception ex)
            {

                logger.ReturnsWithError(_name,  "{0}", ex.Message);
                throw;
            }
            logger.Returns(retval, _name);

            return retval;
        }
        #endregion
    }

     
}
