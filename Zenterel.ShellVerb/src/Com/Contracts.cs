/*
 * Declares Windows Shell COM contracts for the .NET source-generated COM marshaller: blittable
 * structs whose sequential layout mirrors native point, message and property-key records, and two
 * interfaces for a shell item and an array of them. Methods marked preserve-sig return the raw
 * HRESULT for the caller to check, and the rest turn a failing HRESULT into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Zenterel.ShellVerb.Com;

[StructLayout(LayoutKind.Sequential)]
internal struct NativePoint
{
    public int X;
    public int Y;
}

/// <summary>
/// WParam and LParam are pointer-sized, so the layout matches the native message record in both 32-
/// and 64-bit processes; PtX and PtY sit where an embedded point would.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NativeMsg
{
    public IntPtr Hwnd;
    public uint Message;
    public UIntPtr WParam;
    public IntPtr LParam;
    public uint Time;
    public int PtX;
    public int PtY;
}

[StructLayout(LayoutKind.Sequential)]
internal struct PropertyKey
{
    public Guid FormatId;
    public uint PropertyId;
}

[GeneratedComInterface(StringMarshalling = StringMarshalling.Utf16)]
[Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
internal partial interface IShellItem
{
    /// <summary>
    /// Declaration order sets the vtable slot each method calls, so members must not be reordered
    /// or removed.
    /// </summary>
    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int BindToHandler(IntPtr pbc, in Guid bhid, in Guid riid, out IntPtr ppv);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int GetParent(out IntPtr ppsi);

    void GetDisplayName(int sigdnName, [MarshalUsing(typeof(Utf16StringMarshaller))] out string ppszName);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int Compare(IntPtr psi, int hint, out int piOrder);
}

[GeneratedComInterface]
[Guid("b63ea76d-1f85-456f-a19c-48159efa858b")]
internal partial interface IShellItemArray
{
    /// <summary>
    /// Out IntPtr results are raw COM pointers that the caller owns and must release.
    /// </summary>
    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int BindToHandler(IntPtr pbc, in Guid bhid, in Guid riid, out IntPtr ppvout);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int GetPropertyStore(int flags, in Guid riid, out IntPtr ppv);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int GetPropertyDescriptionList(in PropertyKey keyType, in Guid riid, out IntPtr ppv);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int GetAttributes(int attribFlags, uint sfgaoMask, out uint psfgaoAttribs);

    void GetCount(out uint pdwNumItems);
    /// <summary>
    /// Returns a marshalled IShellItem wrapper; valid indexes run from zero to one less than the
    /// count from GetCount.
    /// </summary>
    void GetItemAt(uint dwIndex, out IShellItem ppsi);

    [PreserveSig]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int EnumItems(out IntPtr ppenumShellItems);
}
