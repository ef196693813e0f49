/*
 * Holds a chain count, a trust status, an error count and a native array of chain pointers.
 */
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal struct CertChainList
    {
        public int Count;

        public CERT_TRUST_STATUS TrustStatus;

        public int ErrorCount;

        public unsafe CertChainInfo** Chains;
    }
}
