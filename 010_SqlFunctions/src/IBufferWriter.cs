/*
 * Slice writer that can also return its contents as an array and report a long length.
 */
namespace SqlFunctions
{
    internal interface IBufferWriter
    {
        void Write(byte[] buffer, int offset, int count);
        byte[] ToArray();
        long GetLength();
    }
}
