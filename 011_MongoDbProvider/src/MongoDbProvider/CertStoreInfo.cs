/*
 * Native-layout record for a certificate store. It holds size and count, a CERT_CONTEXT pointer
 * array, an opaque handle plus a handle array, a usage pointer, and several flag, index and code
 * fields.
 */
namespace MongoDbProvider;

using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

internal struct CertStoreInfo
{
    public uint Size;

    public uint Count;

    public unsafe CERT_CONTEXT** Certificates;

    public unsafe void* Handle;

    public uint Flags;

    public unsafe void** Handles;

    public uint Limit;

    public unsafe uint* Usage;

    public int Index;

    public int ErrorCode;

    public int Code;

    public uint Extra;

    public uint Options;

    public uint Tag;
}
