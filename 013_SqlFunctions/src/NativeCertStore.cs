/*
 * Unmanaged pointers to certificate contexts and chains, each with its own count field, and a
 * usages pointer that has no count. Size, flags, timeout, options, mode, status, policy and a
 * reserved value sit alongside them.
 */
using System;


namespace SqlFunctions {
  internal struct NativeCertStore {
    public uint Size;
    public uint Flags;
    public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** Certificates;
    public unsafe void* Context;
    public uint CertificateCount;
    public unsafe void** Chains;
    public uint ChainCount;
    public unsafe uint* Usages;
    public int Timeout;
    public int Options;
    public int Mode;
    public uint Status;
    public uint Policy;
    public uint Reserved;
  }
}
