/*
 * Mirrors native Fusion enumerations and structures so managed code can call the global assembly
 * cache and assembly name APIs through interop. Enum values and struct field order must match the
 * native definitions exactly, because they cross the boundary as raw integers and memory layouts.
 */
using System;
using System.Runtime.InteropServices;

namespace DRANOZA.Alvirex.Library.GAC
{
    /// <summary>
    /// Helper Enumerations and structure that wrapp.map nativ C++ structure related 
    /// to Fusion libraray
    /// </summary>
    public enum ASM_NAME
    {
        /// <summary>
        /// Members take implicit values from 0 upward, so ASM_NAME_MAX_PARAMS is 20; inserting or
        /// reordering entries would shift every property id the native side sees.
        /// </summary>
        ASM_NAME_PUBLIC_KEY,
        ASM_NAME_PUBLIC_KEY_TOKEN,
        ASM_NAME_HASH_VALUE,
        ASM_NAME_NAME,
        ASM_NAME_MAJOR_VERSION,
        ASM_NAME_MINOR_VERSION,
        ASM_NAME_BUILD_NUMBER,
        ASM_NAME_REVISION_NUMBER,
        ASM_NAME_CULTURE,
        ASM_NAME_PROCESSOR_ID_ARRAY,
        ASM_NAME_OSINFO_ARRAY,
        ASM_NAME_HASH_ALGID,
        ASM_NAME_ALIAS,
        ASM_NAME_CODEBASE_URL,
        ASM_NAME_CODEBASE_LASTMOD,
        ASM_NAME_NULL_PUBLIC_KEY,
        ASM_NAME_NULL_PUBLIC_KEY_TOKEN,
        ASM_NAME_CUSTOM,
        ASM_NAME_NULL_CUSTOM,
        ASM_NAME_MVID,
        ASM_NAME_MAX_PARAMS
    }

    [Flags]
    public enum ASM_CMP_FLAGS
    {
        NAME = 0x1,
        MAJOR_VERSION = 0x2,
        MINOR_VERSION = 0x4,
        BUILD_NUMBER = 0x8,
        REVISION_NUMBER = 0x10,
        PUBLIC_KEY_TOKEN = 0x20,
        CULTURE = 0x40,
        CUSTOM = 0x80,
        /// <summary>
        /// Combines the eight bits above, 0x1 through 0x80, into 0xFF, while DEFAULT stays outside
        /// it at 0x100.
        /// </summary>
        ALL = (NAME | MAJOR_VERSION | MINOR_VERSION | BUILD_NUMBER | REVISION_NUMBER | PUBLIC_KEY_TOKEN | CULTURE | CUSTOM),
        DEFAULT = 0x100
    }

    [Flags]
    public enum IASSEMBLYCACHE_INSTALL_FLAG
    {
        IASSEMBLYCACHE_INSTALL_FLAG_REFRESH = 0x1,
        IASSEMBLYCACHE_INSTALL_FLAG_FORCE_REFRESH = 0x2
    }

    [Flags]
    public enum ASM_CACHE_FLAGS
    {
        ASM_CACHE_ZAP = 0x1,
        ASM_CACHE_GAC = 0x2,
        ASM_CACHE_DOWNLOAD = 0x4
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ASSEMBLY_INFO
    {
        /// <summary>
        /// Must hold this struct's size in bytes before the native call fills in the rest.
        /// </summary>
        public UInt32 cbAssemblyInfo;
        public UInt32 dwAssemblyFlags;
        public UInt64 uliAssemblySizeInKB;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszCurrentAssemblyPathBuf;
        /// <summary>
        /// Capacity of pszCurrentAssemblyPathBuf, counted in characters.
        /// </summary>
        public UInt32 cchBuf;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FUSION_INSTALL_REFERENCE
    {
        /// <summary>
        /// Size of this struct in bytes, set by the caller.
        /// </summary>
        public UInt32 cbSize;
        public UInt32 dwFlags;
        public Guid guidScheme;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string szIdentifier;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string szNonCannonicalData;
    }

    [Flags]
    public enum ASM_DISPLAY_FLAGS
    {
        VERSION = 0x1,
        CULTURE = 0x2,
        PUBLIC_KEY_TOKEN = 0x4,
        PUBLIC_KEY = 0x8,
        CUSTOM = 0x10,
        PROCESSORARCHITECTURE = 0x20,
        LANGUAGEID = 0x40
    }

    public enum CREATE_ASM_NAME_OBJ_FLAGS
    {
        CANOF_PARSE_DISPLAY_NAME = 0x1,
        CANOF_SET_DEFAULT_VALUES = 0x2
    }
}
