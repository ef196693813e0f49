/*
 * Derives key bytes from a password and salt with PBKDF2. Callers set the algorithm name,
 * password, salt, iteration count and key size in bits. DeriveKey passes the result of
 * CipherFactory.l on the name as the keyed hash, computes as many hash-length blocks as the key
 * needs, and keeps the leading bytes.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class Pbkdf2KeyDeriver {
        private string hashAlgorithmName = "HMACSHA1";
        private int iterations;
        private int keySize;
        private byte[] password = new byte[0];
        private byte[] salt = new byte[0];
        private byte[] derivedKey;
        private static byte[] Empty = new byte[0];

        public string GetHashAlgorithmName() {
            string result = hashAlgorithmName;
            return result;
        }

        public void SetHashAlgorithmName(string value) {
            hashAlgorithmName = value;
        }

        public byte[] GetPassword() {
            byte[] result = password;
            return result;
        }

        public void SetPassword(byte[] value) {
            password = value;
        }

        public byte[] GetSalt() {
            byte[] result = salt;
            return result;
        }

        public void SetSalt(byte[] value) {
            salt = value;
        }

        public int GetIterations() {
            int result = iterations;
            return result;
        }

        public void SetIterations(int value) {
            iterations = value;
        }

        public int GetKeySize() {
            int result = keySize;
            return result;
        }

        public void SetKeySize(int value) {
            keySize = value;
        }

        public byte[] DeriveKey() {
            byte[] result = Pbkdf2(CipherFactory.l(GetHashAlgorithmName()), GetPassword(), GetSalt(), GetIterations(), GetKeySize());
            return result;
        }

        /// <summary>
        /// keyLength arrives in bits and is divided by 8, so 256 gives 32 bytes.
        /// CipherFactory.G(hmac) / 8 is used as the block length; with 20-byte blocks a 32-byte key
        /// needs CeilDiv(32, 20) = 2 blocks, so 40 bytes are computed and 32 kept. A null password
        /// or salt is treated as empty.
        /// </summary>
        public byte[] Pbkdf2(System.Security.Cryptography.KeyedHashAlgorithm hmac, byte[] password, byte[] salt, int iterations, int keyLength) {
            keyLength /= 8;
            int hashLength = CipherFactory.G(hmac) / 8;
            derivedKey = new byte[keyLength];
            // Rejects lengths beyond 2^32 - 1 blocks, the most that the 32-bit block index can
            // number.
            if (keyLength > (Math.Pow(2, 32) - 1) * hashLength) {
                throw new CryptoException(200, "derived key too long");
            }
            if (password == null) {
                password = Empty;
            }
            if (salt == null) {
                salt = Empty;
            }
            int blockCount = CeilDiv(keyLength, hashLength);
            byte[] blocks = new byte[blockCount * hashLength];
            int offset;
            for (int block = 0; block < blockCount; block++) {
                offset = block * hashLength;
                ComputeBlock(hmac, password, salt, iterations, block, blocks, offset);
            }
            ArrayCopier.C(blocks, 0, derivedKey, 0, keyLength);
            byte[] result = derivedKey;
            return result;
        }

        /// <summary>
        /// Builds the salt followed by the block index plus one as four big-endian bytes, so the
        /// first block appends 00 00 00 01. Each iteration runs hmac over the previous u after
        /// hmac.Initialize and CipherFactory.r with the password, takes the next u from
        /// CipherFactory.e, and XORs it into block, which starts as all zeros.
        /// </summary>
        private static void ComputeBlock(System.Security.Cryptography.KeyedHashAlgorithm hmac, byte[] password, byte[] salt, int iterations, int blockIndex, byte[] output, int outputOffset) {
            blockIndex++;
            byte[] u = new byte[salt.Length + 4];
            ArrayCopier.C(salt, 0, u, 0, salt.Length);
            u[salt.Length] = (byte)((blockIndex & 0xff000000) >> 24);
            u[salt.Length + 1] = (byte)((blockIndex & 0xff0000) >> 16);
            u[salt.Length + 2] = (byte)((blockIndex & 0xff00) >> 8);
            u[salt.Length + 3] = (byte)(blockIndex & 0xff);
            byte[] block = new byte[CipherFactory.G(hmac) / 8];
            // With iterations of 0 or less the loop is skipped and the block stays all zeros.
            for (int iteration = 0; iteration < iterations; iteration++) {
                hmac.Initialize();
                CipherFactory.r(hmac, password);
                hmac.TransformFinalBlock(u, 0, u.Length);
                u = CipherFactory.e(hmac);
                XorInto(block, u);
            }

            ArrayCopier.C(block, 0, output, outputOffset, block.Length);
        }

        /// <summary>
        /// XORs source into target over target's length, so source must be at least as long.
        /// </summary>
        private static void XorInto(byte[] target, byte[] source) {
            for (int index = 0; index < target.Length; index++) {
                target[index] ^= source[index];
            }
        }

        /// <summary>
        /// Integer division rounded up for positive values: 32 / 20 gives 1, plus 1 for the
        /// remainder, so 2.
        /// </summary>
        private int CeilDiv(int value, int divisor) {
            int result = value / divisor + (value % divisor > 0 ? 1 : 0);
            return result;
        }
    }
}
