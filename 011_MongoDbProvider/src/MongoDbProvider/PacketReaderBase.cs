/*
 * Base for sequential binary readers: subclasses supply positioning and ReadInto, and this class
 * builds typed reads on top of them, little-endian by default with BE variants for big-endian.
 * Most typed reads go through Fetch, which hands back a shared 128-byte scratch buffer for short
 * reads, so a returned array is only valid until the next read on the same reader. Static helpers
 * decode values from arrays, and ComposeDecimal turns a pair of 64-bit halves into a decimal by
 * way of BigNumber's decimal text.
 */
using System;

namespace MongoDbProvider
{
	internal abstract class PacketReaderBase : ByteSourceBase
	{
		private readonly int bufferSize = 128;

		/// <summary>
		/// Scratch array reused by Fetch for every read of up to bufferSize bytes.
		/// </summary>
		private byte[] buffer;

		public abstract void Mark();

		public abstract void ResetToMark();

		public abstract void Seek(int position);

		public abstract int Remaining();

		public abstract bool HasMore();

		public abstract void Skip(int count);

		public abstract int ReadInto(byte[] target, int offset, int count);

		protected PacketReaderBase()
		{
			this.buffer = new byte[bufferSize];
		}

		public int ReadAll(byte[] target, int count)
		{
			int read = ReadInto(target, 0, count);

			return read;
		}

		public virtual int ReadByte()
		{
			byte[] bytes = Fetch(1);
			int value = 255 & bytes[0];

			return value;
		}

		public int ReadUInt16()
		{
			byte[] bytes = Fetch(2);
			// Little-endian, with bytes[1] as the high byte; the result is 0 to 65535, never
			// negative.
			int value = 65280 & bytes[1] << 8 | 255 & bytes[0];

			return value;
		}

		public int ReadUInt24()
		{
			byte[] bytes = Fetch(3);
			int value = 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];

			return value;
		}

		public int ReadInt32()
		{
			byte[] bytes = Fetch(4);
			// The cast to int keeps bit 31, so bytes 00 00 00 80 give int.MinValue and the result
			// is signed.
			int value = (int)(4278190080L & (long)bytes[3] << 24) | 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];

