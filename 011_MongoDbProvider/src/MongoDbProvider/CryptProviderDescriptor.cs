/*
 * Struct marshalled in declaration order, the default sequential layout. Each string field is
 * passed as a null-terminated UTF-16 pointer (LPWStr), mixed with flag, type and GUID fields.
 */
namespace MongoDbProvider;

using System;
using System.Runtime.InteropServices;

using System.Data.CData.MongoDB;

internal struct CryptProviderDescriptor
{
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Name;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Description;

    public uint Flags;

    /// <summary>
    /// A Guid is a 16-byte value embedded inline in the layout, not a pointer.
    /// </summary>
    public Guid ProviderGuid;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Container;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Path;

    public uint Type;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Version;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Reserved;
}
