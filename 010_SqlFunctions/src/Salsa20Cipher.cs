/*
 * Produces Salsa20 or XSalsa20 keystream and XORs it into byte arrays in place. Initialize checks
 * the key and IV sizes and lays out the 16-word state, first deriving a subkey for the extended
 * variant. Process then generates 64-byte blocks with Block on demand and keeps the offset within
 * the current block in position, so consecutive calls continue one stream. The round count given
 * to Initialize is used for every keystream block.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    /// <summary>
    /// Salsa20 and XSalsa20 stream cipher.
    /// </summary>
    internal sealed class Salsa20Cipher {
        /// <summary>
        /// Constants sit in words 0, 5, 10 and 15, the key in 1–4 and 11–14, and the IV in 6–7. The
        /// 64-bit block counter is in words 8 (low) and 9 (high).
        /// </summary>
        private uint[] state = new uint[StateWords];
        private uint[] workingState = new uint[StateWords];

        /// <summary>
        /// 64 bytes of keystream from the latest block.
        /// </summary>
        private byte[] keystream = new byte[StateWords * 4];
        /// <summary>
        /// Offset within keystream, 0–63, carried between calls.
        /// </summary>
        private int position = 0;
        private int rounds = DefaultRounds;
        private int variant = XSalsa20Variant;

        public Salsa20Cipher() {
        }

        /// <summary>
        /// The state array starts zeroed, so Initialize is needed before Process. The variant is
        /// Salsa20Variant (0) or XSalsa20Variant (1).
        /// </summary>
        public void Initialize(byte[] key, byte[] iv, ulong counter, int rounds, int variant) {
            LoadState(state, key, iv, counter, variant);
            this.variant = variant;
            this.rounds = rounds;
        }

        public void Process(byte[] data) {
            EncryptBytes(data, state, workingState, keystream, position, rounds);
            position += data.Length;
            // & 63 gives the same 0–63 range as % 64 for a non-negative sum.
            position &= 63;
        }

        public void Transform(byte[] data) {
            Process(data);
        }

        /// <summary>
        /// Each pass runs a column round and then a row round, so rounds = 20 gives 10 passes, and
        /// an odd count such as 7 still runs 4 passes (7, 5, 3, 1). Each line adds two words,
        /// rotates by 7, 9, 13 or 18, and XORs the result into a third. Finally the input is added
        /// back and the words are written little-endian as 64 bytes.
        /// </summary>
        private static void Block(int rounds, uint[] input, uint[] x, byte[] output) {
            Array.Copy(input, 0, x, 0, StateWords);

            for (int round = rounds; round > 0; round -= 2) {
                x[4] ^= RotateLeft(x[0] + x[12], 7);
                x[8] ^= RotateLeft(x[4] + x[0], 9);
                x[12] ^= RotateLeft(x[8] + x[4], 13);
                x[0] ^= RotateLeft(x[12] + x[8], 18);

                x[9] ^= RotateLeft(x[5] + x[1], 7);
                x[13] ^= RotateLeft(x[9] + x[5], 9);
                x[1] ^= RotateLeft(x[13] + x[9], 13);
                x[5] ^= RotateLeft(x[1] + x[13], 18);

                x[14] ^= RotateLeft(x[10] + x[6], 7);
                x[2] ^= RotateLeft(x[14] + x[10], 9);
                x[6] ^= RotateLeft(x[2] + x[14], 13);
                x[10] ^= RotateLeft(x[6] + x[2], 18);

                x[3] ^= RotateLeft(x[15] + x[11], 7);
                x[7] ^= RotateLeft(x[3] + x[15], 9);
                x[11] ^= RotateLeft(x[7] + x[3], 13);
                x[15] ^= RotateLeft(x[11] + x[7], 18);

                x[1] ^= RotateLeft(x[0] + x[3], 7);
                x[2] ^= RotateLeft(x[1] + x[0], 9);
                x[3] ^= RotateLeft(x[2] + x[1], 13);
                x[0] ^= RotateLeft(x[3] + x[2], 18);

                x[6] ^= RotateLeft(x[5] + x[4], 7);
                x[7] ^= RotateLeft(x[6] + x[5], 9);
                x[4] ^= RotateLeft(x[7] + x[6], 13);
                x[5] ^= RotateLeft(x[4] + x[7], 18);

                x[11] ^= RotateLeft(x[10] + x[9], 7);
                x[8] ^= RotateLeft(x[11] + x[10], 9);
                x[9] ^= RotateLeft(x[8] + x[11], 13);
                x[10] ^= RotateLeft(x[9] + x[8], 18);

                x[12] ^= RotateLeft(x[15] + x[14], 7);
                x[13] ^= RotateLeft(x[12] + x[15], 9);
                x[14] ^= RotateLeft(x[13] + x[12], 13);
                x[15] ^= RotateLeft(x[14] + x[13], 18);
            }

            for (int index = 0; index < StateWords; index++) {
                x[index] += input[index];
                WriteUInt32(x[index], output, index * 4);
            }
        }

        /// <summary>
        /// Salsa20 accepts a 16- or 32-byte key and an 8-byte IV, while XSalsa20 requires a 32-byte
        /// key and a 24-byte IV; other sizes throw CryptographicException.
        /// </summary>
        private static void LoadState(uint[] state, byte[] key, byte[] iv, ulong counter, int variant) {
            var extended = variant == XSalsa20Variant;

            if(!extended && key.Length != 32 && key.Length != 16) {
                throw new CryptographicException("salsa20 requires a 128 or 256 bit key");
            }

            if (extended && key.Length != 32) {
                throw new CryptographicException("xsalsa20 requires a 256 bit key");
            }

            if(!extended && iv.Length != 8) {
                throw new CryptographicException("salsa20 requires exactly 64 bit iv");
            }

            if(extended && iv.Length != 24) {
                throw new CryptographicException("xsalsa20 requires exactly 192 bit iv");
            }

            // index * 5 places the four constants on the diagonal, in words 0, 5, 10 and 15. A
            // 16-byte key uses Tau and fills both key halves from the same bytes.
            bool shortKey = key.Length == 16;
            for (int index = 0; index < 4; index++) {
                state[index * 5] = (shortKey ? Tau[index] : Sigma[index]);
            }

            state[1] = ReadUInt32(key, 0);
            state[2] = ReadUInt32(key, 4);
            state[3] = ReadUInt32(key, 8);
            state[4] = ReadUInt32(key, 12);
            state[11] = ReadUInt32(key, shortKey ? 0 : 16);
            state[12] = ReadUInt32(key, shortKey ? 4 : 20);
            state[13] = ReadUInt32(key, shortKey ? 8 : 24);
            state[14] = ReadUInt32(key, shortKey ? 12 : 28);
            state[6] = ReadUInt32(iv, 0);
            state[7] = ReadUInt32(iv, 4);
            state[8] = (uint)counter;
            state[9] = (uint)(counter >> 32);

            if(!extended) {
                return;
            }

            // For XSalsa20 the first 16 IV bytes fill the IV and counter words, and one 20-round
            // block over that state derives the subkey.
            state[8] = ReadUInt32(iv, 8);
            state[9] = ReadUInt32(iv, 12);

            uint[] subkey = new uint[StateWords];
            Block(DefaultRounds, state, subkey, new byte[StateWords * 4]);
            // Block added the input words back in, so subtracting them leaves the raw permuted
            // words 0, 5, 10, 15 and 6–9, which become the new key in words 1–4 and 11–14.
            state[1] = subkey[0] - state[0];
            state[2] = subkey[5] - state[5];
            state[3] = subkey[10] - state[10];
            state[4] = subkey[15] - state[15];
            state[11] = subkey[6] - state[6];
            state[12] = subkey[7] - state[7];
            state[13] = subkey[8] - state[8];
            state[14] = subkey[9] - state[9];
            // The last 8 IV bytes and the counter then complete an ordinary Salsa20 state.
            state[6] = ReadUInt32(iv, 16);
            state[7] = ReadUInt32(iv, 20);
            state[8] = (uint)counter;
            state[9] = (uint)(counter >> 32);
        }

        /// <summary>
        /// A new block is computed at each 64-byte boundary, and then the counter advances.
        /// Example: position 62 with 4 bytes uses keystream bytes 62–63, then a new block for bytes
        /// 0–1.
        /// </summary>
        internal static void EncryptBytes(byte[] data, uint[] state, uint[] workingState, byte[] keystream, int position, int rounds) {
            for (int index = 0; index < data.Length; index++) {
                int offset = (index + position) % 64;
                if (offset == 0) {
                    Block(rounds, state, workingState, keystream);
                    IncrementCounter(state);
                }

                data[index] = (byte)(keystream[offset] ^ data[index]);
            }
        }

        private static uint ReadUInt32(byte[] buffer, int offset) {
            uint value = buffer[offset] & 0xFFu | (uint)buffer[offset + 1] << 8 & 0xFF00u | (uint)buffer[offset + 2] << 16 & 0xFF0000u | (uint)buffer[offset + 3] << 24 & 0xFF000000u;
            return value;
        }

        private static void WriteUInt32(uint value, byte[] buffer, int offset) {
            buffer[offset++] = unchecked((byte)value);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset] = (byte)(value >> 24);
        }

        private static uint RotateLeft(uint value, int bits) {
            // C# uses only the low five bits of a uint shift count, so -bits shifts right by 32 -
            // bits, for example 25 for bits = 7.
            uint result = value << bits | value >> -bits;
            return result;
        }

        /// <summary>
        /// Treats words 8 and 9 as one 64-bit counter: when word 8 wraps to 0, the carry goes into
        /// word 9.
        /// </summary>
        private static void IncrementCounter(uint[] state) {
            if (++state[8] == 0) {
                ++state[9];
            }
        }

        public static int DefaultRounds = 20;
        public static int StateWords = 16;
        public static int Salsa20Variant = 0;
        public static int XSalsa20Variant = 1;
        /// <summary>
        /// Constants for 32-byte keys; Tau differs from Sigma in two words and is used for 16-byte
        /// keys.
        /// </summary>
        private static uint[] Sigma = { 0x61707865, 0x3320646e, 0x79622d32, 0x6b206574 };
        private static uint[] Tau = { 0x61707865, 0x3120646e, 0x79622d36, 0x6b206574 };
    }
}
