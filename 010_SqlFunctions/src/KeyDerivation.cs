/*
 * Derives a key, an IV of the same length and a 2-byte verifier from a password and a salt. It
 * keeps the last inputs, so a repeat call with the same password, salt and key length does no
 * work. DeriveKeysFromPassword chooses the salt and then calls DeriveKeys.
 */
namespace SqlFunctions {
	internal sealed class KeyDerivation {
		internal byte[] Key = null;
		internal byte[] Iv = null;
		internal byte[] Verifier = null;
		internal int KeyLength = 0;
		internal byte[] Salt = new byte[0];
		internal byte[] Password = new byte[0];
		internal bool UseRandomSalt = false;
		public KeyDerivation() {
		}
		public void SetUseRandomSalt(bool value) {
			UseRandomSalt = value;
		}
		public byte[] GetKey() {
			byte[] value = Key;
			return value;
		}
		public byte[] GetIv() {
			byte[] value = Iv;
			return value;
		}
		public byte[] GetVerifier() {
			byte[] value = Verifier;
			return value;
		}
		public byte[] GetSalt() {
			byte[] value = Salt;
			return value;
		}
		public void DeriveKeys(byte[] password, byte[] salt, AesKeyStrength strength) {
			// The first call always derives, because KeyLength starts at 0 and no AesKeyStrength
			// yields 0.
			if (StringHelper.F(password, Password) && StringHelper.F(salt, Salt) && KeyLength == strength.GetKeyLength()) {
				return;
			}
			Pbkdf2DeriveBytes derive = new Pbkdf2DeriveBytes(password, salt, 1000);
			int length = strength.GetKeyLength();
			// Level 1 (16 bytes) asks for 34 bytes: bytes 0-15 become the key, 16-31 the IV and
			// 32-33 the verifier.
			byte[] material = derive.GetBytes(2 + 2 * length);
			Key = new byte[length];
			Iv = new byte[length];
			Verifier = new byte[2];
			HelperUtilities.CopyIfNonEmpty(material, 0, Key, 0, length);
			HelperUtilities.CopyIfNonEmpty(material, length, Iv, 0, length);
			HelperUtilities.CopyIfNonEmpty(material, (length * 2), Verifier, 0, 2);
			Password = password;
			Salt = salt;
			KeyLength = strength.GetKeyLength();
		}
		public void DeriveKeysFromPassword(byte[] password, AesKeyStrength strength) {
			byte[] salt = null;
			// Salt starts empty, so the first call always draws a fresh salt of half the key
			// length.
			if (UseRandomSalt && Salt.Length == strength.GetHalfKeyLength()) {
				salt = Salt;
			}
			else {
				salt = CipherFactory.qq(strength.GetHalfKeyLength());
			}
			DeriveKeys(password, salt, strength);
		}
	}
}
