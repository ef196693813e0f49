/*
 * Implements DataWriter2's output methods over a RawStream created in the constructor. WriteRaw
 * forwards each write and turns any exception into an IOException through ThrowWriteError.
 * ReadLength casts stream.o() to int, and GetBytes and Flush forward to stream members.
 */
using System;
using System.Security.Cryptography;

namespace RedshiftProvider
{
    /// <summary>
    /// Dynamic memory output buffer.
    /// </summary>
    internal class StreamDataWriter : DataWriter2
    {
        public override void WriteRaw(byte[] b, int c, int d)
        {
            try
            {
                stream.lb(b, c, d);
            }
            catch (Exception e)
            {
                ThrowWriteError(e);
            }
        }

        public override int ReadLength()
        {
            int b = (int)stream.o();

            return b;
        }

        public override byte[] GetBytes()
        {
            byte[] b = stream.L();

            return b;
        }

        public override void Flush()
        {
            stream.i();
        }

        private RawStream stream;

        public StreamDataWriter()
        {
            stream = new RawStream();
        }
    }
}
