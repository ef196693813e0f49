/*
 * Packs variable-width bit fields into a growable byte buffer, least significant bit first, and
 * hands the finished bytes out through Read. WriteBits collects bits in bitBuffer and moves two
 * bytes at a time into buffer once 16 or more are held. FlushBits pads the tail to a byte
 * boundary, and Read drains the bytes between readPos and writePos.
 */
namespace SqlFunctions
{
    internal sealed class BitWriter
    {
        internal protected byte[] buffer;
        internal int readPos;
        internal int writePos;
        internal int bitBuffer;
        internal int bitCount;
        internal int flushThreshold;

        public BitWriter()
        {
            // flushThreshold stays 20 bytes below the buffer length, so the two bytes WriteBits
            // stores after its check always fit; Grow keeps the same gap.
            buffer = new byte[33068];
            flushThreshold = 33048;
        }

        public void Reset()
        {
            readPos = 0;
            writePos = 0;
            bitCount = 0;
        }

        public void Grow()
        {
            var larger = new byte[buffer.Length * 2];
            HelperUtilities.CopyIfNonEmpty(buffer, 0, larger, 0, buffer.Length);
            buffer = larger;
            flushThreshold = buffer.Length - 20;
        }

        public void FlushBits()
        {
            if (writePos == buffer.Length)
            {
                this.Grow();
            }

            if (bitCount > 0)
            {
                buffer[writePos++] = (byte)bitBuffer;
            }

            if (bitCount > 8)
            {
                buffer[writePos++] = (byte)(bitBuffer >> 8);
            }

            bitBuffer = 0;
            bitCount = 0;
        }

        public void WriteBits(int value, int count)
        {
            // value is not masked, so callers must pass a value that fits in count bits. Example:
            // WriteBits(5, 3) then WriteBits(0x1FFF, 13) leaves bitBuffer at 0xFFFD with 16 bits,
            // which is stored as the byte 0xFD and then 0xFF.
            bitBuffer |= value << bitCount;
            bitCount += count;

            if (bitCount >= 16)
            {
                if (writePos > flushThreshold)
                {
                    this.Grow();
                }

                buffer[writePos++] = (byte)bitBuffer;
                buffer[writePos++] = (byte)(bitBuffer >> 8);
                bitBuffer >>= 16;
                bitCount -= 16;
            }
        }

        public bool IsEmpty()
        {
            bool empty = writePos == 0;
            return empty;
        }

        public int Read(byte[] target, int offset, int count)
        {
            if (bitCount >= 8)
            {
                buffer[writePos++] = (byte)bitBuffer;
                bitBuffer >>= 8;
                bitCount -= 8;
            }

            // Example: with readPos 4, writePos 10 and count 100, six bytes are copied; readPos
            // then equals writePos, so both return to 0 and the buffer is reused from its start.
            count = System.Math.Min(count, writePos - readPos);
            HelperUtilities.CopyIfNonEmpty(buffer, readPos, target, offset, count);
            readPos += count;

            if (readPos == writePos)
            {
                readPos = writePos = 0;
            }

            int result = count;
            return result;
        }
    }
}
