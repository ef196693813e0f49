/*
 * An unmanaged byte pointer with its length, and a CRYPT_BLOB pointer.
 */
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions {
  internal struct NativeBlob {
    internal unsafe byte* Data;
    internal int Length;
    internal unsafe CRYPT_BLOB* Blob;
  }
}
