/*
 * Maps strength levels 1, 2 and 3 to AES key lengths of 16, 24 and 32 bytes and keeps half of
 * that, which KeyDerivation uses as the salt length; any other level throws IOException.
 */
namespace SqlFunctions {
	internal sealed class AesKeyStrength {
		private int keyLength = 0;
		private int halfKeyLength = 0;
		public AesKeyStrength(int level) {
			if (level == 3) {
				keyLength = 32;
			}
			else {
				if (level == 2) {
					keyLength = 24;
				}
				else {
					if (level == 1) {
						keyLength = 16;
					}
					else {
						throw new System.IO.IOException("Unknown level of AES encryption strength.");
					}
				}
			}
			halfKeyLength = keyLength / 2;
		}
		public int GetKeyLength() {
			int length = keyLength;
			return length;
		}
		public int GetHalfKeyLength() {
			int length = halfKeyLength;
			return length;
		}
	}
}
