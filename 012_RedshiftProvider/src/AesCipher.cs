/*
 * Sets up AES on top of SymmetricCipherBase. The constructor fixes the legal sizes and the
 * defaults, and GenerateKey and GenerateIV size their arrays from the current bit counts. The two
 * Create methods pass the key, the IV and the current mode, padding and feedback size to
 * AesEncryptor or AesDecryptor.
 */
using System.Security.Cryptography;

namespace RedshiftProvider
{
    /// <summary>
    /// AES, Advanced Encryption Standard, Uses the Rijndael algorithm.
    /// AES is also defined in NIST FIPS-197, Advanced Encryption Standard by NIST.
    /// </summary>
    internal class AesCipher : SymmetricCipherBase
    {

        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default of 256 asks for 32 bytes and 128 asks for
            // 16.
            SetKey(RandomBytes.i(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            SetIV(RandomBytes.i(BlockSizeValue / 8));
        }

        public override ICryptoTransform CreateDecryptor(byte[] b, byte[] c)
        {
            ICryptoTransform e = new AesDecryptor(b, c, ModeValue, PaddingValue, FeedbackSizeValue);
            return e;
        }

        public override ICryptoTransform CreateEncryptor(byte[] b, byte[] c)
        {
            ICryptoTransform e = new AesEncryptor(b, c, ModeValue, PaddingValue, FeedbackSizeValue);
            return e;
        }

        public AesCipher()
        {
            // Keys may be 128, 192 or 256 bits (step 64), and the block is fixed at 128 bits, i.e.
            // 16-byte IVs.
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };

            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            // Assigned to ModeValue directly, so the Mode setter override in SymmetricCipherBase
            // is not involved.
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

    }
}
