/*
 * Compresses a byte stream with a variable-width dictionary coder and packs the codes least
 * significant bit first into four-byte groups. After three header bytes it maps (prefix code, next
 * byte) pairs to new codes, starting at code 257 with 9-bit codes and widening up to 16 bits,
 * after which the table stops growing. hashCodes and codes are static arrays shared by every call,
 * and each call resets hashCodes to -1. Every group and trailing byte written is also passed to
 * callback.
 */
namespace SqlFunctions {
    internal sealed class LzwCompressor {
        public static void Compress(StreamWrapper2 input,StreamWrapper2 output,IArchiveCallback callback,long totalSize) {
            output.WriteInt(31);
            output.WriteInt(157);
            output.WriteInt(144);
            for (int i = 0; i < 69019; i++) {
                hashCodes[i] = - 1;
            }
            int bitsPerCode = 9;
            int maxCode = 1 << bitsPerCode;
            int nextCode = 257;
            bool tableFull = false;
            long bytesRead = 0L;
            long shifted = 0L;
            long bitBuffer = 0L;
            int bitCount = 0;
            int prefix = 0;
            int value;
            byte[] bytes;
            int percent;
            bool check;
            // The first byte only becomes the prefix; codes are emitted from the second byte on.
            while ((value = input.ReadByte()) != - 1) {
                short ch = (short) (value & 255);
                bytesRead++;
                check = bytesRead > 1L;
                if (!check) {
                    prefix = ch;
                } else {
                    // Widening happens once nextCode passes maxCode. At 9 bits maxCode is 512, so
                    // reaching 513 switches to 10 bits and a maxCode of 1024. The step to 16 bits
                    // caps maxCode at 65535, and passing that marks the table full.
                    check = tableFull || !(nextCode > maxCode);
                    if (!check) {
                        check = bitsPerCode >= 16;
                        if (!check) {
                            check = (bitsPerCode = bitsPerCode + 1) < 16;
                            if (!check) {
                                maxCode = (1 << bitsPerCode) - 1;
                            } else {
                                maxCode = 1 << bitsPerCode;
                            }
                        } else {
                            tableFull = true;
                        }
                    }
                    // Byte 0x41 with prefix 0x62 probes slot 0x4162 for key 0x410062. On a
                    // collision the index steps back by 69019 - index - 1, wrapping below zero,
                    // until it finds the key or an empty -1 slot.
                    int index = (ch << 8) ^ prefix;
                    int key = (ch << 16) | prefix;
                    int entry = hashCodes[index];
                    check = entry == - 1 || entry == key;
                    if (!check) {
                        int step = 69019 - index - 1;
                        do {
                            check = (index = index - step) >= 0;
                            if (!check) {
                                index += 69019;
                            }
                            check = !((entry = hashCodes[index]) == key);
                            if (!check) {
                                break;
                            }
                            check = !(entry == - 1);
                        } while (check);
                    }
                    // With no match, the prefix code is placed above the bits already held. Once
                    // more than 32 bits are held, the low four bytes are written and shifted out.
                    // The new pair takes the next code unless the table is full, and the byte
                    // starts a new prefix.
                    check = !(entry == - 1);
                    if (!check) {
                        shifted = (long) prefix << bitCount;
                        bitBuffer |= shifted;
                        bitCount += bitsPerCode;
                        check = bitCount <= 32;
                        if (!check) {
                            bytes = ToBytes(bitBuffer);
                            check = callback == null;
                            if (!check) {
                                // Percent is 100 × bytesRead / totalSize, so 250 of 1000 gives 25;
                                // a totalSize of 0 gives 0.
                                percent = 0;
                                check = totalSize == 0L;
                                if (!check) {
                                    percent = (int) (100L * bytesRead / totalSize);
                                }
                                callback.OnBlockEvent(bytes,"",bytesRead,percent);
                            }
                            output.WriteChunk(bytes,0,bytes.Length);
                            bitBuffer = bitBuffer >> 32;
                            bitCount -= 32;
                        }
                        check = tableFull;
                        if (!check) {
                            hashCodes[index] = key;
                            codes[index] = nextCode++;
                        }
                        prefix = ch;
                    } else {
                        // A match extends the current string, so the matched entry's code becomes
                        // the prefix.
                        prefix = codes[index];
                    }
                }
            }
            // Empty input leaves only the three header bytes. Otherwise the last prefix is emitted
            // and the leftover bits go out a byte at a time; 12 held bits give two bytes.
            check = bytesRead <= 0L;
            if (!check) {
                shifted = (long) prefix << bitCount;
                bitBuffer |= shifted;
                bitCount += bitsPerCode;
                check = bitCount <= 32;
                if (!check) {
                    bytes = ToBytes(bitBuffer);
                    check = callback == null;
                    if (!check) {
                        percent = 0;
                        check = totalSize == 0L;
                        if (!check) {
                            percent = (int) (100L * bytesRead / totalSize);
                        }
                        callback.OnBlockEvent(bytes,"",bytesRead,percent);
                    }
                    output.WriteChunk(bytes,0,bytes.Length);
                    bitBuffer = bitBuffer >> 32;
                    bitCount -= 32;
                }
                for (int i = 0; bitCount > 0 && i < 4; i++) {
                    byte last = (byte) (bitBuffer & 255L);
                    check = callback == null;
                    if (!check) {
                        percent = 0;
                        check = totalSize == 0L;
                        if (!check) {
                            percent = (int) (100L * bytesRead / totalSize);
                        }
                        byte[] single = new byte[1];
                        single[0] = last;
                        callback.OnBlockEvent(single,"",bytesRead,percent);
                    }
                    output.WriteInt(last);
                    bitBuffer = bitBuffer >> 8;
                    bitCount -= 8;
                }
            }
        }

        /// <summary>
        /// Takes the low four bytes, least significant first, so 0x0A0B0C0D gives 0D 0C 0B 0A.
        /// </summary>
        private static byte[] ToBytes(long value) {
            byte[] bytes = new byte[4];
            for (int i = 0; i < 4; i++) {
                bytes[i] = (byte) (value & 255L);
                value = value >> 8;
            }
            return bytes;
        }

        private static int[] hashCodes = new int[69019];
        private static int[] codes = new int[69019];
    }
}
