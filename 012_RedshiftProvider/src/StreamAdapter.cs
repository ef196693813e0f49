using System;
using System.Security.Cryptography;

namespace RedshiftProvider
{
    /// <summary>
    /// Input binary buffer.
    /// </summary>
    internal class StreamAdapter : BinaryReaderBase
    {
        // mark position
        public override void Mark()
        {
            source.o();
        }

        // reset to mark
        public override void ResetToMark()
        {
            source.a();
        }

        // set position
        public override void SetPosition(int b)
        {
            source.l(b);
        }

        // get remaining
        public override int Remaining()
        {
            int b = source.N();

            return b;
        }

        // has remaining
        public override bool HasRemaining()
        {
            // Same test as Remaining() > 0.
            bool b = source.N() > 0;
            return b;
        }

        // skip bytes
        public override void Skip(int b)
        {
            // A scratch array of b bytes is allocated and read into just to advance, so b must not
            // be negative and large skips allocate that much memory.
            Byte[] c = new byte[b];

            source.W(c, b);
        }

        // read byte array with specified length
        public override int ReadInto(byte[] b, int c, int f)
        {
            int g = source.I(b, c, f);

            return g;
        }

        private StreamSource source;
    }
}
