/*
 * Writes a slice of a buffer and exposes the bytes and their length.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface IByteStream
    {
        void Write(byte[] buffer, int offset, int count);

        byte[] ToArray();

        long Length();
    }
}
