/*
 * Top-level chain result: a count, trust status, error code and element pointer array.
 */
namespace MongoDbProvider;

using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

internal struct CertChainInfo
{
    public int Count;

    public CERT_TRUST_STATUS Status;

    public int ErrorCode;

    public unsafe CertChainElement** Elements;
}
