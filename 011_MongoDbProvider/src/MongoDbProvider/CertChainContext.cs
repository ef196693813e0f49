/*
 * Native layout for one certificate chain entry, pairing a CERT_CONTEXT pointer and its trust
 * status with index, flags, string-array pointers and a name pointer; using it requires unsafe
 * code.
 */
namespace MongoDbProvider;

using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;


internal struct CertChainContext
{
    public int Index;

    public unsafe CERT_CONTEXT* Certificate;

    public CERT_TRUST_STATUS Status;

    public nint Flags;

    public unsafe CryptStringArray* Chain;

    public unsafe CryptStringArray* Trust;

    public unsafe char* Name;
}
