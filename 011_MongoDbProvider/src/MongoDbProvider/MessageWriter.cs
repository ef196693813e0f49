/*
 * Encodes values for binary messages. Each integer method splits its value into a private 255-byte
 * scratch array, least significant byte first or, for the BigEndian variants, most significant
 * first, and hands that prefix to the abstract WriteRaw. Subclasses supply WriteRaw along with
 * GetLength, ToArray and Reset. Floats and doubles go through BitConverter, and strings through an
 * Encoding the caller chooses. The scratch array is shared by every write, so one instance must
 * not be used by two threads at once.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MongoDbProvider;

namespace MongoDbProvider {
internal abstract class MessageWriter : IBinaryWriter {
		/// <summary>
		/// A WriteRaw implementation must take these bytes before returning, because the next write
		/// overwrites them.
		/// </summary>
		private byte[] scratch;

		protected MessageWriter() : base() {
			this.scratch = new byte[255];
		}

		/// <summary>
		/// Stores d little-endian at b[c] through b[c + 3] in place: 258 gives 2, 1, 0, 0.
		/// MessageBuilder uses it to patch a length into a finished message.
		/// </summary>
		public static void PutInt32(byte[] b, int c, int d) {
			b[c] = (byte)(255 & d);
			b[1 + c] = (byte)(255 & d >> 8);
			b[2 + c] = (byte)(255 & d >> 16);
			b[3 + c] = (byte)(255 & d >> 24);
		}

		public void WriteByte(int b) {
			this.scratch[0] = (byte)(255 & b);
			this.WriteRaw(this.scratch, 0, 1);
		}

		/// <summary>
		/// Big-endian, so 258 is written as 1, 2.
		/// </summary>
		public void WriteInt16BigEndian(int b) {
			this.scratch[1] = (byte)(255 & b);
			this.scratch[0] = (byte)(255 & b >> 8);
			this.WriteRaw(this.scratch, 0, 2);
		}

		public void WriteInt24BigEndian(int b) {
			this.scratch[2] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.scratch[0] = (byte)(255 & b >> 16);
			this.WriteRaw(this.scratch, 0, 3);
		}

		public void WriteInt32BigEndian(int b) {
			this.scratch[3] = (byte)(255 & b);
			this.scratch[2] = (byte)(255 & b >> 8);
			this.scratch[1] = (byte)(255 & b >> 16);
			this.scratch[0] = (byte)(255 & b >> 24);
			this.WriteRaw(this.scratch, 0, 4);
		}

		public void WriteInt64BigEndian(long b) {
			this.scratch[7] = (byte)(255L & b);
			this.scratch[6] = (byte)(255L & b >> 8);
			this.scratch[5] = (byte)(255L & b >> 16);
			this.scratch[4] = (byte)(255L & b >> 24);
			this.scratch[3] = (byte)(255L & b >> 32);
			this.scratch[2] = (byte)(255L & b >> 40);
			this.scratch[1] = (byte)(255L & b >> 48);
			this.scratch[0] = (byte)(255L & b >> 56);
			this.WriteRaw(this.scratch, 0, 8);
		}

		/// <summary>
		/// Little-endian, so 258 is written as 2, 1. The 24-, 32- and 64-bit forms follow the same
		/// pattern, and the masks keep only the low bits, so WriteInt32(-1) writes 255 four times.
		/// </summary>
		public void WriteInt16(int b) {
			this.scratch[0] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.WriteRaw(this.scratch, 0, 2);
		}

		public void WriteInt24(int b) {
			this.scratch[0] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.scratch[2] = (byte)(255 & b >> 16);
			this.WriteRaw(this.scratch, 0, 3);
		}

		public void WriteInt32(int b) {
			this.scratch[0] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.scratch[2] = (byte)(255 & b >> 16);
			this.scratch[3] = (byte)(255 & b >> 24);
			this.WriteRaw(this.scratch, 0, 4);
		}

		public void WriteInt64(long b) {
			this.scratch[0] = (byte)(255L & b);
			this.scratch[1] = (byte)(255L & b >> 8);
			this.scratch[2] = (byte)(255L & b >> 16);
			this.scratch[3] = (byte)(255L & b >> 24);
			this.scratch[4] = (byte)(255L & b >> 32);
			this.scratch[5] = (byte)(255L & b >> 40);
			this.scratch[6] = (byte)(255L & b >> 48);
			this.scratch[7] = (byte)(255L & b >> 56);
			this.WriteRaw(this.scratch, 0, 8);
		}

		public void WriteByteArray(byte[] b) {
			this.WriteRaw(b, 0, b.Length);
		}

		/// <summary>
		/// Returns the number of encoded bytes, which can differ from the string's char count.
		/// </summary>
		public int WriteString(string b, System.Text.Encoding c) {
			byte[] array = MessageWriter.EncodeString(b, c);
			this.WriteByteArray(array);
			int result = array.Length;
			return result;
		}

		/// <summary>
		/// BitConverter returns bytes in the platform's order. This variant reverses them, while
		/// WriteFloat and WriteDouble write them as returned.
		/// </summary>
		public void WriteFloatBigEndian(float b) {
			byte[] array = MessageWriter.FloatToBytes(b);
			array = MessageWriter.ReverseBytes(array);
			this.WriteByteArray(array);
		}

		public void WriteFloat(float b) {
			byte[] array = MessageWriter.FloatToBytes(b);
			this.WriteByteArray(array);
		}

		public void WriteDoubleBigEndian(double b) {
			byte[] array = MessageWriter.DoubleToBytes(b);
			array = MessageWriter.ReverseBytes(array);
			this.WriteByteArray(array);
		}

		public void WriteDouble(double b) {
			byte[] array = MessageWriter.DoubleToBytes(b);
			this.WriteByteArray(array);
		}

		public static byte[] FloatToBytes(float b) {
			byte[] bytes = System.BitConverter.GetBytes(b);
			byte[] result = bytes;
			return result;
		}

		public static byte[] DoubleToBytes(double b) {
			byte[] bytes = System.BitConverter.GetBytes(b);
			byte[] result = bytes;
			return result;
		}

		/// <summary>
		/// A null string gives null. An encoding failure is rethrown as an IOException with the
		/// original as its inner exception.
		/// </summary>
		public static byte[] EncodeString(string b, System.Text.Encoding c) {
			bool flag = b == null;
			byte[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				try {
					result = c.GetBytes(b);
				} catch (System.Exception e) {
					throw new System.IO.IOException(null, e);
				}
			}
			return result;
		}

		/// <summary>
		/// Always throws: the IOException carries only the message of b, or a fixed text when b is
		/// null.
		/// </summary>
		protected void ThrowWriteFailure(System.Exception b) {
			if (b != null)
			{
				string text = "";
				text = b.Message;
				throw new System.IO.IOException(text);
			}
			throw new System.IO.IOException("Cannot write bytes to the stream.");
		}

		/// <summary>
		/// Returns a new reversed copy and leaves b untouched: {1, 2, 3} becomes {3, 2, 1}, and an
		/// empty array gives an empty one.
		/// </summary>
		public static byte[] ReverseBytes(byte[] b) {
			byte[] array = new byte[b.Length];
			int num = b.Length - 1;
			byte[] array2 = b;
			for (int i = 0; i < array2.Length; i++)
			{
				byte value = array2[i];
				array[num--] = value;
			}
			return array;
		}

		public abstract void WriteRaw(byte[] p0, int p1, int p2);

		public abstract int GetLength();

		public abstract byte[] ToArray();

		public abstract void Reset();
	}
}
