/*
 * Groups chain entries as a pointer-to-pointer array, with an element count, an overall trust
 * status and an opaque context pointer.
 */
namespace MongoDbProvider;

using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

internal struct CertChainElement
{
    public int Status;

    public CERT_TRUST_STATUS TrustStatus;

    public int ElementCount;

    public unsafe CertChainContext** Elements;

    public unsafe void* Context;
}
