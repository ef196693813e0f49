/*
 * Single-method byte-slice sink with the same signature as IBufferSink.Write.
 */
namespace SqlFunctions
{
    internal interface IByteSink
    {
        void Write(byte[] buffer, int offset, int count);
    }
}
