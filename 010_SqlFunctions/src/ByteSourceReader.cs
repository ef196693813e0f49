/*
 * Serves bytes one at a time from a ByteBuffer5, using position as a cursor that starts at -1 and
 * is pre-incremented by ReadByte. Once the cursor reaches the value of buffer.J(), buffer.e() is
 * called, the cursor goes back to -1 and -1 is returned.
 */
namespace SqlFunctions
{
    internal sealed class ByteSourceReader : ByteSourceBase
    {
        private ByteBuffer5 buffer = new ByteBuffer5();
        private int position = -1;

        public ByteSourceReader() : base()
        {
        }

        override public int ReadByte()
        {
            position++;

            int value;

            if (position >= 0 && position < this.buffer.J())
            {
                value = this.buffer.Br(position) & 0xFF;
            }
            else
            {
                position = -1;
                this.buffer.e();
                value = -1;
            }

            return value;
        }

        override public int Available()
        {
            int count;

            if (position < 0)
            {
                count = this.buffer.J();
            }
            else
            {
                // Example: when buffer.J() is 10 and three reads have left position at 2, the
                // result is 10 - 2 - 1 = 7.
                count = this.buffer.J() - position - 1;
            }

            return count;
        }

        override public void Close()
        {
            this.buffer.e();
            position = -1;
        }
    }
}
