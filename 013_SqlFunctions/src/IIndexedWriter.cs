/*
 * Declares an index-addressed string writer, and a byte source that reads into a caller's buffer
 * range, returns all its bytes or reports a long position.
 */
using System.Net.Sockets;

namespace SqlFunctions
{
    internal interface IIndexedWriter
    {
        void WriteIndexed(int index, string value);

        void SetIndex(int index);
    }

    internal interface IByteSource
    {
        void ReadBytes(byte[] buffer, int offset, int count);

        byte[] ReadAll();

        long GetPosition();
    }
}
