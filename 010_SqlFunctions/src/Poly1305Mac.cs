/*
 * Computes a Poly1305 authenticator over a byte stream using 32-bit words. SetKey splits a 32-byte
 * key into the multiplier r, which is clamped, and the final addend s. Update absorbs data in
 * 16-byte blocks and holds any tail in a buffer across calls. Finish pads the tail, reduces the
 * accumulator modulo 2^130 - 5, adds s, and stores the 16-byte tag that GetTag returns. Reset
 * clears all of this, so a key must be set again before reuse.
 */
using System;

namespace SqlFunctions {
    /// <summary>
    /// Implements the Poly1305 message authentication code.
    ///
    /// This implementation is built to be fast on both 32- and 64-bit machines.
    /// </summary>
    internal sealed class Poly1305Mac {
        /// <summary>
        /// Second half of the key, added to the fully reduced accumulator modulo 2^128 in
        /// FinishCore.
        /// </summary>
        private uint[] s = new uint[4];
        /// <summary>
        /// Clamped multiplier, stored as four little-endian words.
        /// </summary>
        private uint[] r = new uint[4];
        /// <summary>
        /// Accumulator in base 2^32: words 0–3 hold the low 128 bits and word 4 the bits from 2^128
        /// up, kept small by the partial reduction in ProcessBlocks.
        /// </summary>
        private uint[] h = new uint[5];
        /// <summary>
        /// Bytes waiting in buffer, 0–15, because they do not yet make a full block.
        /// </summary>
        private int bufferedLength = 0;
        private byte[] buffer = new byte[16];
        /// <summary>
        /// Empty until Finish computes the tag.
        /// </summary>
        private byte[] tag = new byte[0];

        public Poly1305Mac() {
            Reset();
        }

        public void Reset() {
            bufferedLength = 0;

            for (int index = 0; index < 16; index++) {
                buffer[index] = 0;
            }

            for (int index = 0; index < 4; index++) {
                s[index] = r[index] = 0;
            }

            for (int index = 0; index < 5; index++) {
                h[index] = 0;
            }

            tag = new byte[0];
        }

        public void Restart() {
            Reset();
        }

        /// <summary>
        /// Bytes 0–15 become r and bytes 16–31 become s, so key needs at least 32 bytes; the return
        /// value is always 0.
        /// </summary>
        public int SetKey(byte[] key) {
            ReadWords(key, 0, 16, r);
            ReadWords(key, 16, 16, s);
            ClampKey();

            int result = 0;
            return result;
        }

        public void Update(byte[] data, int offset, int length) {
            UpdateCore(data, offset, length, this);
        }

        public void Finish() {
            tag = FinishCore(this);
        }

        public byte[] GetTag() {
            byte[] result = tag;
            return result;
        }

        /// <summary>
        /// Tops up a partial buffer first, then processes whole blocks straight from data and keeps
        /// the rest. Example: with 10 bytes buffered and 20 arriving, 6 complete the buffer, which
        /// is processed, and the remaining 14 are buffered, leaving bufferedLength at 14.
        /// </summary>
        private void UpdateCore(byte[] data, int offset, int length, Poly1305Mac mac) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            if (length == 0) {
                return;
            }

            if (mac.bufferedLength > 0) {
                int missing = 16 - mac.bufferedLength;
                if (length >= missing) {
                    Array.Copy(data, offset, mac.buffer, mac.bufferedLength, missing);
                    ProcessBlocks(mac.buffer, 16, 0, 1, mac);
                    offset += missing;
                    length -= missing;
                }
                else {
                    Array.Copy(data, offset, mac.buffer, mac.bufferedLength, length);
                    mac.bufferedLength += length;
                    return;
                }
            }

            // Rounds length down to whole blocks; the remainder bytes wait for the next call or
            // for Finish.
            int remainder = length % 16;
            length -= remainder;
            if (length >= 16) {
                ProcessBlocks(data, length, offset, 1, mac);
                offset += length;
            }

            if (remainder > 0) {
                Array.Copy(data, offset, mac.buffer, 0, remainder);
            }

            mac.bufferedLength = remainder;
        }

