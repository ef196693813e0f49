/*
 * Sink for a byte-array slice given by offset and count; it has the same shape as IByteSink and
 * IByteWriter.
 */
namespace SqlFunctions
{
    internal interface IBufferSink
    {
        void Write(byte[] buffer, int offset, int count);
    }
}
