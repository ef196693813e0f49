/*
 * Holds a chain's element count, trust status, error count, a native array of element pointers and
 * an untyped context pointer.
 */
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal struct CertChainInfo
    {
        public int ElementCount;

        public CERT_TRUST_STATUS TrustStatus;

        public int ErrorCount;

        public unsafe CertContextInfo** Elements;

        public unsafe void* Context;
    }
}
