/*
 * Bundles one certificate context pointer with its trust status, a native handle, pointers to
 * usage and policy byte-string lists, and a wide-character name.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal struct CertContextInfo
    {
        public int Version;

        public unsafe CERT_CONTEXT* Context;

        public CERT_TRUST_STATUS TrustStatus;

        public nint Handle;

        public unsafe ByteArrayList* Usage;

        public unsafe ByteArrayList* Policy;

        public unsafe char* Name;
    }
}
