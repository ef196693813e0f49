/*
 * Combines ChaCha20 and Poly1305 into authenticated encryption over a key, nonce, additional data
 * and tag that Setup stores. The first Encrypt, Decrypt or Transform call derives the Poly1305 key
 * from the first keystream block, absorbs the additional data, and then processes the payload.
 * Encrypt and Decrypt can be called repeatedly to stream data, while Transform(data, offset,
 * length) processes a final slice, appends padding and the two length fields, and produces or
 * checks the tag. The state field tracks the phase: 0 before keying, 1 after the additional data,
 * 2 while payload streams; Transform returns it to 0.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class ChaCha20Poly1305Engine {
        // State.
        private ChaCha20Cipher chacha20 = new ChaCha20Cipher();
        private Poly1305Mac poly1305 = new Poly1305Mac();
        /// <summary>
        /// Checked by Core: any value other than 2 makes the next call re-derive the MAC key and
        /// re-absorb the additional data.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Payload bytes processed since keying; used for the final padding and the second length
        /// field.
        /// </summary>
        private long dataLength = 0;

        // Parameters.
        private bool encryptionMode = true;
        /// <summary>
        /// On encryption this receives the computed tag; on decryption it holds the expected tag
        /// that Transform compares.
        /// </summary>
        private byte[] tag = new byte[16];

        /// <summary>
        /// Tag length in bits; tagLength / 8 bytes are copied out on encryption, so 128 gives 16.
        /// </summary>
        private int tagLength = 128;
        private byte[] key = null;
        private byte[] nonce = null;
        private byte[] additionalData = null;
        private long counter = 0;

        private bool allowUnauthenticatedData = false;


        public ChaCha20Poly1305Engine() {
            Reset();
        }

        /// <summary>
        /// Returns every parameter to its default, so Setup must run again before any processing;
        /// the return value is always 0.
        /// </summary>
        public int Reset() {
            chacha20.Reset();
            poly1305.Reset();

            this.state = 0;
            dataLength = 0;

            this.encryptionMode = true;
            this.tag = new byte[16];

            this.tagLength = 128;
            this.key = null;
            this.nonce = null;
            this.additionalData = null;
            this.counter = 0;

            this.allowUnauthenticatedData = false;

            return 0;
        }

        /// <summary>
        /// Retrieve the authentication tag.
        /// </summary>
        public byte[] GetTag() {
            byte[] result = this.tag;
            return result;
        }

        /// <summary>
        /// Specify the authentication tag
        /// </summary>
        public void SetTag(byte[] tag) {
            this.tag = tag;
        }

        /// <summary>
        /// Specify whether the padding of the additional data and the length block are omitted.
        /// </summary>
        public void SetOmitPadding(bool value) {
            this.allowUnauthenticatedData = value;
        }

        /// <summary>
        /// Initializes the encryption or the decryption.
        /// </summary>
        public void Setup(byte[] key, byte[] nonce, byte[] aad, byte[] tag, int tLen, long counter, bool encryptionMode) {
            this.key = key;
            this.nonce = nonce;
            this.additionalData = aad;
            this.tag = tag;
            this.tagLength = tLen;
            this.counter = counter;
            this.encryptionMode = encryptionMode;

            // Only the MAC is cleared here; ChaCha20 is keyed from these stored values when Core
            // next finds state other than 2.
            this.poly1305.Restart();
        }

        /// <summary>
        /// Prepares a new message under the stored key and counter. Cipher and MAC are cleared and
        /// state is set to 0, so the next Core call re-keys with the new nonce.
        /// </summary>
        public void Prepare(byte[] nonce, byte[] aad, byte[] tag, int tLen) {
            this.nonce = nonce;
            this.additionalData = aad;
            this.tag = tag;
            this.tagLength = tLen;

            chacha20.Reset();
            poly1305.Reset();
            dataLength = 0;
            this.state = 0;
        }

        /// <summary>
        /// Runs Core in encrypt mode and records the mode, so a later Transform(data, offset,
        /// length) finalizes as encryption. The array is modified in place and also returned.
        /// </summary>
        public byte[] Encrypt(byte[] data) {
            data = Core(data, true);
            encryptionMode = true;
            byte[] result = data;
            return result;
        }

        /// <summary>
        /// Poly1305 sees each ciphertext chunk before it is decrypted in place.
        /// </summary>
        public byte[] Decrypt(byte[] data) {
            data = Core(data, false);
            encryptionMode = false;

            byte[] result = data;
            return result;
        }

        /// <summary>
        /// Finalizes with the stored tag and with the mode last set by Setup, Encrypt or Decrypt.
        /// </summary>
        public byte[] Transform(byte[] data, int offset, int length) {
            byte[] result = Transform(data, offset, length, this.tag, this.encryptionMode);
            return result;
        }

        /// <summary>
        /// Encrypts 64 zero bytes to obtain the first keystream block, and poly1305.SetKey reads
        /// its first 32 bytes. Because this consumes a whole block, payload encryption starts at
        /// the next counter value.
        /// </summary>
        private void InitCipher(byte[] key, byte[] nonce, long counter) {
            byte[] subkey = new byte[64];

            chacha20.Initialize(key, nonce, counter);
            chacha20.Transform(subkey);

            poly1305.SetKey(subkey);

            state = 0;
        }

        /// <summary>
        /// Transform the aad
        /// </summary>
        /// <param name="aad"></param>
        private void Transform(byte[] aad) {
            // Pads the additional data to a 16-byte boundary with zeros. For example, 20 bytes get
            // 12 zero bytes, while 0 or 32 bytes get none.
            int i = aad.Length % 16;
            poly1305.Update(aad, 0, aad.Length); // for AEAD construction.

            if (i > 0 && !allowUnauthenticatedData) {
                byte[] fill = new byte[16 - i];
                poly1305.Update(fill, 0, fill.Length);
            }

            state = 1;
        }

        /// <summary>
        /// Keys the cipher and absorbs the additional data only when not already streaming, so a
        /// run of Encrypt calls shares one keystream and one MAC. A null data argument becomes an
        /// empty array.
        /// </summary>
        private byte[] Core(byte[] data, bool encryption) {
            // Initialize the cipher if not yet initialized
            if (!(this.state == 2)) {
                dataLength = 0;
                InitCipher(this.key, this.nonce, this.counter);
                Transform(this.additionalData);
            }

            if (this.state == 1) {
                state = 2; // AAD updating is not allowed.
            }

            // Encrypt or decrypt the data.
            if (!(this.state == 2)) {
                throw new CryptographicException("Invalid arguments.");
            }

            if (data == null) {
                data = new byte[0];
            }

            dataLength += data.Length;
            // Poly1305 always authenticates ciphertext: after the XOR when encrypting, and before
            // it when decrypting.
            if (encryption) {
                chacha20.Transform(data);
                poly1305.Update(data, 0, data.Length);
            }
            else {
                poly1305.Update(data, 0, data.Length);
                chacha20.Transform(data);
            }

            // returns data.
            return data;
        }

        /// <summary>
        /// Copies the slice so the caller's array is left as it was, runs it through Core, then
        /// completes the MAC. Example: with 5 bytes of additional data and 20 of payload, 12 zero
        /// bytes follow the payload, then the little-endian lengths 5 and 20.
        /// </summary>
        private byte[] Transform(byte[] data, int offset, int length, byte[] authTag, bool encryption) {
            byte[] result = null;

            if (offset + length > data.Length) {
                throw new Exception("Offset and length combination goes beyond bounds of array.");
            }

            byte[] toBeProcessed = new byte[length];
            Array.Copy(data, offset, toBeProcessed, 0, length);
            result = Core(toBeProcessed, encryption);

            if (!(state == 2)) {
                throw new CryptographicException("Invalid arguments");
            }

            if (!allowUnauthenticatedData) {
                // Finalize the authentication tag
                byte[] lengthsBlock = new byte[8];
                // Despite the name, this is the number of bytes in the last partial 16-byte block.
                int paddedDataLength = (int)(this.dataLength % 16);

                if (paddedDataLength > 0) {
                    byte[] onesToFillBlock = new byte[16 - paddedDataLength];
                    poly1305.Update(onesToFillBlock, 0, onesToFillBlock.Length);
                }

                AddLength(lengthsBlock, (ulong)this.additionalData.Length);
                poly1305.Update(lengthsBlock, 0, lengthsBlock.Length);
                AddLength(lengthsBlock, (ulong)dataLength);
                poly1305.Update(lengthsBlock, 0, lengthsBlock.Length);
            }

            poly1305.Finish();

            // A null tag gets a fresh array of tagLength / 8 bytes before the copy.
            if (encryption) {
                if (tag == null) {
                    tag = new byte[tagLength / 8];
                }

                Array.Copy(poly1305.GetTag(), 0, tag, 0, tagLength / 8);
            }
            else {
                // A missing or empty expected tag fails before any comparison. A false result from
                // StringHelper.F on the expected and computed tags raises CryptoException 2001.
                if (authTag == null || authTag.Length == 0) {
                    throw new CryptographicException("tag not exists.");
                }

                if (!StringHelper.F(authTag, poly1305.GetTag())) {
                    throw new CryptoException(2001, "Failed to decrypt: invalid cipher/tag.");
                }
            }

            // Returns to phase 0, so the next call re-derives the MAC key from the start of the
            // keystream.
            state = 0;

            return result;
        }

        /// <summary>
        /// Writes num as eight little-endian bytes: the low 32 bits into bytes 0–3 and the high 32
        /// bits into bytes 4–7. Example: 300 (0x12C) becomes 2C 01 00 00 00 00 00 00.
        /// </summary>
        private static void AddLength(byte[] buffer, ulong num) {
            int numHi = (int)(num >> 32);
            if (buffer == null || buffer.Length < 8) {
                buffer = new byte[8];
            }

            for (int i = 0; i < 4; i++) {
                buffer[i] = (byte)(num >> 8 * i);
            }

            for (int i = 0; i < 4; i++) {
                buffer[4 + i] = (byte)(numHi >> 8 * i);
            }
        }
    }
}
