/*
 * Native-style record that mixes counters and status codes with pointers: an array of certificate
 * context pointers, an untyped handle, an array of untyped store pointers and a pointer to
 * unsigned lengths.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal struct CertStoreInfo
    {
        public uint Flags;

        public uint Size;

        public unsafe CERT_CONTEXT** Certificates;

        public unsafe void* Handle;

        public uint Count;

        public unsafe void** Stores;

        public uint Reserved;

        public unsafe uint* Length;

        public int Index;

        public int Error;

        public int Status;

        public uint Timeout;

        public uint Options;

        public uint Result;
    }
}
