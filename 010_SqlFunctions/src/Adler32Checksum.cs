/*
 * Computes an Adler-32 checksum in steps: Write folds bytes into two running sums modulo 65521,
 * Length joins them, and ToArray returns that value as four big-endian bytes.
 */
namespace SqlFunctions {
	internal sealed class Adler32Checksum : IByteStream {
		internal int LowSum = 1;
		internal int HighSum = 0;
		internal int Modulus = 65521;
		public Adler32Checksum() {
			LowSum = 1;
			HighSum = 0;
		}
		public void Write(byte[] data, int offset, int count) {
			int index = offset;
			while (index < offset + count) {
				LowSum = (LowSum + (data[index] & 255)) % Modulus;
				HighSum = (HighSum + LowSum) % Modulus;
				index++;
			}
		}
		public long Length() {
			// The high sum goes in the upper 16 bits. One byte 0x61 from a fresh start gives sums
			// 98 and 98, so 0x00620062; no input gives 1.
			long checksum = ((long)HighSum << 16) + LowSum;
			return checksum;
		}
		public byte[] ToArray() {
			long checksum = Length();
			byte[] bytes = new byte[4];
			for (int index = 0; index < 4; index++) {
				bytes[index] = (byte)(checksum >> 24 - 8 * index & 255L);
			}
			byte[] result = bytes;
			return result;
		}
	}
}
