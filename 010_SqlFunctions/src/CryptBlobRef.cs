/*
 * Pairs a raw byte pointer and its length with a pointer to an external CRYPT_BLOB.
 */
namespace SqlFunctions
{
	internal struct CryptBlobRef
	{
		internal unsafe byte* Data;
		internal int Length;
		internal unsafe nsoftware.Sys.Internal.Public.CRYPT_BLOB* Blob;
	}
}
