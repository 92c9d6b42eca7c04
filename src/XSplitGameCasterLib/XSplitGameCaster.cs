/*
 * Declares the GameCaster COM interfaces: a main object with configuration text, named string
 * properties, initialisation and named sub-objects, and a camera interface that exposes the
 * picture size and data. Both are IUnknown-based ComImport interfaces, so their members map to
 * vtable slots in declaration order.
 */
namespace XSplitGameCasterLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("23FBA32E-4ACA-4994-9C78-5C497FEFF815"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IXSplitGameCaster
    {
        [DispId(1)]
        string Configuration { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// IndexerName makes the accessors get_Property and set_Property, and C# callers still
        /// write caster[name].
        /// </summary>
        [IndexerName("Property")]
        [DispId(2)]
        string this[[In, MarshalAs(UnmanagedType.BStr)] string parameterName] { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Init();
        /// <summary>
        /// get_Object and set_Object are SpecialName methods rather than an indexed property, so
        /// callers call them by name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        object get_Object([In, MarshalAs(UnmanagedType.BStr)] string objectName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        void set_Object([In, MarshalAs(UnmanagedType.BStr)] string objectName, [In, MarshalAs(UnmanagedType.IUnknown)] object ppUnk);
    }

    [Guid("2782709F-30A0-40C2-83BB-8AD24D21A46D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IXSplitGameCasterCamera
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void get_PictureSize(out int Width, out int Height);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void get_PictureData(out int Data, out int Size);
    }
}
