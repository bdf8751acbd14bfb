/*
 * Declares the COM interface that managed code uses to drive a native configuration store. Through
 * it the code opens a named, current-user or local-machine root and reads or writes int, 64-bit
 * and string values by name. It can also delete values or whole sections, step into sub-sections
 * by path or index, and load or save files. Every string crosses the boundary as a BSTR.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.AlvirexNativeLibrary
{
    [ComImport, Guid("04C6DD8A-719E-46C4-BEE8-CFB4E4162DED"), TypeLibType(4288)]
    public interface INativeConfigurationManager
    {
        /// <summary>
        /// InternalCall means the runtime supplies these bodies as COM call stubs. With no
        /// InterfaceType attribute, a ComImport interface is treated as dual, so its vtable slots
        /// follow declaration order. Moving or inserting members would therefore send calls to the
        /// wrong native methods, while the DispIds serve late-bound callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        int ReadIntValue([MarshalAs(UnmanagedType.BStr)] string valueName, int iDefaultValue);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string Name);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsOpen();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void OpenCurrentUser();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        int EnumSections();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        void OpenLocalMachine();
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetRegistryRootPath();
        /// <summary>
        /// QWord values travel as 64-bit longs, with the caller's fallback passed in beside the
        /// name.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        long ReadQWordValue([In, MarshalAs(UnmanagedType.BStr)] string valueName, [In] long DefaultValue);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadStringValue([MarshalAs(UnmanagedType.BStr), In] string valueName, [MarshalAs(UnmanagedType.BStr), In] string Default);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        void WriteIntValue([MarshalAs(UnmanagedType.BStr), In] string valueName, [In] int Value);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        void WriteQWordValue([MarshalAs(UnmanagedType.BStr), In] string valueName, [In] long Value);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        void WriteStringValue([MarshalAs(UnmanagedType.BStr), In] string valueName, [MarshalAs(UnmanagedType.BStr), In] string Value);
        /// <summary>
        /// Sub-sections come back as NativeConfigurationManager objects marshalled as interface
        /// pointers, so a section is used through these same members; CreateIfNotFound is handed to
        /// the native side unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        NativeConfigurationManager GetSection([MarshalAs(UnmanagedType.BStr), In] string KeyPath, [In] bool CreateIfNotFound);
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteValue([In, MarshalAs(UnmanagedType.BStr)] string valueName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        void DeleteSection();
        /// <summary>
        /// Load also returns a NativeConfigurationManager, so what it loads is read through the
        /// same members.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        NativeConfigurationManager Load([MarshalAs(UnmanagedType.BStr), In] string fileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        void Save();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        void SaveAs([MarshalAs(UnmanagedType.BStr), In] string fileName);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsReadOnly();
        /// <summary>
        /// Index lookup takes a plain int.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        NativeConfigurationManager GetSectionByIndex([In] int Index);
    }
}
