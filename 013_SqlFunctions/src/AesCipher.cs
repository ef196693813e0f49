/*
 * Encrypts data under a fresh random 32-byte key, then encrypts that key under the caller's master
 * key, and returns salt, encrypted key and encrypted data as one array. Decrypt slices that array
 * back apart. Both directions build the cipher in CreateAlgorithm and run it through
 * TransformBlocks. TransformBlocks keeps output length equal to input length, so the result is
 * always 16 + 32 + data.Length bytes.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    class AesCipher
    {
        public byte[] Encrypt(byte[] masterKey, byte[] data)
        {
            // The data IV is 16 zero bytes and is not written to the output; Decrypt rebuilds the
            // same array at its own step.
            byte[] iv = new byte[16]; // AES_IV_LEN

            byte[] key = GenerateRandomBytes(32); // CIPHER_KEY_LEN
            byte[] salt = GenerateRandomBytes(16);
            byte[] encData = EncryptBytes(key, iv, data);
            // The random 16-byte salt is the IV for encrypting the key, which is why Encrypt
            // writes it first and Decrypt reads it first.
            byte[] encKey = EncryptBytes(masterKey, salt, key);
            return Concat(salt, encKey, encData);
        }

        public byte[] Decrypt(byte[] masterKey, byte[] encrypted)

        {
            // The offsets follow Encrypt's layout: bytes 0-15 are the salt, 16-47 the encrypted
            // key, and the rest the data. For input shorter than 48 bytes the third length is
            // negative and the array allocation in Slice throws.
            byte[] se1 = Slice(encrypted, 0, 16);
            byte[] se2 = Slice(encrypted, 16, 32);
            byte[] se3 = Slice(encrypted, 48, encrypted.Length - 16 - 32);

            byte[] iv = new byte[16];
            //Decrypt the Key
            byte[] key = DecryptBytes(masterKey, se1, se2);
            //Decrypt encrypted data using the AES256 key
            byte[] data = DecryptBytes(key, iv, se3);
            return data;
        }

        private byte[] GenerateRandomBytes(int i)
        {
            return CryptoHelper.h(i);
        }

        private byte[] Concat(byte[] a, byte[] b, byte[] c)
        {
            byte[] result = new byte[a.Length + b.Length + c.Length];
            Buffer.BlockCopy(a, 0, result, 0, a.Length);
            Buffer.BlockCopy(b, 0, result, a.Length, b.Length);
            Buffer.BlockCopy(c, 0, result, a.Length + b.Length, c.Length);

            return result;
        }

        private byte[] Slice(byte[] a, int b, int c)
        {
            byte[] result = new byte[c];
            Buffer.BlockCopy(a, b, result, 0, c);

            return result;
        }

        /// Encrypts the given data using the AES256 algorithm
        /// The AES256 key used for encrypting the data
        /// The actual data to encrypt
        private byte[] EncryptBytes(byte[] key, byte[] salt, byte[] data)
        {
            using (var symGen = CreateAlgorithm())
            using (var encryptor = symGen.CreateEncryptor(key, salt))
                return TransformBlocks(data, encryptor);
        }

        private byte[] DecryptBytes(byte[] key, byte[] salt, byte[] data)
        {
            using (var symGen = CreateAlgorithm())
            using (ICryptoTransform decryptor = symGen.CreateDecryptor(key, salt))
                return TransformBlocks(data, decryptor);
        }

        private SymmetricAlgorithm CreateAlgorithm()
        {
            SymmetricAlgorithm symGen = CryptoHelper.W("AES256");
            // CFB mode with Zeros padding, together with the trim in TransformBlocks, gives an
            // encrypted key of exactly 32 bytes, matching the fixed slice in Decrypt.
            symGen.Padding = PaddingMode.Zeros;
            symGen.Mode = CipherMode.CFB;
            return symGen;
        }

        private byte[] TransformBlocks(byte[] data, ICryptoTransform cryptTransform)
{
    // The output is sized to the input. The loop passes 32-byte chunks until at most 32 bytes
    // remain, so 70 bytes go as 32, 32 and a final 6. Only those final 6 bytes of the last result
    // are copied, so padding bytes never reach the output.
    byte[] ret = new byte[data.Length];
    int remainingDataLength = data.Length;
    int offset = 0;
    int retOffset = 0;
    int blockize = 32;
    while (remainingDataLength > blockize)
    {
        int length = cryptTransform.TransformBlock(data, offset, blockize, ret, retOffset);
        remainingDataLength -= blockize;
        offset += blockize;
        retOffset += length;
    }

    byte[] result = cryptTransform.TransformFinalBlock(data, offset, remainingDataLength);
    Buffer.BlockCopy(result, 0, ret, retOffset, remainingDataLength);
    return ret;
}
    }
}
