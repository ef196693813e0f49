/*
 * A size and a trust status, a counted array of pointers to CertContextInfo elements, and a
 * reserved pointer.
 */
using nsoftware.Sys.Internal.Public;

#pragma warning disable 0169

namespace SqlFunctions {
  internal struct NativeCertInfo {
    public int Size; 
    public CERT_TRUST_STATUS TrustStatus;
    public int ElementCount;
    public unsafe CertContextInfo** Elements;
    public unsafe void* Reserved;
  }
}