        /// <summary>
        /// Processes any buffered tail, then fully reduces h and adds s to form the tag.
        /// </summary>
        private byte[] FinishCore(Poly1305Mac mac) {
            uint[] reduced = new uint[5];
            uint mask;
            ulong carry;

            if (mac.bufferedLength > 0) {
                // The tail is padded with a single 1 byte and then zeros, and processed with hibit
                // 0 because that 1 byte replaces the 2^128 bit added to full blocks. Example: 3
                // tail bytes become bytes 0–2, then 01, then 12 zeros.
                mac.buffer[mac.bufferedLength++] = 1;
                for (int index = mac.bufferedLength; index < 16; index++) {
                    mac.buffer[index] = 0;
                }

                ProcessBlocks(mac.buffer, 16, 0, 0, mac);
            }

            // Computes h + 5 with carries. If that sum reaches 2^130, h is at least 2^130 - 5, and
            // the low 130 bits of the sum are h reduced once.
            reduced[0] = (uint)(carry = (mac.h[0] & 0xFFFFFFFFul) + 5ul);
            reduced[1] = (uint)(carry = (mac.h[1] & 0xFFFFFFFFul) + (carry >> 32));
            reduced[2] = (uint)(carry = (mac.h[2] & 0xFFFFFFFFul) + (carry >> 32));
            reduced[3] = (uint)(carry = (mac.h[3] & 0xFFFFFFFFul) + (carry >> 32));
            reduced[4] = mac.h[4] + (uint)(carry >> 32);

            // reduced[4] >> 2 is bit 130 of h + 5. When it is 1, mask is all ones and the low 128
            // bits of h + 5 replace h; when it is 0, mask is zero and h is kept. Example:
            // reduced[4] of 4 gives mask 0xFFFFFFFF, and 3 gives 0. Selecting by mask avoids a
            // branch.
            mask = 0u - (reduced[4] >> 2);
            reduced[0] &= mask;
            reduced[1] &= mask;
            reduced[2] &= mask;
            reduced[3] &= mask;

            mask = ~mask;
            mac.h[0] = ((mac.h[0] & mask) | reduced[0]);
            mac.h[1] = ((mac.h[1] & mask) | reduced[1]);
            mac.h[2] = ((mac.h[2] & mask) | reduced[2]);
            mac.h[3] = ((mac.h[3] & mask) | reduced[3]);

            // Adds s across words 0–3 with carry. The carry out of word 3 is dropped, so the
            // result is modulo 2^128, and ToBytes writes it little-endian.
            mac.h[0] = (uint)(carry = (mac.h[0] & 0xFFFFFFFFul) + (mac.s[0] & 0xFFFFFFFFul));
            mac.h[1] = (uint)(carry = (mac.h[1] & 0xFFFFFFFFul) + (carry >> 32) + (mac.s[1] & 0xFFFFFFFFul));
            mac.h[2] = (uint)(carry = (mac.h[2] & 0xFFFFFFFFul) + (carry >> 32) + (mac.s[2] & 0xFFFFFFFFul));
            mac.h[3] = (uint)(carry = (mac.h[3] & 0xFFFFFFFFul) + (carry >> 32) + (mac.s[3] & 0xFFFFFFFFul));

            mac.tag = ToBytes(mac.h);
            byte[] result = mac.tag;
            return result;
        }

        private byte[] ToBytes(uint[] words) {
            byte[] output = new byte[16];

            uint word = 0;

            uint index = 0;
            while (index < (16)) {
                output[index++] = (byte)(words[word] & (0xFF));
                output[index++] = (byte)((words[word] >> 8) & (0xFF));
                output[index++] = (byte)((words[word] >> 16) & (0xFF));
                output[index++] = (byte)((words[word] >> 24) & (0xFF));
                word++;
            }

            byte[] result;
            result = output;
            return result;
        }

        /// <summary>
        /// Reads length bytes from offset as little-endian words into words; length must be a
        /// multiple of 4.
        /// </summary>
        private void ReadWords(byte[] data, int offset, int length, uint[] words) {
            length += offset;
            int word = 0;
            for (int index = offset; index < length;) {
                words[word] = ((uint)(data[index++] & 0xff | data[index++] << 8 & 0xff00 | data[index++] << 16 & 0xff0000) | (uint)data[index++] << 24 & 0xff000000);
                word++;
            }
        }

        /// <summary>
        /// Clears the top four bits of every word and the low two bits of words 1–3. The cleared
        /// low bits let ProcessBlocks use r[i] + (r[i] &gt;&gt; 2), which then equals exactly 5 *
        /// r[i] / 4.
        /// </summary>
        private void ClampKey() {
            r[0] &= 0x0fffffff;
            r[1] &= 0x0ffffffc;
            r[2] &= 0x0ffffffc;
            r[3] &= 0x0ffffffc;
        }

