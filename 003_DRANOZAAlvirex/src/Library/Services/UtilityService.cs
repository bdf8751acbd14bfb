/*
 * Machine and process helpers. They write a license XML built from hardware identifiers, copy
 * streams and embedded resources to disk, and check administrator rights, HKLM write access and
 * process and OS bitness. They also resolve Program Files and Windows folders, discover plugin
 * modules in assembly folders, and grant folder permissions. Module discovery runs
 * LoadParnianModulesInFolder, which calls LoadParnianModule for each matching DLL and merges
 * results from several folders with _AddModules. ExctractResource relies on WriteStreamToFile for
 * the copy.
 */
using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.Library;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Security.Principal;
using System.Drawing;

using System.Windows.Forms;
using System.Xml.Serialization;

namespace DRANOZA.Alvirex.Library.Services
{
    public class UtilityService : IUtilityService
    {
        ILogger logger;
        public UtilityService()
        {
            logger = Library.Logger.GetLogger(this.GetType());
        }
        #region IUtilityService Members

        /// <summary>
        /// Creates a license file.
        /// </summary>
        public bool CreateLicenseXMLFile(string moduleName, string FileName)
        {
            bool retval = false;
            string _name = typeof(UtilityService).Name + ".CreateLicenseXMLFile";
            try
            {
                logger.Start(_name);
                // Field values come from the running machine: CPU ID, computer name, MAC address,
                // board UUID and disk serial, plus the module name. The licensed user and
                // directory GUID are left null.
                LicenseFile licenseFile = new LicenseFile();
                licenseFile.CpuID = GlobalInsance.Default.NativeLibraryServices.GetCurrentMachineCPUID(0);
                licenseFile.ModuleName = moduleName;
                licenseFile.CompanyName = "examplecorp";
                licenseFile.Email = "licensing@examplecorp.example";
                licenseFile.ComputerName = System.Windows.Forms.SystemInformation.ComputerName;
                licenseFile.CreateDate = DateTime.Now;
                licenseFile.ExepirationDate = DateTime.MaxValue;
                licenseFile.LicensedUser = null;
                licenseFile.ActiveDirectoryGUID = null;
                licenseFile.MacAddress = LicenseManagement.GetMACAddress();
                licenseFile.UUIDMainBoard = LicenseManagement.GetUUID();
                licenseFile.HDDSerialNumber = LicenseManagement.GetHDDSerial();
                licenseFile.AlgorithmID = 0;
                logger.Talk(_name, "Createing license file: {0}", FileName);
                XmlSerializer xs = new XmlSerializer(typeof(LicenseFile));
                // StreamWriter creates the file or truncates an existing one, writing UTF-8 text.
                TextWriter w = new StreamWriter(FileName);
                xs.Serialize(w, licenseFile);
                w.Close();
                retval = true;
            }
            catch (Exception ex)
            {

                logger.ReturnsWithError(_name, "{0}", ex.Message);
                // Failures are rethrown after logging, so the method either returns true or
                // throws.
                throw;
            }

            logger.Returns(retval, _name);

            return retval;
        }

