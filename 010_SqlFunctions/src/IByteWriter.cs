/*
 * Writes a byte-array slice given by offset and count.
 */
namespace SqlFunctions
{
    internal interface IByteWriter
    {
        void Write(byte[] buffer, int offset, int count);
    }
}