        /// <summary>
        /// Process the input data.
        /// </summary>
        /// <param name="data">Input data.</param>
        /// <param name="length">The length of the input data.</param>
        /// <param name="offset">The index of the input data.</param>
        /// <param name="hibit">1 for full blocks, 0 for the padded final block.</param>
        /// <param name="mac">The authenticator whose state is updated.</param>
        private void ProcessBlocks(byte[] data, int length, int offset, uint hibit, Poly1305Mac mac) {
            // Products whose weight reaches 2^128 wrap modulo 2^130 - 5: 2^128 is 2^130 / 4, which
            // is congruent to 5 / 4. Since r[1..3] are multiples of 4, s1–s3 are those words times
            // 5/4 with no rounding; for example, r[1] = 0x0ffffffc gives 0x0ffffffc + 0x03ffffff.
            uint s1 = mac.r[1] + (mac.r[1] >> 2);
            uint s2 = mac.r[2] + (mac.r[2] >> 2);
            uint s3 = mac.r[3] + (mac.r[3] >> 2);

            while (length >= 16) {
                // Adds the next 16-byte block, read as four little-endian words, to h with
                // carries; hibit adds 2^128 through word 4.
                uint word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000;

                ulong d0;
                mac.h[0] = (uint)(d0 = ((mac.h[0] & 0xFFFFFFFFul) + (word & 0xFFFFFFFFul)));

                word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000;
                ulong d1;
                mac.h[1] = (uint)(d1 = ((mac.h[1] & 0xFFFFFFFFul) + (d0 >> 32) + (word & 0xFFFFFFFFul)));

                word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000;
                ulong d2;
                mac.h[2] = (uint)(d2 = ((mac.h[2] & 0xFFFFFFFFul) + (d1 >> 32) + (word & 0xFFFFFFFFul)));

                word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000;
                ulong d3;
                mac.h[3] = (uint)(d3 = ((mac.h[3] & 0xFFFFFFFFul) + (d2 >> 32) + (word & 0xFFFFFFFFul)));

                mac.h[4] += (uint)(d3 >> 32) + hibit;


                // Multiplies h by r as four 64-bit column sums, with s1–s3 folding in the terms
                // that pass 128 bits. h[4] * r[0] stays at weight 2^128 in word 4.
                d0 = (mac.h[0] & 0xFFFFFFFFul) * mac.r[0] + (mac.h[1] & 0xFFFFFFFFul) * s3 + (mac.h[2] & 0xFFFFFFFFul) * s2 + (mac.h[3] & 0xFFFFFFFFul) * s1;
                d1 = (mac.h[0] & 0xFFFFFFFFul) * mac.r[1] + (mac.h[1] & 0xFFFFFFFFul) * mac.r[0] + (mac.h[2] & 0xFFFFFFFFul) * s3 + (mac.h[3] & 0xFFFFFFFFul) * s2 + (ulong)mac.h[4] * s1;
                d2 = (mac.h[0] & 0xFFFFFFFFul) * mac.r[2] + (mac.h[1] & 0xFFFFFFFFul) * mac.r[1] + (mac.h[2] & 0xFFFFFFFFul) * mac.r[0] + (mac.h[3] & 0xFFFFFFFFul) * s3 + (ulong)mac.h[4] * s2;
                d3 = (mac.h[0] & 0xFFFFFFFFul) * mac.r[3] + (mac.h[1] & 0xFFFFFFFFul) * mac.r[2] + (mac.h[2] & 0xFFFFFFFFul) * mac.r[1] + (mac.h[3] & 0xFFFFFFFFul) * mac.r[0] + (ulong)mac.h[4] * s3;
                mac.h[4] *= mac.r[0];

                // Propagates the column carries upward into h[4].
                mac.h[0] = (uint)d0;
                mac.h[1] = (uint)(d1 = d1 + (d0 >> 32));
                mac.h[2] = (uint)(d2 = d2 + (d1 >> 32));
                mac.h[3] = (uint)(d3 = d3 + (d2 >> 32));
                mac.h[4] += (uint)(d3 >> 32);

                // Folds bits 130 and up back to the bottom, counting each 2^130 as 5: (h4 >> 2) +
                // (h4 & ~3) equals 5 * (h4 >> 2). Example: h[4] = 7 gives 1 + 4 = 5 added to h[0],
                // leaving h[4] = 3.
                uint carry = (mac.h[4] >> 2) + (uint)(mac.h[4] & ~3ul);
                mac.h[4] &= 3;
                mac.h[0] += carry;
                // The carry out of each addition is taken from bit 31 of this expression rather
                // than from a comparison.
                carry = (mac.h[0] ^ ((mac.h[0] ^ carry) | (mac.h[0] - carry ^ carry))) >> 31;
                mac.h[1] += carry;
                carry = (mac.h[1] ^ ((mac.h[1] ^ carry) | (mac.h[1] - carry ^ carry))) >> 31;
                mac.h[2] += carry;
                carry = (mac.h[2] ^ ((mac.h[2] ^ carry) | (mac.h[2] - carry ^ carry))) >> 31;
                mac.h[3] += carry;
                carry = (mac.h[3] ^ ((mac.h[3] ^ carry) | (mac.h[3] - carry ^ carry))) >> 31;
                mac.h[4] += carry;
                length -= 16;
            }
        }
    }
}