        /// <summary>
        /// Copies from the stream's current position to its end into fileName, 8 KB at a time,
        /// replacing any existing content. Any exception returns false instead of throwing.
        /// </summary>
        public bool WriteStreamToFile(Stream stream, string fileName)
        {

            bool retval = true;
            try
            {
                long oldlength = 0;
                if (File.Exists(fileName))
                {
                    FileInfo fi = new FileInfo(fileName);
                    oldlength = new FileInfo(fileName).Length;

                }
                byte[] buffer = new byte[1024 * 8];
                // FileMode.Create truncates an existing file, so a shorter new stream leaves no
                // old bytes behind.
                FileStream s = new FileStream(fileName, FileMode.Create);
                int readLength;

                // Read returns 0 only at the end of the stream. A short read is written as it is,
                // so chunks stay in order.
                while ((readLength = stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    s.Write(buffer, 0, readLength);
                }
                s.Close();
            }
            catch
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Extracts a resource from an assembly and saves it on the disk.
        /// </summary>
        public bool ExctractResource(Assembly assembly, string ResourceName, string FileName, bool Overwrite)
        {
            bool retval = false;
            string _name = this.GetType().Name + ".ExctractResource";
            try
            {
                logger.Start(_name, "Extracting resource:'{0}' from assembly:'{1}'", ResourceName, assembly.FullName);
                // An existing target is deleted only when Overwrite is set. A delete that leaves
                // the file behind raises an exception that is logged and rethrown.
                if (File.Exists(FileName))
                {
                    if (Overwrite)
                    {
                        logger.Debug(_name,"File :{0} already exists. We would overwrite it.", FileName);
                        File.Delete(FileName);
                        if (File.Exists(FileName))
                            throw new Exception(string.Format("Failed to delete file :{0}", FileName));
                    }
                    else
                    {
                        logger.Debug("File :{0} already exists.We wont overwrite it", FileName);
                    }
                }
                // If the file is still present (Overwrite was false), the method returns true
                // without touching any resource.
                retval = File.Exists(FileName);
                if (retval)
                {
                    logger.Debug("File :{0} already exists. It is not necessary to be extracted.", FileName);
                }
                else
                {
                    string manifestName = "";
                    string[] res = assembly.GetManifestResourceNames();
                    // Picks the first manifest name, in manifest order, that ends with
                    // ResourceName, ignoring case. For "logo.png", "App.Res.logo.png" matches, but
                    // so does "App.Res.biglogo.png" if it comes first.
                    for (int i = 0; i < res.Length; i++)
                    {
                        string str = res[i];
                        if (str.ToLower().EndsWith(ResourceName.ToLower()))
                        {
                            manifestName = str;
                            break;
                        }
                    }
                    Stream s = assembly.GetManifestResourceStream(manifestName);
                    // A resource stream that cannot be opened gives false. Otherwise the result is
                    // whatever WriteStreamToFile reports.
                    retval = s != null;
                    if (retval)
                        retval = WriteStreamToFile(s, FileName);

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

        /// <summary>
        /// Indicates whether CurrentUser is Administrator and has Admin Privilage
        /// </summary>
        public bool IsUserAdministrator()
        {
            // Checks whether the current Windows token belongs to the built-in Administrators
            // role. Under UAC, a non-elevated process gets false even for an admin account. Any
            // exception also gives false.
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);

                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool CurrentUserHasWriteAccessInLocalMachine()
        {

            try
            {
                // Opening HKLM\SOFTWARE for writing throws when the user lacks that right, so
                // reaching the return means the open succeeded. The returned key is not used.
                RegistryKey sk1 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsWindows64()
        {
            // A 64-bit process can only run on 64-bit Windows, so that check short-circuits.
            // Otherwise OsVersionHelper decides.
            return IsCurrentProcess64() || OsVersionHelper.GetPlatform() == OsVersionHelper.Platform.X64;
        }

        public bool IsWow64()
        {
            // True only for a 32-bit process running on 64-bit Windows.
            return IsWindows64() && !IsCurrentProcess64();
        }

        public bool IsCurrentProcess64()
        {
            return IntPtr.Size == 8;
        }

        public string GetProgramFilesx86()
        {
            // In a 64-bit process, ProgramFiles names the 64-bit folder, so the x86 folder is read
            // from ProgramFiles(x86). In a 32-bit process, ProgramFiles already names the 32-bit
            // folder.
            if (8 == IntPtr.Size)
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        public string GetProgramFilesx64()
        {
            // ProgramW6432 names the 64-bit folder whatever the process bitness. On 32-bit
            // Windows, ProgramFiles is the only folder.
            if (this.IsWindows64())
                return Environment.GetEnvironmentVariable("ProgramW6432");
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        public string GetWindowsFolder()
        {
            return Environment.GetEnvironmentVariable("windir");

        }


        /// <summary>
        /// Appends each module from other whose assembly path, compared ignoring case, matches none
        /// already in modules. Only the existing list is checked, so two entries in other with the
        /// same path are both added. Example: modules holds A.dll, other holds a.dll and B.dll;
        /// only B.dll's module is added.
        /// </summary>
        private void _AddModules(List<IParnianModule> modules, List<IParnianModule> other)
        {
            List<IParnianModule> toAddList = new List<IParnianModule>();
            foreach (var otherModule in other)
            {
                bool Exists = false;
                foreach (var module in modules)
                {
                    if (string.Compare(module.GetType().Assembly.Location, otherModule.GetType().Assembly.Location, true) == 0)
                    {
                        Exists = true;
                        break;
                    }
                }
                if (!Exists)
                    toAddList.Add(otherModule);
            }
            modules.AddRange(toAddList);
        }


        public List<IParnianModule> LoadParnianModulesInFolder(string folder)
        {
            string _name = this.GetType().Name + ".LoadParnianModulesInFolder";
            List<IParnianModule> retval = new List<IParnianModule>();

            if (string.IsNullOrEmpty(folder))
            {
                // An empty folder means search the startup path, the application base directory
                // and this assembly's folder in order, keeping the first module found for each
                // assembly path.
                List<IParnianModule> m = LoadParnianModulesInFolder(Application.StartupPath);
                _AddModules(retval, m);
                m = LoadParnianModulesInFolder(AppDomain.CurrentDomain.BaseDirectory);
                _AddModules(retval, m);
                m = LoadParnianModulesInFolder(System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location));
                _AddModules(retval, m);
                 
 
                return retval;
            }

            // Only a non-empty folder is logged. The empty case produces its log entries through
            // the three recursive calls.
            logger.Start(_name, "Folder:{0}", folder);
            try
            {
 
                // Only the top level is searched, and only files matching WelveVex*.dll or
                // DRANOZA.*.dll; a file matching both patterns would be loaded twice.
                string[] files = System.IO.Directory.GetFiles(folder, "WelveVex*.dll", SearchOption.TopDirectoryOnly);
                for (int i = 0; i < files.Length; i++)
                {
                    string file = files[i];
                    IParnianModule module = LoadParnianModule(file);
                    if (module != null)
                    {
                        retval.Add(module);
                    }
                }
                files = System.IO.Directory.GetFiles(folder, "DRANOZA.*.dll", SearchOption.TopDirectoryOnly);
                for (int i = 0; i < files.Length; i++)
                {
                    string file = files[i];
                    IParnianModule module = LoadParnianModule(file);
                    if (module != null)
                    {
                        retval.Add(module);
                    }
                }
            }
            catch (Exception ex)
            {

                // An error such as a missing folder is logged, but the modules collected before it
                // are still returned. The result is logged as true either way.
                logger.ReturnsWithError(_name,  ex.Message);
            }
             
            logger.Returns(true, _name);
            return retval;
        }

        /// <summary>
        /// Loads the DLL and creates the type with the fixed full name
        /// DRANOZA.Alvirex.Modules.ParnianModule through its parameterless constructor. An assembly
        /// without that type gives null. Any failure, including a load error or a type that is not
        /// an IParnianModule, is swallowed, and null is returned.
        /// </summary>
        public IParnianModule LoadParnianModule(string assemblyPath)
        {
            IParnianModule module = null;
            string _name = this.GetType().Name + ".LoadParnianModule";
            try
            {
                Assembly assembly = Assembly.LoadFrom(assemblyPath);
                if (assembly != null)
                {
                    Type type = assembly.GetType("DRANOZA.Alvirex.Modules.ParnianModule");
                    if (type != null)
                    {
                        module = Activator.CreateInstance(type) as IParnianModule;
                        logger.Debug(_name, "Module Successfully Loaded. MoudleName:{0}, Assembly:{1}", module.Name, module.GetType().Assembly.FullName);
                    }

                }
            }
            catch (Exception)
            {


            }

            return module;
        }

        /// <summary>
        /// Optionally creates the folder, then adds an Allow FullControl rule for the built-in
        /// Users group to its existing ACL and writes the ACL back. Returns false with an error log
        /// when the folder is missing. Also returns false on any exception, such as lacking the
        /// right to change the ACL.
        /// </summary>
        public bool SetFullControlFolderPermissionForAllBuiltinUsers(string FolderPath, bool CreateFolder)
        {
            bool retval = false;
            string _name = this.GetType().Name + ".SetFolderPermissions";
            logger.Start(_name, "FolderPath:{0}, CreateFolder:{1}", FolderPath, CreateFolder);
            try
            {
                if (!Directory.Exists(FolderPath) && CreateFolder)
                    Directory.CreateDirectory(FolderPath);
                retval = Directory.Exists(FolderPath);
                if (!retval)
                {
                    logger.Error("Cannot set folder permissions. Directory '{0}' does not exists", FolderPath);
                }
                else
                {
                    DirectoryInfo info = new DirectoryInfo(FolderPath);
                    System.Security.AccessControl.DirectorySecurity sec = info.GetAccessControl();

                    // The well-known SID does not depend on the localized group name, and a
                    // builtin group needs no domain SID, hence the null.
                    System.Security.Principal.SecurityIdentifier usersid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null);
                    // Container and object inheritance without InheritOnly gives Users full control
                    // over the folder itself and over its child files and folders.
                    System.Security.AccessControl.FileSystemAccessRule rule = new System.Security.AccessControl.FileSystemAccessRule(usersid, System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow);
                    // AddAccessRule merges the rule with any existing rules for the same identity
                    // and type instead of replacing the ACL.
                    sec.AddAccessRule(rule);
                    Directory.SetAccessControl(FolderPath, sec);
                    retval = true;
                }
            }
            catch (Exception ex)
            {

                logger.ReturnsWithError(_name,  "An error occured:{0}", ex.Message);
                retval = false;
            }
            logger.Returns(retval, _name);
            return retval;
        }

        #endregion
    }
}
