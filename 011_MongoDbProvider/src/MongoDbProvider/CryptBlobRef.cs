/*
 * A raw byte pointer and length alongside a pointer to a CRYPT_BLOB.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal struct CryptBlobRef
{
    internal unsafe byte* Data;

    internal int Length;

    internal unsafe nsoftware.Sys.Internal.Public.CRYPT_BLOB* Blob;
}
