/*
 * Shared base for block encoders. It holds the current input slice (inputData from inputPos up to
 * inputEnd), a BitWriter for encoded output, a byte counter, and a state code that subclasses
 * advance in EncodeBlock. Callers set state 1 with BeginFlush and state 3 with MarkFinished, and
 * Reset returns it to 0. EncodeBlock implementations set 2 when done. IsFlushComplete and IsReset
 * read that state together with an empty bit writer.
 */
namespace SqlFunctions
{
    internal abstract class EncoderBase
    {
        internal static short EndMarker = -1;
        internal byte[] inputBuffer;
        internal int stage;
        internal int resetFlag;
        internal byte[] inputData;
        internal int inputPos;
        internal int inputEnd;
        internal long totalBytes;
        internal BitWriter bitOutput;
        internal int state;
        public abstract int EncodeBlock(byte[] buffer, int offset, int count);

        public virtual void Reset()
        {
            // Reset calls bitOutput.Reset, so subclasses must assign bitOutput before calling it.
            state = 0; this.totalBytes = 0L; bitOutput.Reset(); stage = 1; this.resetFlag = 1;
        }

        public long GetTotalBytes()
        {
            long total = this.totalBytes;
            return total;
        }

        public bool IsInputConsumed()
        {
            bool consumed = (this.inputPos == inputEnd) && bitOutput.IsEmpty();
            return consumed;
        }

        public bool IsFlushComplete()
        {
            bool complete = (state == 2) && bitOutput.IsEmpty();
            return complete;
        }

        public bool IsReset()
        {
            bool reset = (state == 0) && bitOutput.IsEmpty();
            return reset;
        }

        public int CopyOutput(byte[] buffer, int offset, int count)
        {
            int read = bitOutput.Read(buffer, offset, count);
            // Only bytes handed out here add to totalBytes; the bytes returned by FinishOutput are
            // not counted.
            this.totalBytes += read;
            int result = read;
            return result;
        }

        public int FinishOutput(byte[] buffer, int offset, int count)
        {
            int read;

            // These writes form an empty, non-final stored DEFLATE block: three zero header bits,
            // padding to a byte boundary, then LEN 0 and its complement 0xFFFF.
            if (bitOutput.bitCount > 0)
            {
                bitOutput.WriteBits(0, 3);
                bitOutput.FlushBits();
                bitOutput.WriteBits(0, 16);
                bitOutput.WriteBits(0xFFFF, 16);
            }

            read = bitOutput.Read(buffer, offset, count);
            return read;
        }

        public void SetInput(byte[] data, int offset, int count)
        {
            inputData = data;
            this.inputPos = offset;
            // inputEnd is exclusive: offset 10 with count 5 covers positions 10 through 14.
            inputEnd = offset + count;
        }

        public void BeginFlush()
        {
            state = 1;
        }

        public void MarkFinished()
        {
            state = 3;
        }

        internal int ReadInputByte()
        {
            int value;

            // Returns -1 once every input byte has been read, whatever the bit writer still holds.
            if (this.inputPos < inputEnd)
            {
                value = (int)(inputData[this.inputPos++] & 0xFF);
            }
            else
            {
                value = -1;
            }

            return value;
        }

        protected EncoderBase()
        {
        }
    }
}
