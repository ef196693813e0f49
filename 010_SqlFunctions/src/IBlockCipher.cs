/*
 * Four processing stages share one signature: a buffer slice given by offset and count, plus a
 * bool final. The content type is set through its own member rather than through the byte
 * callbacks.
 */
namespace SqlFunctions
{
    internal interface IBlockCipher
    {
        void ProcessIncoming(byte[] buffer, int offset, int count, bool final);

        void ProcessDecompressed(byte[] buffer, int offset, int count, bool final);

        void ProcessVerified(byte[] buffer, int offset, int count, bool final);

        void ProcessEncapsulated(byte[] buffer, int offset, int count, bool final);

        void SetContentType(string contentType);
    }
}
