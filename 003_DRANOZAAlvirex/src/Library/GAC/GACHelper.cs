/*
 * Installs, uninstalls and lists Global Assembly Cache entries through the native Windows assembly
 * cache (Fusion) interfaces. Install and UnInstall each build a single install reference record
 * that carries the caller's identifier and extra data under the opaque-string scheme. They pass
 * that record to a newly created cache object and report success only when the native call returns
 * 0. GetAssemblies walks the cache enumerator and parses each display name into an AssemblyName.
 * IsInGac searches that freshly built list every time it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

using System.IO;

namespace DRANOZA.Alvirex.Library.GAC
{
    public class GACHelper
    {

        /// <summary>
        /// https://blogs.msdn.microsoft.com/junfeng/2006/05/04/install-and-uninstall-a-gac-assembly-with-c-or-vb-net-code/
        /// </summary>
        /// <param name="Assembly"></param>
        /// <param name="identifier">example: test setup path </param>
        /// <param name="otherData">eg. add/remove programs name</param>
        /// <returns></returns>
        public static bool Install(Assembly Assembly, string identifier, string otherData)
        {
            // Uses the loaded assembly's file location, so an assembly loaded from a byte array,
            // which has an empty Location, fails the existence check and throws.
            return Install(Assembly.Location, identifier, otherData);
        }

        public static bool Install(string AssemblyFilePath, string identifier, string otherData)
        {
            // first, create the installation reference
            FUSION_INSTALL_REFERENCE[] refData = new FUSION_INSTALL_REFERENCE[1];
            // cbSize must hold the marshaled size of the record, which the native structure
            // requires.
            refData[0].cbSize = (uint)Marshal.SizeOf(typeof(FUSION_INSTALL_REFERENCE));
            refData[0].dwFlags = 0;
            // With the opaque-string scheme, szIdentifier is treated as a free-form string naming
            // whoever holds the reference.
            refData[0].guidScheme = AssemblyCache.FUSION_REFCOUNT_OPAQUE_STRING_GUID;
            refData[0].szIdentifier = identifier;
            refData[0].szNonCannonicalData = otherData;

            // reference to the native Assembly Cache object
            IAssemblyCache ac = AssemblyCache.CreateAssemblyCache();
            // call the native method. the manifest path should already be in proper format
            if (!File.Exists(AssemblyFilePath))
            {
                // The check runs after the cache object is created, and a missing file surfaces as
                // an exception rather than a false result.
                throw new FileNotFoundException("Assembly not found", AssemblyFilePath);
            }

            uint dwFlags = 2; // force refresh
            // install the assembly into the cache using refData as the install reference
            int hr = ac.InstallAssembly(dwFlags, AssemblyFilePath, refData);

            // Only S_OK (0) counts as success, so a success code such as S_FALSE (1) still returns
            // false.
            return (hr == 0);

        }

        /// <summary>
        /// This method is used to uninstall an assembly from the GAC
        /// </summary>
        /// <param name="assemblyName">this is the fully qualified display name for the assembly</param>
        public static bool UnInstall(AssemblyName assemblyName,
                                     string identifier, string otherData)
        {

            FUSION_INSTALL_REFERENCE[] refData = new FUSION_INSTALL_REFERENCE[1];

            refData[0].cbSize = (uint)Marshal.SizeOf(typeof(FUSION_INSTALL_REFERENCE));
            refData[0].dwFlags = 0;
            refData[0].guidScheme = AssemblyCache.FUSION_REFCOUNT_OPAQUE_STRING_GUID;
            refData[0].szIdentifier = identifier;
            refData[0].szNonCannonicalData = otherData;

            IAssemblyCache ac = AssemblyCache.CreateAssemblyCache();

            string name = assemblyName.FullName;
            uint disp;
            // The disposition written to disp is discarded; only the HRESULT decides the result,
            // and the reference record passed here should match the one used at install time.
            int hr = ac.UninstallAssembly(0, name, refData, out disp);
            return hr == 0;
        }



        /// <summary>
        /// https://support.microsoft.com/en-us/kb/841209
        /// </summary>
        public static List<AssemblyName> GetAssemblies()
        {
            List<AssemblyName> ret = new List<AssemblyName>();
            IAssemblyEnum enm;
            uint pulIndex;

            enm = AssemblyCache.CreateGACEnum();

            // Reset positions the enumerator before the first cache entry.
            enm.Reset();

            // A zero pointer is passed as the first argument on every GetNextAssembly call.
            IntPtr wtf = IntPtr.Zero;
            IAssemblyName assemblyName = null;

            // One 5000-character buffer is reused for every display name.
            StringBuilder name = new StringBuilder(5000);
            do
            {
                try
                {
                    // When no entries remain, assemblyName comes back null, which ends the loop;
                    // exceptions from a single entry are swallowed.
                    enm.GetNextAssembly(wtf, out assemblyName, 0);
                    if (assemblyName != null)
                    {
                        // Reset to the buffer capacity before each call because GetDisplayName
                        // writes back the length it used.
                        pulIndex = 5000;
                        assemblyName.GetDisplayName(name, ref pulIndex,
                            ASM_DISPLAY_FLAGS.VERSION |
                            ASM_DISPLAY_FLAGS.CULTURE |
                            ASM_DISPLAY_FLAGS.PUBLIC_KEY_TOKEN |
                            ASM_DISPLAY_FLAGS.PROCESSORARCHITECTURE
                            );

                        // The AssemblyName constructor parses the display string, including the
                        // version, culture, token and architecture parts requested above.
                        ret.Add(new AssemblyName(name.ToString()));
                    }
                }
                catch
                {

                }
            } while (assemblyName != null);
            return ret;
        }

        /// <summary>
        /// Compares two names case-insensitively after appending each one's processor architecture.
        /// </summary>
        private static bool _AreEqual(AssemblyName n1, AssemblyName n2)
        {
            // FullName omits processorArchitecture, so it is appended explicitly to make
            // architecture part of the comparison.
            string name1 = n1.FullName + string.Format(",ProcessorArchitecture={0}", n1.ProcessorArchitecture.ToString());
            string name2 = n2.FullName + string.Format(",ProcessorArchitecture={0}", n2.ProcessorArchitecture.ToString());
            return 0 == string.Compare(name1, name2, true);
        }
        /// <param name="assemblyName"></param>
        /// <param name="ignoreProcessArchitecture">Default value is true in this release</param>
        public static bool IsInGac(AssemblyName assemblyName,bool ignoreProcessArchitecture = true)
        {
            // With the default true, only FullName is compared, so an x86 entry and an x64 entry
            // with the same name both match; with false, ProcessorArchitecture must also be equal.
            if(ignoreProcessArchitecture)
                return GetAssemblies().Any(x => 0 == string.Compare(x.FullName, assemblyName.FullName, true));
            else
                return GetAssemblies().Any(x => 0 == string.Compare(x.FullName, assemblyName.FullName, true) && x.ProcessorArchitecture == assemblyName.ProcessorArchitecture);
        }
    }
}
