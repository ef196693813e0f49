using System;

namespace SqlFunctions
{
	#region base64 decoder

	/// <summary>
	/// This class provides incremental decoding of Base64 data.
	/// </summary>
	internal sealed class Base64Decoder
	{
		/// <summary>
		/// Maps characters to their 6-bit values. Characters marked -1 are skipped; the pad character (=) maps to 99.
		/// </summary>
		private static sbyte[] DecodeTable = new sbyte[128];

		private static int TableLength = DecodeTable.Length;
		private sbyte[] quad = new sbyte[4];
		/// <summary>
		/// Carries partially filled quads across calls, so a four-character group split between two
		/// chunks is completed by the next Decode call.
		/// </summary>
		private int quadCount = 0;

		static Base64Decoder()
		{
			// Every table slot starts as "skip" before the valid characters are filled in, so line
			// breaks and other separators in the input are ignored.
			for (int i = 0; i < 123; i++)
			{
				DecodeTable[i] = -1;
			}

			for (int i = 0; i < 26; i++)
			{
				DecodeTable['A' + i] = (sbyte)i;
				DecodeTable['a' + i] = (sbyte)(26 + i);
			}

			for (int i = 0; i < 10; i++)
			{
				DecodeTable['0' + i] = (sbyte)(52 + i);
			}

			DecodeTable['+'] = 62;
			DecodeTable['/'] = 63;
			// The pad value 99 lies outside the 0..63 range of real digits, so the output step can
			// tell padding from data.
			DecodeTable['='] = 99;
		}

		public Base64Decoder()
		{
		}

		/// <summary>
		/// Decodes binary data. If there are not enough characters to decode, they are kept and decoded once
		/// additional characters are available. This method can be called in a loop to decode large amounts of data.
		/// </summary>
		/// <param name="buffer"> encoded binary byte data, array length may be zero
		/// </param>
		/// <param name="offset"> offset inside buffer at which to begin decoding
		/// </param>
		/// <param name="length"> number of bytes to decode from buffer, may be zero
		/// </param>
		/// <returns> decoded binary data as a byte array, which may have zero length </returns>
		public byte[] Decode(byte[] buffer, int offset, int length)
		{
			// The exclusive end index, so the bytes read are buffer[offset] through buffer[offset
			// + length - 1]. A zero length returns an empty array.
			int end = length + offset;
			ByteBuffer5 output = new ByteBuffer5();

			for (int i = offset; i < end; i++)
			{
				// Bytes outside the table or marked -1 are dropped without counting toward the
				// quad, so the group boundaries ignore them.
				if (buffer[i] < TableLength && DecodeTable[buffer[i]] >= 0)
				{
					quad[quadCount++] = DecodeTable[buffer[i]];
				}

				// have 4 characters, output one to three bytes
				if (quadCount >= 4)
				{
					// A pad in the last position yields 2 bytes, and pads in both of the last two
					// positions yield 1 byte. For example, "TWE=" gives quad 19,22,4,99 and bytes
					// 77 and 97.
					int count = quad[3] == 99 ? quad[2] == 99 ? 1 : 2 : 3;

					switch (count)
					{
						case 1:
							// The top 6 bits come from the first digit and the next 2 bits from
							// the second digit.
							output.F((byte)(((quad[0] << 2) | (quad[1] >> 4)) & 0xff));

							break;
						case 2:
							output.F((byte)(((quad[0] << 2) | (quad[1] >> 4)) & 0xff));
							output.F((byte)((quad[1] << 4 | (quad[2] >> 2)) & 0xff));

							break;
						case 3:
							output.F((byte)(((quad[0] << 2) | (quad[1] >> 4)) & 0xff));
							output.F((byte)((quad[1] << 4 | (quad[2] >> 2)) & 0xff));
							// The cast keeps the last digit's 6 bits.
							output.F((byte)((quad[2] << 6 | (byte)quad[3]) & 0xff));
							break;
					}

				    // Reset only after a full quad has been emitted. Leftover digits stay in quad
				    // for the next call.
				    quadCount = 0;
				}

			}

			return output.K();
		}
	}
	#endregion

	#region PEM extraction

	/// <summary>
	/// Extracts the content between the CMS PEM begin and end markers from data
	/// that is supplied in chunks.
	/// </summary>
	internal sealed class CmsPemExtractor
	{
		/// <summary>
		/// Used to mark the start of binary data.
		/// </summary>
		public static byte[] BeginMarker = StringHelper.tl("-----BEGIN CMS-----");

		/// <summary>
		/// Used to mark the end of binary data.
		/// </summary>
		public static byte[] EndMarker = StringHelper.tl("-----END CMS-----");

		/// <summary>
		/// Tells us whether we are in "search" mode, where we are trying to find
		/// the start of the binary data.
		/// </summary>
		private bool searching = true;

		/// <summary>
		/// Tells us whether we're in "found" mode, where we have found the start
		/// of the binary data.
		/// </summary>
		private bool found = false;

		/// <summary>
		/// Buffer from which we actually read data to return to the caller.
		/// </summary>
		private byte[] readBuffer = null;

		/// <summary>
		/// Used internally to know where we started reading in the buffer.
		/// </summary>
		private int readOffset = 0;

		/// <summary>
		/// Used internally to know how much data is left to read in the buffer.
		/// </summary>
		private int readLength = 0;

		/// <summary>
		/// Buffer holding bytes that are carried over between calls.
		/// </summary>
		private ByteBuffer5 pending = new ByteBuffer5();

