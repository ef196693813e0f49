/*
 * Wraps a .NET hash algorithm chosen by a numeric code and exposes it as an incremental, reusable
 * hash. SetAlgorithm creates the instance, non-final ComputeHash calls feed it data, and a final
 * call returns the digest and reinitializes the instance for the next message. SetAlgorithm must
 * come first because the instance starts as null.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class HashProvider2 {
        private const int Sha1Algorithm = 0;
        private const int Sha256Algorithm = 2;
        private const int Sha384Algorithm = 3;
        private const int Sha512Algorithm = 4;
        private const int Md5Algorithm = 7;

        /// <summary>
        /// Replaces the current instance; codes other than 0, 2, 3, 4 and 7 raise CryptoException
        /// 202.
        /// </summary>
        public void SetAlgorithm(int value) {
            algorithm = value;
            CreateAlgorithm();
        }

        /// <summary>
        /// With isFinal false the bytes are absorbed and CryptoSettingsBase.L is returned instead
        /// of a digest. Any exception from either path is wrapped in a CryptoException.
        /// </summary>
        public byte[] ComputeHash(byte[] buffer, int offset, int count, bool isFinal) {
            byte[] result;
            try {
                if (!isFinal) {
                    UpdateBlock(buffer, offset, count);
                    result = CryptoSettingsBase.L;
                }
                else {
                    result = FinalBlock(buffer, offset, count);
                }
            }
            catch (Exception e) {
                CryptoException error = new CryptoException(e);
                throw error;
            }

            return result;
        }

        private void CreateAlgorithm() {
            try {
                switch (algorithm) {
                    case Md5Algorithm:
                        hash = MD5.Create();
                        break;
                    case Sha1Algorithm:
                        hash = SHA1.Create();
                        break;
                    case Sha256Algorithm:
                        hash = SHA256.Create();
                        break;
                    case Sha384Algorithm:
                        hash = SHA384.Create();
                        break;
                    case Sha512Algorithm:
                        hash = SHA512.Create();
                        break;
                    default:
                        throw new CryptoException(202, "Unsupported algorithm: " + algorithm);
                }
            }
            catch (CryptographicException) {
                // A CryptographicException from a factory method is reported as the same
                // unsupported-algorithm error, 202.
                throw new CryptoException(202, "Unsupported algorithm: " + algorithm);
            }
        }

        private void UpdateBlock(byte[] buffer, int offset, int count) {
            // The bytes copied to the output array are discarded; only the internal hash state
            // matters.
            hash.TransformBlock(buffer, offset, count, new byte[count], 0);
        }

        private byte[] FinalBlock(byte[] buffer, int offset, int count) {
            hash.TransformFinalBlock(buffer, offset, count);
            byte[] value = hash.Hash;
            // Resetting here lets the same instance hash the next message without another
            // SetAlgorithm call.
            hash.Initialize();
            byte[] result = value;
            return result;
        }

        public int GetHashSize() {
            // HashSize is in bits, for example 256 for SHA-256.
            int size = hash.HashSize;
            return size;
        }

        private int algorithm = Sha1Algorithm;
        private HashAlgorithm hash = null;
    }
}
