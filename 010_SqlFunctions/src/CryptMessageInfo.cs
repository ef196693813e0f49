/*
 * Carries a version, a signed-byte data pointer, a wide-character name pointer, a length, flags
 * and an embedded crypt blob.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal struct CryptMessageInfo
    {
        public int Version;

        public unsafe sbyte* Data;

        public unsafe char* Name;

        public int Length;

        public int Flags;

        public CRYPT_BLOB Blob;
    }
}