		/// <summary>
		/// Get the buffer that we should be reading actual binary data from.
		/// </summary>
		/// <returns>
		/// The actual buffer that we should be reading actual data from.
		/// </returns>
		public byte[] GetData()
		{
			return readBuffer;
		}

		/// <summary>
		/// Get the offset into the buffer that we should be reading at.
		/// </summary>
		/// <returns>
		/// Offset into the buffer that we should be reading at.
		/// </returns>
		public int GetOffset()
		{
			return readOffset;
		}

		/// <summary>
		/// Get the amount of data left to be read. Note that this should always
		/// be 0 if we haven't detected the PEM start tag.
		/// </summary>
		/// <returns>
		/// The amount of data left to be read in the buffer.
		/// </returns>
		public int GetRemaining()
		{
			return readLength;
		}

		/// <summary>
		/// Get a value indicating whether we have found the start of the binary data.
		/// </summary>
		/// <returns>
		/// True if the start tag has been found, or false if not.
		/// </returns>
		public bool IsFinished()
		{
			return found;
		}

		/// <summary>
		/// Load whatever data we can from the given buffer as PEM content. Usually
		/// this contains the start and end tags, assuming the buffer is large
		/// enough. Note that if the buffer is not large enough, this method might
		/// fail without error. It might return true from a call, but it might not
		/// yet have actually found any data to return.
		/// </summary>
		/// <param name="buffer">
		/// Buffer from which we're trying to find PEM data.
		/// </param>
		/// <param name="offset">
		/// Offset into the buffer where we should start looking.
		/// </param>
		/// <param name="length">
		/// Length of buffer we should consider.
		/// </param>
		/// <returns>
		/// True if we found some data in this buffer, false if not.
		/// </returns>
		public bool Process(byte[] buffer, int offset, int length)
		{
			bool result = false;
			if (searching)
			{
				// Only the bytes still missing from the begin marker are taken, counting any that
				// were carried over from earlier chunks.
				int needed = BeginMarker.Length - pending.J();

				if (length < needed)
				{
					needed = length;
				}

				pending.C(buffer, offset, offset + needed);

				// This succeeds while the collected bytes could still be the begin marker, even
				// before they hold all of it.
				if (ByteBuffer5.T(BeginMarker, pending.K()))
				{
					if (pending.J() == BeginMarker.Length)
					{
						// The full marker has been seen, so the data after it in this chunk is
						// exposed directly from the caller's buffer.
						found = true;
						searching = false;
						pending.e();
						offset += needed;
						length -= needed;
						readBuffer = buffer;
						readOffset = offset;
						readLength = length;
						result = true;
					}
					else
					{
						// There is a partial marker match at the end of the chunk. An empty result
						// is returned, and the matched bytes are kept so the next chunk can
						// complete the marker.
						readBuffer = CryptoSettingsBase.L;
						readOffset = 0;
						readLength = 0;
						return true;
					}
				}
				else
				{
					// The data does not start with the marker, so searching stops permanently.
					searching = false;

					if (needed == pending.J())
					{
						result = false;
					}
					else
					{
						// The carried bytes plus the rest of the chunk are returned as one copied
						// array.
						pending.C(buffer, offset + needed, offset + length);
						readBuffer = pending.K();
						readOffset = 0;
						readLength = readBuffer.Length;
						result = true;
					}
				}

				pending.e();
			}

			if (found)
			{
				// Non-empty pending means a possible end marker has already been buffered, so
				// later chunks only extend it and yield no data.
				if (pending.J() > 0)
				{
					pending.C(buffer, offset, offset + length);

					if (pending.J() > EndMarker.Length)
					{
						// only whitespace may precede the end tag
						byte[] tail = pending.Bl(EndMarker.Length);

						for (int i = 0; i < tail.Length; i++)
						{
							if (tail[i] != 0x20 && tail[i] != '\t' && tail[i] != '\r' && tail[i] != '\n')
							{
								throw new CryptoException(10000, "Invalid PEM data.");
							}
						}

						// The bytes beyond the marker length, which must be whitespace, are then
						// removed.
						pending.p(EndMarker.Length);
					}

					readBuffer = CryptoSettingsBase.L;
					readOffset = 0;
					readLength = 0;
					return true;
				}

				// Only the last EndMarker.Length + 8 bytes are scanned for the end marker. For
				// example, with a 1000-byte chunk and a 17-byte marker, the scan starts at offset
				// + 975.
				int start = Math.Max(offset, offset + length - EndMarker.Length - 8);

				for (int i = start; i < (offset + length); i++)
				{
					if (buffer[i] == '-')
					{
						// Everything from the first '-' onward is kept as the end-marker
						// candidate.
						pending.C(buffer, i, offset + length);

						if (pending.J() > EndMarker.Length)
						{
							byte[] tail = pending.Bl(EndMarker.Length);

							for (int di = 0; di < tail.Length; di++)
							{
								if (tail[di] != 0x20 && tail[di] != '\t' && tail[di] != '\r' && tail[di] != '\n')
								{
									throw new CryptoException(10000, "Invalid PEM data.");
								}
							}

							pending.p(EndMarker.Length);
						}

						readBuffer = buffer;
						readOffset = offset;
						// Data returned stops just before the '-'.
						readLength = i - offset;
						return true;
					}
				}

				return result;
			}

			return result;
		}
	}

	#endregion
}