			return value;
		}

		public long ReadInt64()
		{
			byte[] bytes = Fetch(8);
			ulong high = 18374686479671623680uL & (ulong)bytes[7] << 56 | 71776119061217280uL & (ulong)bytes[6] << 48 | 280375465082880uL & (ulong)bytes[5] << 40 | 1095216660480uL & (ulong)bytes[4] << 32;
			uint low = 4278190080u & (uint)bytes[3] << 24 | 16711680u & (uint)bytes[2] << 16 | 65280u & (uint)bytes[1] << 8 | (255u & bytes[0]);
			long value = (long)(high | 4294967295L & (ulong)low);

			return value;
		}

		public float ReadSingle()
		{
			byte[] bytes = Fetch(4);
			// BitConverter follows the machine's byte order, which matches these little-endian
			// reads only on little-endian hosts.
			float value = GetSingle(bytes, 0);

			return value;
		}

		public double ReadDouble()
		{
			byte[] bytes = Fetch(8);
			double value = GetDoubleAt(bytes, 0);

			return value;
		}

		public int ReadUInt16BE()
		{
			byte[] bytes = Fetch(2);
			// Big-endian: bytes[0] is the high byte.
			int value = 65280 & bytes[0] << 8 | 255 & bytes[1];

			return value;
		}

		public int ReadUInt24BE()
		{
			byte[] bytes = Fetch(3);
			int value = 16711680 & bytes[0] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[2];

			return value;
		}

		public int ReadInt32BE()
		{
			byte[] bytes = Fetch(4);
			int value = (int)(4278190080L & (long)bytes[0] << 24) | 16711680 & bytes[1] << 16 | 65280 & bytes[2] << 8 | 255 & bytes[3];

			return value;
		}

		public long ReadInt64BE()
		{
			byte[] bytes = Fetch(8);
			ulong high = 18374686479671623680uL & (ulong)bytes[0] << 56 | 71776119061217280uL & (ulong)bytes[1] << 48 | 280375465082880uL & (ulong)bytes[2] << 40 | 1095216660480uL & (ulong)bytes[3] << 32;
			uint low = 4278190080u & (uint)bytes[4] << 24 | 16711680u & (uint)bytes[5] << 16 | 65280u & (uint)bytes[6] << 8 | (255u & bytes[7]);
			long value = (long)(high | 4294967295L & (ulong)low);

			return value;
		}

		public float ReadSingleBE()
		{
			// ReadBytes gives an array of exactly the bytes read, which GetSingleBE reverses whole.
			byte[] bytes = ReadBytes(4);
			float value = GetSingleBE(bytes, 0);

			return value;
		}

		public double ReadDoubleBE()
		{
			byte[] bytes = ReadBytes(8);
			double value = GetDoubleBE(bytes, 0);

			return value;
		}

		/// <summary>
		/// Always a fresh array of exactly count bytes, so unlike Fetch its result outlives later
		/// reads.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			byte[] bytes = new byte[count];
			ReadAll(bytes, count);

			byte[] result = bytes;

			return result;
		}

		public virtual string ReadString(int length, System.Text.Encoding encoding)
		{
			// Lengths up to 128 decode from the shared buffer; only the first length bytes are
			// used.
			byte[] bytes = Fetch(length);
			string text = GetString(bytes, 0, length, encoding);

			return text;
		}

		public static float GetSingle(byte[] data, int offset)
		{
			float value = BitConverter.ToSingle(data, offset);

			return value;
		}

		public static float GetSingleBE(byte[] data, int offset)
		{
			data = ReverseCopy(data, offset);
			float value = BitConverter.ToSingle(data, 0);

			return value;
		}

		public static double GetDouble(byte[] data)
		{
			double value = GetDoubleAt(data, 0);

			return value;
		}

		public static double GetDoubleAt(byte[] data, int offset)
		{
			double value = BitConverter.ToDouble(data, offset);

			return value;
		}

		public static double GetDoubleBE(byte[] data, int offset)
		{
			data = ReverseCopy(data, offset);
			double value = BitConverter.ToDouble(data, 0);

			return value;
		}

		public static int GetInt32At(byte[] data, int offset)
		{
			int value = (int)(4278190080L & (long)data[3 + offset] << 24) | 16711680 & data[2 + offset] << 16 | 65280 & data[1 + offset] << 8 | 255 & data[offset];

			return value;
		}

		public static long GetInt64(byte[] data, int offset)
		{
			ulong high = 18374686479671623680uL & (ulong)data[7 + offset] << 56 | 71776119061217280uL & (ulong)data[6 + offset] << 48 | 280375465082880uL & (ulong)data[5 + offset] << 40 | 1095216660480uL & (ulong)data[4 + offset] << 32;
			uint low = 4278190080u & (uint)data[3 + offset] << 24 | 16711680u & (uint)data[2 + offset] << 16 | 65280u & (uint)data[1 + offset] << 8 | (255u & data[offset]);
			long value = (long)(high | 4294967295L & (ulong)low);

			return value;
		}

		/// <summary>
		/// The exponent comes from high through one of two masked fields, chosen by whether both
		/// bits of the first mask are set, shifted down by 47 or 49, with the 6176 bias removed;
		/// scale is its negation. The coefficient is gathered big-endian into 15 bytes: all 8 bytes
		/// of low, the low 6 bytes of high, and bit 48 of high alone.
		/// </summary>
		public static decimal ComposeDecimal(long low, long high)
		{
			int exponentBias = 6176;
			long signMask = long.MinValue;
			bool largeForm = (high & 6917529027641081856L) == 6917529027641081856L;

			int exponent;

			if (largeForm)
			{
				exponent = (int)((high & 2305807824841605120L) >> 47) - exponentBias;
			}
			else
			{
				exponent = (int)((high & 9223231299366420480L) >> 49) - exponentBias;
			}

			int scale = -exponent;

			bool negative = (high & signMask) == signMask;

			byte[] digits = new byte[15];
			long mask = 255;
			int index = 14;

			while (index >= 7)
			{
				digits[index] = (byte)((ulong)(low & mask) >> ((14 - index) << 3));
				mask <<= 8;
				index--;
			}

			mask = 255;
			index = 6;

			while (index >= 1)
			{
				digits[index] = (byte)((ulong)(high & mask) >> ((6 - index) << 3));
				mask <<= 8;
				index--;
			}

			mask = 281474976710656;
			// digits[0] is only 0 or 1, so the top bit BigNumber reads as a sign is never set and
			// the coefficient is non-negative.
			digits[0] = (byte)((ulong)(high & mask) >> 48);

			BigNumber number = new BigNumber(digits);
			string text = number.ToString();

			int length = text.Length;

			// Places the point by scale: 12345 with scale 2 gives 123.45; 12 with scale -3 appends
			// zeros to 12000; 5 with scale 1, equal to the length, gives 0.5; 5 with scale 3 pads
			// to 0.005.
			if (scale < length)
			{
				if (scale > 0)
				{
					text = text.Insert(length - scale, ".");
				}
				else
				{
					int zeroCount = -scale;

					System.Text.StringBuilder zeros = new System.Text.StringBuilder();

					while (zeroCount-- > 0)
					{
						zeros.Append("0");
					}

					text += zeros.ToString();
				}
			}
			else
			{
				if (scale == length)
				{
					text = text.Insert(0, "0.");
				}
				else
				{
					int missing = scale - length;

					while (missing > 0)
					{
						text = text.Insert(0, "0");
						missing--;
					}

					text = text.Insert(0, "0.");
				}
			}

			if (negative)
			{
				text = text.Insert(0, "-");
			}

			// The invariant culture matches the '.' inserted above; decimal.Parse throws
			// OverflowException when the value exceeds the decimal range.
			decimal result = decimal.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

			return result;
		}

		/// <summary>
		/// null data gives null; any failure inside encoding.GetString, including one from a null
		/// encoding, is rethrown as an IOException with the original as its inner exception.
		/// </summary>
		public static string GetString(byte[] data, int offset, int count, System.Text.Encoding encoding)
		{
			string text;

			if (data == null)
			{
				text = null;
			}
			else
			{
				try
				{
					text = encoding.GetString(data, offset, count);
				}
				catch (System.Exception ex)
				{
					throw new System.IO.IOException(null, ex);
				}
			}

			return text;
		}

		/// <summary>
		/// Returns a new array holding data in reverse; with offset 0, as every shown caller
		/// passes, reversed[i] is data[length - 1 - i].
		/// </summary>
		public static byte[] ReverseCopy(byte[] data, int offset)
		{
			int length = data.Length;
			byte[] reversed = new byte[length];

			int index = 0;

			while (index < length)
			{
				reversed[index] = data[(length - index - 1) + offset];
				index++;
			}

			byte[] result = reversed;

			return result;
		}

		public static long GetInt64At(byte[] data, int offset)
		{
			ulong high = 18374686479671623680uL & (ulong)data[offset + 7] << 56 | 71776119061217280uL & (ulong)data[offset + 6] << 48 | 280375465082880uL & (ulong)data[offset + 5] << 40 | 1095216660480uL & (ulong)data[offset + 4] << 32;
			uint low = 4278190080u & (uint)data[offset + 3] << 24 | 16711680u & (uint)data[offset + 2] << 16 | 65280u & (uint)data[offset + 1] << 8 | (255u & data[offset]);
			long value = (long)(high | 4294967295L & (ulong)low);

			return value;
		}

		/// <summary>
		/// Counts up to bufferSize return the shared buffer, which may be longer than count and
		/// still hold older bytes past it; larger counts get a fresh array from ReadBytes.
		/// </summary>
		protected byte[] Fetch(int count)
		{
			byte[] bytes;

			if (count <= bufferSize)
			{
				ReadAll(this.buffer, count);
				bytes = this.buffer;
			}
			else
			{
				bytes = ReadBytes(count);
			}

			return bytes;
		}
	}
}
