using System;

namespace SqlFunctions {
	/// <summary>
	/// Cache buffers for reading and writing compressed data.
	/// </summary>
	internal sealed class BitBuffer {
		protected internal byte[] Window;
		internal int readPos;
		internal int writePos;
		internal int bitAccumulator;
		internal int bitCount;
		internal int limit;

		public BitBuffer() {
			// The 32 KB window plus 300 bytes of slack; limit stays 20 bytes short of the end so a
			// 16-bit write never overflows it.
			this.Window = new byte[(1 << 15) + 300];
			limit = (1 << 15) + 300 - 20;
		}
		/// <summary>
		/// Prepares the cache buffers for reading (inflating) and writing (deflating).
		/// </summary>
		public void Reset() {
			readPos = 0;
			writePos = 0;
			bitCount = 0;
		}
		/// <summary>
		/// Doubles the size of the internal buffer.
		/// </summary>
		public void Grow() {
			byte[] larger = new byte[this.Window.Length * 2];
			SystemUtil.CopyArray(this.Window, 0, larger, 0, this.Window.Length);
			this.Window = larger;
			// After growing, the 20-byte margin is kept against the new length.
			limit = this.Window.Length - 20;
		}
		/// <summary>
		/// Aligns the buffer to a multiple of 8 bits.
		/// </summary>
		public void FlushBitBuffer() {
			if(writePos == this.Window.Length) {
				Grow();
			}
			if (bitCount > 0) {
				this.Window[writePos++] = (byte)bitAccumulator;
			}
			// A bit count above 8 needs a second byte; for example 11 pending bits write 2 bytes.
			if (bitCount > 8) {
				this.Window[writePos++] = (byte)(bitAccumulator >> 8);
			}
			bitAccumulator = 0;
			bitCount = 0;
		}
		/// <summary>
		/// Records a block for the next data chunk.
		/// </summary>
		/// <param name="value">The value to encode.</param>
		/// <param name="bits">Number of bits in the block.</param>
		public void WriteBits(int value, int bits) {
			// Bits are packed least significant first, as in deflate. Whole 16-bit words are
			// stored once 16 or more bits are pending.
			bitAccumulator |= value << bitCount;
			bitCount += bits;
			if(bitCount >= 16) {
				if(writePos > limit) {
					Grow();
				}
				this.Window[writePos++] = (byte)bitAccumulator;
				this.Window[writePos++] = (byte)(bitAccumulator >> 8);
				bitAccumulator >>= 16;
				bitCount -= 16;
			}
		}
		/// <summary>
		/// Checks if all data was returned back to the external (read) buffer.
		/// </summary>
		/// <returns>True if no more data left.</returns>
		public bool IsEmpty() {
			bool empty = writePos == 0;
			return empty;
		}
		/// <summary>
		/// Returns recorded data back to the extenal (read) buffer.
		/// </summary>
		/// <param name="buffer">Buffer where to read data to.</param>
		/// <param name="offset">Starting offset in the output buffer.</param>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>Number of bytes returned.</returns>
		public int ReadBytes(byte[] buffer, int offset, int count) {
			int read;
			// Moves a pending full byte into the window before copying, so byte-aligned output
			// isn't held back.
			if (bitCount >= 8) {
				this.Window[writePos++] = (byte)bitAccumulator;
				bitAccumulator >>= 8;
				bitCount -= 8;
			}
			count = System.Math.Min(count, writePos - readPos);
			SystemUtil.CopyArray(this.Window, readPos, buffer, offset, count);
			readPos += count;
			// When everything has been read, both positions go back to 0, so IsEmpty means fully
			// drained.
			if(readPos == writePos) {
				readPos = writePos = 0;
			}
			read = count;
			return read;
		}
	}
}
