/*
 * Decodes quoted-printable style escapes in a byte stream that may arrive in pieces: "=" plus two
 * hex digits becomes one byte, "=" plus CR LF is dropped, and every other byte is copied as is. An
 * escape cut off at the end of one call is kept in Remainder and placed in front of the next
 * call's data.
 */
namespace SqlFunctions {
	internal sealed class Base64Decoder2 {
		internal byte[] Remainder = new byte[0];
		public Base64Decoder2() {
		}
		public byte[] DecodeBase64(byte[] data, int offset, int count) {
			byte[] single = new byte[1];
			byte[] buffer = new byte[Remainder.Length + count];
			HelperUtilities.CopyIfNonEmpty(Remainder, 0, buffer, 0, Remainder.Length);
			HelperUtilities.CopyIfNonEmpty(data, offset, buffer, Remainder.Length, count);
			ByteBuffer5 output = new ByteBuffer5();
			int current;
			int position = 0;
			byte[] pair = new byte[2];
			while (position < buffer.Length) {
				int next = position;
				current = buffer[next++];
				if (current == 61) {
					// There are too few bytes to finish the escape, so the loop stops with
					// position still on the "=" and the escape is carried over.
					if (next >= buffer.Length) {
						break;
					}
					int second = buffer[next++];
					// A doubled "=" must be followed by CR LF, and the byte after them is then
					// used as the first hex digit; anything else throws.
					if (second == 61) {
						if (next + 2 >= buffer.Length) {
							break;
						}
						if (buffer[next++] == 13 && buffer[next++] == 10) {
							second = buffer[next++];
						}
						else {
							throw new CryptoException(1, "Protocol error.");
						}
					}
					pair[0] = (byte)second;
					if (next >= buffer.Length) {
						break;
					}
					pair[1] = buffer[next++];
					if (pair[0] == 13 && pair[1] == 10) {
						position = next;
					}
					else {
						if ((pair[0] >= 48 && pair[0] <= 57 || pair[0] >= 65 && pair[0] <= 70 || pair[0] >= 97 && pair[0] <= 102) && (pair[1] >= 48 && pair[1] <= 57 || pair[1] >= 65 && pair[1] <= 70 || pair[1] >= 97 && pair[1] <= 102)) {
							// Hex digit values are '0'-'9' minus 48, 'A'-'F' minus 55 and 'a'-'f'
							// minus 87, so "=3d" gives 3 and 13, which is 0x3D.
							int value = (byte)(pair[0] - (pair[0] > 96 ? 87 : pair[0] > 64 ? 55 : 48) << 4 & 240);
							value |= (byte)(pair[1] - (pair[1] > 96 ? 87 : pair[1] > 64 ? 55 : 48) & 15);
							single[0] = (byte)(value & 255);
							output.C(single, 0, 1);
						}
						else {
							throw new CryptoException(1, "Protocol error.");
						}
					}
				}
				else {
					output.d(current);
				}
				position = next;
			}
			Remainder = StringHelper.r(buffer, position, buffer.Length - position);
			byte[] result = output.K();
			return result;
		}
	}
}
