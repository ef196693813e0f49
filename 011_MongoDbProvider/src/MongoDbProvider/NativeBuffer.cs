/*
 * Sequential native layout padded to exactly 512 bytes by StructLayout Size, so marshalled copies
 * take 512 bytes even though the declared fields use far fewer.
 */
namespace MongoDbProvider;

using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

[StructLayout(LayoutKind.Sequential, Size = 512)]
internal struct NativeBuffer
{
    public unsafe char* Start;

    public unsafe char* End;

    public uint Capacity;

    public uint Used;

    public uint Flags;

    public unsafe void* Data;

    public uint Reserved;
}
