/*
 * Native record with a narrow-char name pointer, a wide-char container pointer, kind, type and
 * version fields, and an inline CRYPT_BLOB.
 */
namespace MongoDbProvider;

using nsoftware.Sys.Internal.Public;

internal struct CryptProviderInfo
{
    public int Kind;

    public unsafe sbyte* Name;

    public unsafe char* Container;

    public int Type;

    public int Version;

    public CRYPT_BLOB Blob;
}
