/*
 * Collects output as bits. WriteBits packs values least significant bit first into the int bits
 * and stores each completed 16 bits as two bytes. AlignToByte flushes a partial byte, and CopyTo
 * hands out the bytes between start and end. When the buffer fills it doubles, and limit stays 20
 * bytes below its length.
 */
using System;

namespace SqlFunctions {
    internal sealed class PendingBuffer {
        protected internal byte[] buffer;
        internal int start;
        internal int end;
        internal int bits;
        internal int bitCount;
        internal int limit;

        public PendingBuffer() {
            buffer = new byte[33068];
            limit = 33048;
        }

        public void Reset() {
            start = 0;
            end = 0;
            bitCount = 0;
        }

        public void Grow() {
            byte[] larger = new byte[buffer.Length * 2];
            ArrayHelper.y(buffer,0,larger,0,buffer.Length);
            buffer = larger;
            limit = buffer.Length - 20;
        }

        public void AlignToByte() {
            bool check = !(end == buffer.Length);
            if (!check) {
                Grow();
            }
            check = bitCount <= 0;
            if (!check) {
                buffer[end++] = (byte) bits;
            }
            check = bitCount <= 8;
            if (!check) {
                buffer[end++] = (byte) (bits >> 8);
            }
            bits = 0;
            bitCount = 0;
        }

        /// <summary>
        /// WriteBits(5,3) followed by WriteBits(0x1FFF,13) reaches 16 bits holding 0xFFFD, which is
        /// stored as FD FF.
        /// </summary>
        public void WriteBits(int value,int count) {
            bits = bits | (value << bitCount);
            bitCount += count;
            bool check = bitCount < 16;
            if (!check) {
                check = end <= limit;
                if (!check) {
                    Grow();
                }
                buffer[end++] = (byte) bits;
                buffer[end++] = (byte) (bits >> 8);
                bits = bits >> 16;
                bitCount -= 16;
            }
        }

        /// <summary>
        /// Only end is tested, so bits still in the accumulator don't count.
        /// </summary>
        public bool IsEmpty() {
            bool empty = end == 0;
            return empty;
        }

        /// <summary>
        /// At most one byte moves from the accumulator per call. With start 0, end 100 and count
        /// 40, 40 bytes are copied; a later call with count 4096 gets the other 60 and resets start
        /// and end to 0.
        /// </summary>
        public int CopyTo(byte[] target,int offset,int count) {
            bool check = bitCount < 8;
            if (!check) {
                buffer[end++] = (byte) bits;
                bits = bits >> 8;
                bitCount -= 8;
            }
            count = System.Math.Min(count,end - start);
            ArrayHelper.y(buffer,start,target,offset,count);
            start += count;
            check = !(start == end);
            if (!check) {
                start = end = 0;
            }
            return count;
        }
    }
}
