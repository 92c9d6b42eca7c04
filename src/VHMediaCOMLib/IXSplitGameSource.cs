/*
 * Declares COM interfaces for enumerating game sources and for receiving web overlay frames. They
 * are imported by GUID and called through IUnknown vtables, so member order must match the native
 * layout.
 */
namespace VHMediaCOMLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("616D78EC-6DC5-4014-B756-5E256A0C741A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IXSplitGameSourceEnum
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string EnumUpdate([In] uint pid = 0);
        /// <summary>
        /// The getter and setter take separate vtable slots, and each marshals the value as a BSTR.
        /// </summary>
        [DispId(3)]
        string UniqueID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [Guid("6504A1E2-4214-4F51-8651-2F4DC43229C6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IXSplitGameSourceWebOverlayCustom
    {
        /// <summary>
        /// OnFrame is handed a frame object that is read through IXSplitGameSourceWebOverlayFrame.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnFrame([In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayFrame pFrame);
    }

    [Guid("522175F8-27CC-440F-B26B-6A029789CE96"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IXSplitGameSourceWebOverlayFrame
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetSize(out uint pWidth, out uint pHeight);
        /// <summary>
        /// GetData returns a raw native pointer with no length, so a reader sizes the buffer from
        /// GetSize.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IntPtr GetData();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        uint GetTimestamp();
    }
}
