/*
 * Holds the state that deflate engines share: the current input slice (input, inputOffset,
 * inputEnd), a PendingBuffer of produced output and a count of bytes handed out. It also holds
 * flushState, which BeginFlush sets to 1 and BeginFinish to 3. IsFlushed waits for 2 and
 * IsFinished for 0, and here only Reset sets 0, so the subclass's Deflate must move the state on.
 * pending is never assigned here and has to be set before Reset or any query.
 */
using System;

namespace SqlFunctions {
    internal abstract class DeflaterBase {
        internal byte[] window;
        internal int status;
        internal int mode;
        internal byte[] input;
        internal int inputOffset;
        internal int inputEnd;
        internal long totalOut;
        internal PendingBuffer pending;
        internal int flushState;

        public virtual void Reset() {
            flushState = 0;
            totalOut = 0L;
            pending.Reset();
            status = 1;
            mode = 1;
        }

        /// <summary>
        /// True only when the whole input slice is consumed and pending holds no bytes.
        /// </summary>
        public bool NeedsInput() {
            bool result = inputOffset == inputEnd && pending.IsEmpty();
            return result;
        }

        public bool IsFlushed() {
            bool result = flushState == 2 && pending.IsEmpty();
            return result;
        }

        public bool IsFinished() {
            bool result = flushState == 0 && pending.IsEmpty();
            return result;
        }

        public int Drain(byte[] buffer,int offset,int count) {
            int copied = pending.CopyTo(buffer,offset,count);
            totalOut = totalOut + copied;
            int result = copied;
            return result;
        }

        /// <summary>
        /// When bits remain in the accumulator, it appends three zero bits and pads to a byte
        /// boundary. It then adds a 16-bit zero and a 16-bit 65535, and only after that copies
        /// bytes out.
        /// </summary>
        public int FinishOutput(byte[] buffer,int offset,int count) {
            int copied;
            bool noBits = pending.bitCount <= 0;
            if (!noBits) {
                pending.WriteBits(0,3);
                pending.AlignToByte();
                pending.WriteBits(0,16);
                pending.WriteBits(65535,16);
            }
            copied = pending.CopyTo(buffer,offset,count);
            return copied;
        }

        public void SetInput(byte[] data,int offset,int count) {
            input = data;
            inputOffset = offset;
            inputEnd = offset + count;
        }

        public void BeginFlush() {
            flushState = 1;
        }

        public void BeginFinish() {
            flushState = 3;
        }

        public abstract int Deflate(byte[] buffer,int offset,int count);

        internal static short NoValue = - 1;
    }
}
