/*
 * Generates the ChaCha20 keystream and XORs it into byte arrays in place, so the same call both
 * encrypts and decrypts. Initialize builds the 16-word state from a 32-byte key, a nonce and a
 * starting block counter. Transform or Apply then pass that state, a scratch copy and a 64-byte
 * keystream buffer to EncryptBytes, which computes a new block with Block whenever the stream
 * reaches a 64-byte boundary. The position field carries the offset within the current block
 * across calls, so successive calls continue one stream rather than restarting it.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class ChaCha20Cipher {
        /// <summary>
        /// Input block: words 0–3 hold constants, 4–11 the key, and 12–15 the counter and nonce.
        /// Word 12 is advanced after each generated block.
        /// </summary>
        private uint[] state = new uint[16];
        /// <summary>
        /// Scratch array that Block permutes; it is overwritten on every block.
        /// </summary>
        private uint[] workingState = new uint[16];
        /// <summary>
        /// Holds the latest 64-byte block of keystream; when a call ends mid-block, the bytes from
        /// position onward are used by the next call.
        /// </summary>
        private byte[] keystream = new byte[64];
        /// <summary>
        /// Offset into keystream, 0–63, carried between calls; at 0 the next byte triggers a fresh
        /// block.
        /// </summary>
        private int position = 0;
        private ulong counter = 0;

        public ChaCha20Cipher() {
            Reset();
        }

        /// <summary>
        /// Clears state, scratch and keystream and returns position to 0, so no key material
        /// remains until Initialize loads a key.
        /// </summary>
        public void Reset() {
            for (int index = 0; index < 16; index++) {
                state[index] = workingState[index] = 0;
            }

            for (int index = 0; index < 64; index++) {
                keystream[index] = 0;
            }

            position = 0;
            counter = 0;
        }

        /// <summary>
        /// Position goes back to 0 so the first byte afterwards computes a new block from the fresh
        /// state instead of reusing earlier keystream bytes.
        /// </summary>
        public void Initialize(byte[] key, byte[] nonce, long initialCounter) {
            LoadState(state, key, nonce, initialCounter);
            position = 0;
        }

        /// <summary>
        /// XORs data in place. Example: 70 bytes from position 0 use one full block and 6 bytes of
        /// a second, leaving position at 70 % 64 = 6, so the next call starts at byte 6 of that
        /// second block.
        /// </summary>
        public void Transform(byte[] data) {
            EncryptBytes(data, state, workingState, keystream, position);
            position += data.Length;
            position %= 64;
        }

        /// <summary>
        /// Same operation as Transform, sharing the same position and keystream.
        /// </summary>
        public void Apply(byte[] data) {
            EncryptBytes(data, state, workingState, keystream, position);
            position += data.Length;
            position %= 64;
        }

        /// <summary>
        /// Runs rounds / 2 double rounds on a copy of input held in x: four column quarter-rounds,
        /// then four diagonal quarter-rounds, each an add, XOR and rotate by 16, 12, 8 and 7. The
        /// final loop adds the original input word by word and writes the 16 sums little-endian,
        /// giving 64 bytes.
        /// </summary>
        private static void Block(int rounds, uint[] input, uint[] x, byte[] output) {
            Array.Copy(input, 0, x, 0, 16);
            for (int round = rounds; round > 0; round -= 2) {
                x[0] += x[4];
                x[12] = RotateLeft((x[12] ^ x[0]), 16);
                x[8] += x[12];
                x[4] = RotateLeft((x[4] ^ x[8]), 12);
                x[0] += x[4];
                x[12] = RotateLeft((x[12] ^ x[0]), 8);
                x[8] += x[12];
                x[4] = RotateLeft((x[4] ^ x[8]), 7);
                x[1] += x[5];
                x[13] = RotateLeft((x[13] ^ x[1]), 16);
                x[9] += x[13];
                x[5] = RotateLeft((x[5] ^ x[9]), 12);
                x[1] += x[5];
                x[13] = RotateLeft((x[13] ^ x[1]), 8);
                x[9] += x[13];
                x[5] = RotateLeft((x[5] ^ x[9]), 7);
                x[2] += x[6];
                x[14] = RotateLeft((x[14] ^ x[2]), 16);
                x[10] += x[14];
                x[6] = RotateLeft((x[6] ^ x[10]), 12);
                x[2] += x[6];
                x[14] = RotateLeft((x[14] ^ x[2]), 8);
                x[10] += x[14];
                x[6] = RotateLeft((x[6] ^ x[10]), 7);
                x[3] += x[7];
                x[15] = RotateLeft((x[15] ^ x[3]), 16);
                x[11] += x[15];
                x[7] = RotateLeft((x[7] ^ x[11]), 12);
                x[3] += x[7];
                x[15] = RotateLeft((x[15] ^ x[3]), 8);
                x[11] += x[15];
                x[7] = RotateLeft((x[7] ^ x[11]), 7);
                x[0] += x[5];
                x[15] = RotateLeft((x[15] ^ x[0]), 16);
                x[10] += x[15];
                x[5] = RotateLeft((x[5] ^ x[10]), 12);
                x[0] += x[5];
                x[15] = RotateLeft((x[15] ^ x[0]), 8);
                x[10] += x[15];
                x[5] = RotateLeft((x[5] ^ x[10]), 7);
                x[1] += x[6];
                x[12] = RotateLeft((x[12] ^ x[1]), 16);
                x[11] += x[12];
                x[6] = RotateLeft((x[6] ^ x[11]), 12);
                x[1] += x[6];
                x[12] = RotateLeft((x[12] ^ x[1]), 8);
                x[11] += x[12];
                x[6] = RotateLeft((x[6] ^ x[11]), 7);
                x[2] += x[7];
                x[13] = RotateLeft((x[13] ^ x[2]), 16);
                x[8] += x[13];
                x[7] = RotateLeft((x[7] ^ x[8]), 12);
                x[2] += x[7];
                x[13] = RotateLeft((x[13] ^ x[2]), 8);
                x[8] += x[13];
                x[7] = RotateLeft((x[7] ^ x[8]), 7);
                x[3] += x[4];
                x[14] = RotateLeft((x[14] ^ x[3]), 16);
                x[9] += x[14];
                x[4] = RotateLeft((x[4] ^ x[9]), 12);
                x[3] += x[4];
                x[14] = RotateLeft((x[14] ^ x[3]), 8);
                x[9] += x[14];
                x[4] = RotateLeft((x[4] ^ x[9]), 7);
            }

            for (int index = 0; index < 16; index++) {
                WriteUInt32(x[index] + input[index], output, index * 4);
            }
        }

        /// <summary>
        /// Reads four bytes little-endian, with the byte at offset as the lowest.
        /// </summary>
        private static uint ReadUInt32(byte[] buffer, int offset) {
            uint value = buffer[offset] & 0xFFu | (uint)buffer[offset + 1] << 8 & 0xFF00u | (uint)buffer[offset + 2] << 16 & 0xFF0000u | (uint)buffer[offset + 3] << 24 & 0xFF000000u;
            return value;
        }

        /// <summary>
        /// Writes value little-endian into four bytes starting at offset.
        /// </summary>
        public static void WriteUInt32(uint value, byte[] buffer, int offset) {
            buffer[offset++] = unchecked((byte)value);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 24);
        }

        private static uint RotateLeft(uint value, int bits) {
            // C# masks a uint shift count to its low five bits, so -bits acts as 32 - bits; for
            // bits = 7 the right shift is 25.
            uint result = value << bits | value >> -bits;
            return result;
        }

        /// <summary>
        /// Fills words 0–3 with Sigma and words 4–11 from the first 32 bytes of key. A 12-byte
        /// nonce fills words 13–15, and word 12 gets the low 32 bits of counter. An 8-byte nonce
        /// fills words 14–15, word 12 gets the counter's high half and word 13 its low half.
        /// </summary>
        public static void LoadState(uint[] state, byte[] key, byte[] nonce, long counter) {
            Array.Copy(Sigma, 0, state, 0, 4);
            state[4] = ReadUInt32(key, 0);
            state[5] = ReadUInt32(key, 4);
            state[6] = ReadUInt32(key, 8);
            state[7] = ReadUInt32(key, 12);
            state[8] = ReadUInt32(key, 16);
            state[9] = ReadUInt32(key, 20);
            state[10] = ReadUInt32(key, 24);
            state[11] = ReadUInt32(key, 28);
            if (nonce.Length == 12) {
                state[12] = (uint)counter;
                state[13] = ReadUInt32(nonce, 0);
                state[14] = ReadUInt32(nonce, 4);
                state[15] = ReadUInt32(nonce, 8);
            }
            else if (nonce.Length == 8) {
                state[12] = (uint)((ulong)counter >> 32);
                state[13] = (uint)counter;
                state[14] = ReadUInt32(nonce, 0);
                state[15] = ReadUInt32(nonce, 4);
            }
        }

        /// <summary>
        /// Each byte's offset in the block is (index + position) % 64; reaching 0 computes a new
        /// block from state and then advances word 12. Example: position 60 with 10 bytes uses
        /// keystream bytes 60–63 of the current block, then a new block for bytes 0–5.
        /// </summary>
        internal static void EncryptBytes(byte[] data, uint[] state, uint[] workingState, byte[] keystream, int position) {
            int offset;
            for (int index = 0; index < data.Length; index++) {
                offset = (index + position) % 64;
                if (offset == 0) {
                    Block(20, state, workingState, keystream);
                    // When word 12 wraps from 0xFFFFFFFF to 0, the call throws before XORing the
                    // byte at this offset, so earlier bytes of data are already transformed.
                    if (++state[12] == 0)
                        throw new CryptographicException("The ChaCha counter overflow.");
                }

                data[index] = (byte)(keystream[offset] ^ data[index]);
            }
        }

        /// <summary>
        /// The four constant words that LoadState copies into state words 0–3.
        /// </summary>
        private static uint[] Sigma = { 0x61707865, 0x3320646e, 0x79622d32, 0x6b206574 };
    }
}
