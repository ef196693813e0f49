/*
 * Turns bytes supplied by a subclass through ReadInto into little- and big-endian integers,
 * floats, doubles and strings. Most typed reads get their bytes from EnsureBuffer, which reuses
 * one 128-byte buffer for counts up to that size and allocates a fresh array for larger counts.
 * The big-endian float and double reads always allocate a fresh array. Values are assembled with
 * shifts and masks, so 16- and 24-bit results are never negative, while the 32- and 64-bit reads
 * keep the top byte as the sign.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace RedshiftProvider
{
	internal abstract class BinaryReaderBase : StreamBase
	{
		public abstract void Mark();
		public abstract void ResetToMark();
		public abstract void SetPosition(int position);
		public abstract int Remaining();
		public abstract bool HasRemaining();
		public abstract void Skip(int count);
		public abstract int ReadInto(byte[] target, int offset, int count);
		private readonly int bufferSize = 128;

		protected BinaryReaderBase()
		{
			buffer = new byte[bufferSize];
		}
		
		public int FillBuffer(byte[] target, int count)
		{
			int read = ReadInto(target, 0, count);
			return read;
		}
		
		public virtual int ReadUByte()
		{
			byte[] bytes = EnsureBuffer(1);
			int value = 255 & bytes[0];
			return value;
		}
		
		public int ReadUShort()
		{
			byte[] bytes = EnsureBuffer(2);
			// Little-endian: the bytes 0x34 then 0x12 give 0x1234, and each shifted byte is masked
			// to its own eight bits.
			int value = 65280 & bytes[1] << 8 | 255 & bytes[0];
			return value;
		}
		
		public int ReadUInt24()
		{
			byte[] bytes = EnsureBuffer(3);
			int value = 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];
			return value;
		}
		
		public int ReadInt()
		{
			byte[] bytes = EnsureBuffer(4);
			// bytes[3] << 24 is widened to long for the mask and then cast back, so a top byte of
			// 0x80 or more makes the result negative; FF FF FF FF gives -1.
			int value = (int) (4278190080L & bytes[3] << 24) | 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];
			return value;
		}
		
		public long ReadLong()
		{
			byte[] bytes = EnsureBuffer(8);
			// Each byte is widened to ulong before shifting so that bytes 4 to 7 reach bits 32 to
			// 63. The low half is masked to 32 bits before the OR, so it cannot spill sign bits
			// into the high half.
			ulong high = 18374686479671623680u & (ulong) bytes[7] << 56 | 71776119061217280u & (ulong) bytes[6] << 48 | 280375465082880u & (ulong) bytes[5] << 40 | 1095216660480u & (ulong) bytes[4] << 32;
			uint low = 4278190080u & (uint) bytes[3] << 24 | 16711680u & (uint) bytes[2] << 16 | 65280u & (uint) bytes[1] << 8 | (uint) (255 & bytes[0]);
			long value = (long) high | 4294967295L & low;
			return value;
		}
		
		public float ReadFloat()
		{
			byte[] bytes = EnsureBuffer(4);
			float value = ToFloat(bytes, 0);
			return value;
		}
		
		public double ReadDouble()
		{
			byte[] bytes = EnsureBuffer(8);
			double value = ToDouble(bytes, 0);
			return value;
		}
		
		public int ReadBigEndianUShort()
		{
			byte[] bytes = EnsureBuffer(2);
			int value = 65280 & bytes[0] << 8 | 255 & bytes[1];
			return value;
		}
		
		public int ReadBigEndianUInt24()
		{
			byte[] bytes = EnsureBuffer(3);
			int value = 16711680 & bytes[0] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[2];
			return value;
		}
		
		public int ReadBigEndianInt()
		{
			byte[] bytes = EnsureBuffer(4);
			int value = (int) (4278190080L & bytes[0] << 24) | 16711680 & bytes[1] << 16 | 65280 & bytes[2] << 8 | 255 & bytes[3];
			return value;
		}
		
		public long ReadBigEndianLong()
		{
			byte[] bytes = EnsureBuffer(8);
			// Same assembly as ReadLong, with byte 0 as the most significant.
			ulong high = 18374686479671623680u & (ulong) bytes[0] << 56 | 71776119061217280u & (ulong) bytes[1] << 48 | 280375465082880u & (ulong) bytes[2] << 40 | 1095216660480u & (ulong) bytes[3] << 32;
			uint low = 4278190080u & (uint) bytes[4] << 24 | 16711680u & (uint) bytes[5] << 16 | 65280u & (uint) bytes[6] << 8 | (uint) (255 & bytes[7]);
			long value = (long) high | 4294967295L & low;
			return value;
		}
		
		public float ReadBigEndianFloat()
		{
			// Uses a fresh array, and ReverseCopy flips all four bytes before BitConverter reads
			// them.
			byte[] bytes = ReadByteArray(4);
			float value = ToBigEndianFloat(bytes, 0);
			return value;
		}
		
		public double ReadBigEndianDouble()
		{
			byte[] bytes = ReadByteArray(8);
			double value = ToBigEndianDouble(bytes, 0);
			return value;
		}
		
		public byte[] ReadByteArray(int count)
		{
			byte[] bytes = new byte[count];
			FillBuffer(bytes, count);
			byte[] result = bytes;
			return result;
		}
		
		public virtual string ReadString(int count, Encoding encoding)
		{
			byte[] bytes = EnsureBuffer(count);
			string value = DecodeString(bytes, 0, count, encoding);
			return value;
		}
		
		public static float ToFloat(byte[] bytes, int offset)
		{
			float value = System.BitConverter.ToSingle(bytes, offset);
			return value;
		}
		
		public static float ToBigEndianFloat(byte[] bytes, int offset)
		{
			bytes = ReverseCopy(bytes, offset);
			float value = System.BitConverter.ToSingle(bytes, 0);
			return value;
		}
		
		public static double ToDouble(byte[] bytes, int offset)
		{
			double value = System.BitConverter.ToDouble(bytes, offset);
			return value;
		}
		
		public static double ToBigEndianDouble(byte[] bytes, int offset)
		{
			bytes = ReverseCopy(bytes, offset);
			double value = System.BitConverter.ToDouble(bytes, 0);
			return value;
		}
		
		/// <summary>
		/// A null array gives null, and a decoding failure becomes an IOException with a localized
		/// message.
		/// </summary>
		public static string DecodeString(byte[] bytes, int offset, int count, Encoding encoding)
		{
			string value;
			if (bytes == null) {
				value = null;
			} else {
				try {
					value = encoding.GetString(bytes, offset, count);
				} catch (Exception ex) {
					throw new IOException(LocalizedMessages.GetMessage(ex));
				}
			}
			return value;
		}
		
		/// <summary>
		/// Returns a new reversed array and leaves the input unchanged; the callers here pass
		/// offset 0 with a four- or eight-byte array.
		/// </summary>
		public static byte[] ReverseCopy(byte[] bytes, int offset)
		{
			int length = bytes.Length;
			byte[] reversed = new byte[length];
			int index = 0;
			while (index < length) {
				reversed[index] = bytes[length - index - 1 + offset];
				index++;
			}
			byte[] result = reversed;
			return result;
		}
		
		/// <summary>
		/// For counts of 128 or less the result is the shared buffer, which the next read
		/// overwrites, and only its first count bytes are fresh.
		/// </summary>
		protected byte[] EnsureBuffer(int count)
		{
			byte[] bytes;
			if (count <= bufferSize) {
				FillBuffer(buffer, count);
				bytes = buffer;
			} else {
				bytes = ReadByteArray(count);
			}
			return bytes;
		}
		
		private byte[] buffer;
	}
}
