using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class AesCore : SymmetricCipherBase
    {
        private static uint RotateRight8(uint value)
        {
            // Right rotation by 8 bits; for example, 0x11223344 becomes 0x44112233.
            return (value << 24) | (value >> 8);
        }

        private static uint MultiplyByTwo(uint value)
        {
            // Doubling in GF(2^8): shift left and reduce by 0x1B whenever bit 7 was set. For
            // example, 0x80 becomes 0x1B and 0x57 becomes 0xAE.
            return ((value << 1) ^ (uint)((value & 0x80) != 0 ? 0x1B : 0)) & 0xFF;
        }

        private static uint Multiply(uint left, uint right, uint[] expTable, uint[] logTable)
        {
            // Adding the logs modulo 255 multiplies the values. Zero has no log, so it is handled
            // separately.
            return (uint)((left != 0 && right != 0) ? expTable[(logTable[left] + logTable[right]) % 255] : 0);
        }

        // 以下是查找表。
        // 加密表
        /// <summary>
        /// 正向S盒，也称为S阵列。
        /// </summary>
        private static uint[] sBox = new uint[256];

        /// <summary>
        /// 加密列混合
        /// </summary>
        private static uint[] encTable0 = new uint[256];

        /// <summary>
        /// 加密列混合
        /// </summary>
        private static uint[] encTable1 = new uint[256];

        /// <summary>
        /// 加密列混合
        /// </summary>
        private static uint[] encTable2 = new uint[256];

        /// <summary>
        /// 加密列混合
        /// </summary>
        private static uint[] encTable3 = new uint[256];

        // 解密表
        /// <summary>
        /// 反S盒
        /// </summary>
        private static uint[] inverseSBox = new uint[256];
        private static uint[] decTable0 = new uint[256];

        /// <summary>
        /// 解密列混合
        /// </summary>
        private static uint[] decTable1 = new uint[256];

        /// <summary>
        /// 解密列混合
        /// </summary>
        private static uint[] decTable2 = new uint[256];

        /// <summary>
        /// 解密列混合
        /// </summary>
        private static uint[] decTable3 = new uint[256];

        // 密钥扩展轮常量
        /// <summary>
        /// 轮常数高字节
        /// </summary>
        private static uint[] roundConstants = new uint[10];

        /// <summary>
        /// 解密密钥扩展用的逆列混合表
        /// </summary>
        private static uint[] keyDecTable0 = new uint[256];

        /// <summary>
        /// 解密密钥扩展用的逆列混合表
        /// </summary>
        private static uint[] keyDecTable1 = new uint[256];

        /// <summary>
        /// 解密密钥扩展用的逆列混合表
        /// </summary>
        private static uint[] keyDecTable2 = new uint[256];

        /// <summary>
        /// 解密密钥扩展用的逆列混合表
        /// </summary>
        private static uint[] keyDecTable3 = new uint[256];

        static AesCore()
        {
            uint i, t, s;
            // 全部阵列都在GF(2^8)中生成
            uint[] EXP = new uint[256], LOG = new uint[256];

            // 生成指数表和日志表；
            i = 0;
            // LOG[0] is never written; Multiply avoids reading it by returning 0 when either
            // operand is zero.
            t = 1;
            while (i < 256)
            {
                EXP[i] = t;
                LOG[t] = i;
                // 3 generates GF(2^8), so t = t·3 (t ^ 2t) visits every non-zero byte. EXP[255]
                // wraps back to 1, and LOG[1] ends up as 255 rather than 0.
                i++; t ^= MultiplyByTwo(t);
            }

            // 生成轮常量的顶字节
            i = 0;
            t = 1;
            while (i < 10)
            {
                // Round constants sit in the top byte: 0x01000000, 0x02000000 and so on up to
                // 0x36000000 for i = 9.
                roundConstants[i] = t << 24;
                i++;
                t = MultiplyByTwo(t);
            }

            // 生成正向s-box - http://en.wikipedia.org/wiki/Rijndael_S-box
            sBox[0] = 0x63;
            inverseSBox[0x63] = 0; //反s-box
            i = 1;
            while (i < 256)
            {
            // 计算GF(2^8)中的乘法逆元：i^254 = 1/i
            t = EXP[255 - LOG[i]]; // inverse

            // Next, apply the affine transformation:
            s = t;
            // first inner block. Rotate left by 1, bitwise XOR, repeat.
            s = (s << 1 | s >> 7) & 0xFF;
            t ^= s;
            // second inner block. 
            s = (s << 1 | s >> 7) & 0xFF;
            t ^= s;
            // third inner block. 
            s = (s << 1 | s >> 7) & 0xFF;
            t ^= s;
            // fourth inner block. 
            s = (s << 1 | s >> 7) & 0xFF;
            t ^= s ^ 0x63; // finally xor with 0x63

            // Fill all tables:
            sBox[i] = t;
            inverseSBox[t] = i;

            i++;
        }
            for (i = 0; i < 256; ++i)
            {
            
                // Precomputation for table entries
                t = sBox[i];
                s = MultiplyByTwo(t);
                // Bytes from high to low are 2s, t, t and t^2s, with s = 2t. This is one column of
                // MixColumns applied to the S-box output.
                encTable0[i] = t ^ s ^ (t << 8) ^ (t << 16) ^ (s << 24);
                // Each further table is the previous one rotated right by 8 bits, so one lookup
                // covers each of the four row positions.
                encTable1[i] = RotateRight8(encTable0[i]);
                encTable2[i] = RotateRight8(encTable1[i]);
                encTable3[i] = RotateRight8(encTable2[i]);

                // Precomputation for inverse cipher
                s = inverseSBox[i];
                // Each entry packs the InvMixColumns coefficients 11, 13, 9 and 14 times the
                // inverse S-box value into one 32-bit word, from the low byte up to the high byte.
                decTable0[i] = Multiply(11, s, EXP, LOG) ^ Multiply(13, s, EXP, LOG) << 8 ^ Multiply(9, s, EXP, LOG) << 16 ^ Multiply(14, s, EXP, LOG) << 24;
                decTable1[i] = RotateRight8(decTable0[i]);
                decTable2[i] = RotateRight8(decTable1[i]);
                decTable3[i] = RotateRight8(decTable2[i]);
            }

            for (i = 0; i < 256; ++i)
            {
                // Precomputation of inverse mix column tables for the decryption key schedule
                keyDecTable0[i] = decTable0[sBox[i]];
                keyDecTable1[i] = decTable1[sBox[i]];
                keyDecTable2[i] = decTable2[sBox[i]];
                keyDecTable3[i] = decTable3[sBox[i]];
            }

        }

        /// <summary>
        /// This helper function takes 4 Bytes of Data starting from offset in byte array and packs
        /// them into an UInt32 value.
        /// </summary>
        private static uint PackWord(byte[] data, int offset)
        {
            return ((uint)data[offset] << 24 & 0xff000000) | ((uint)data[offset + 1] << 16 & 0x00ff0000) | ((uint)data[offset + 2] << 8 & 0x0000ff00) | (uint)data[offset + 3] & 0x000000ff;
        }

        /// <summary>
        /// This function performs key expansion on the given key and fills the encrypt and decrypt key schedules.
        /// See for details: http://www.itl.nist.gov/fipspubs/fip197.htm.
        /// </summary>
        internal static int ExpandKey(byte[] key, uint[] encryptKey, uint[] decryptKey)
        {
            // 如果密钥为128位，则结果值位10。如果密钥为192位，则结果为12；如果密钥为大小256位，则结果为14。
            int round = 0;
            int index = 0;
            int outIndex = 0;
            int keyBits = key.Length * 8; //密钥位的大小（输入）
            int rounds = 10; //循环计数器和结果返回
            int result;

            // Any key length other than 16, 24 or 32 bytes keeps rounds at 10 and expands nothing
            // in the switch below.
            switch (keyBits) //根据密钥位数设置
            {
                case 128:
                    rounds = 10;
                    break;
                case 192:
                    rounds = 12;
                    break;
                case 256:
                    rounds = 14;
                    break;
            }
            // keyBits >> 5 is the key length in 32-bit words: 4, 6 or 8. These words are copied
            // directly as the first round keys.
            for (round = 0; round < keyBits >> 5; ++round)
            {
                encryptKey[round] = PackWord(key, round * 4);  //得到第一个密钥
            }

            
            switch (keyBits)
            {
                case 128:
                    // Ten iterations of four words produce words 4 to 43, the 44 words needed for
                    // 10 rounds.
                    for (round = 0, index = 0; round < 10; ++round, index += 4)
                    {
                        // RotWord and SubWord are combined: byte 2 of the previous word goes to
                        // the top, and the top byte goes to the bottom.
                        encryptKey[index + 4] = encryptKey[index] ^ roundConstants[round] ^ (sBox[(encryptKey[index + 3] >> 16) & 0xFF] << 24) ^ (sBox[(encryptKey[index + 3] >> 8) & 0xFF] << 16) ^ (sBox[encryptKey[index + 3] & 0xFF] << 8) ^ sBox[(encryptKey[index + 3] >> 24) & 0xFF];
                        encryptKey[index + 5] = encryptKey[index + 1] ^ encryptKey[index + 4];
                        encryptKey[index + 6] = encryptKey[index + 2] ^ encryptKey[index + 5];
                        encryptKey[index + 7] = encryptKey[index + 3] ^ encryptKey[index + 6];
                    }
                    break;

                case 192:
                    // Eight iterations of six words produce words 6 to 53, which is more than the
                    // 52 that 12 rounds need. encryptKey therefore has to hold at least 54 words.
                    for (round = 0, index = 0; round < 8; ++round, index += 6)
                    {
                        encryptKey[index + 6] = encryptKey[index] ^ roundConstants[round] ^ (sBox[(encryptKey[index + 5] >> 16) & 0xFF] << 24) ^ (sBox[(encryptKey[index + 5] >> 8) & 0xFF] << 16) ^ (sBox[encryptKey[index + 5] & 0xFF] << 8) ^ sBox[(encryptKey[index + 5] >> 24) & 0xFF];
                        encryptKey[index + 7] = encryptKey[index + 1] ^ encryptKey[index + 6];
                        encryptKey[index + 8] = encryptKey[index + 2] ^ encryptKey[index + 7];
                        encryptKey[index + 9] = encryptKey[index + 3] ^ encryptKey[index + 8];
                        encryptKey[index + 10] = encryptKey[index + 4] ^ encryptKey[index + 9];
                        encryptKey[index + 11] = encryptKey[index + 5] ^ encryptKey[index + 10];
                    }
                    break;

                case 256:
                    // Unlike the other two cases, index is not reset here and relies on its
                    // initial value of 0. Each iteration produces eight words, and the fifth
                    // (index + 12) applies the S-box without rotation or round constant, as the
                    // 256-bit schedule requires.
                    for (round = 0; round < 7; ++round, index += 8)
                    {
                        encryptKey[index + 8] = encryptKey[index] ^ roundConstants[round] ^ (sBox[(encryptKey[index + 7] >> 16) & 0xFF] << 24) ^ (sBox[(encryptKey[index + 7] >> 8) & 0xFF] << 16) ^ (sBox[encryptKey[index + 7] & 0xFF] << 8) ^ sBox[(encryptKey[index + 7] >> 24) & 0xFF];
                        encryptKey[index + 9] = encryptKey[index + 1] ^ encryptKey[index + 8];
                        encryptKey[index + 10] = encryptKey[index + 2] ^ encryptKey[index + 9];
                        encryptKey[index + 11] = encryptKey[index + 3] ^ encryptKey[index + 10];
                        encryptKey[index + 12] = encryptKey[index + 4] ^ (sBox[(encryptKey[index + 11] >> 24) & 0xFF] << 24) ^ (sBox[(encryptKey[index + 11] >> 16) & 0xFF] << 16) ^ (sBox[(encryptKey[index + 11] >> 8) & 0xFF] << 8) ^ sBox[encryptKey[index + 11] & 0xFF];
                        encryptKey[index + 13] = encryptKey[index + 5] ^ encryptKey[index + 12];
                        encryptKey[index + 14] = encryptKey[index + 6] ^ encryptKey[index + 13];
                        encryptKey[index + 15] = encryptKey[index + 7] ^ encryptKey[index + 14];
                    }
                    break;
            }

            // 生成解密密钥
            decryptKey[outIndex++] = encryptKey[index++];
            decryptKey[outIndex++] = encryptKey[index++];
            decryptKey[outIndex++] = encryptKey[index++];
            decryptKey[outIndex++] = encryptKey[index++];

            for (round = 1; round < rounds; ++round)
            {
                // The encrypt schedule is walked backwards four words per round: step back eight
                // (the four just read plus the four before them) and apply the inverse MixColumns
                // through the keyDec tables. This gives the equivalent inverse cipher schedule.
                index -= 8;
                decryptKey[outIndex++] = keyDecTable0[(encryptKey[index] >> 24) & 0xFF] ^ keyDecTable1[(encryptKey[index] >> 16) & 0xFF] ^ keyDecTable2[(encryptKey[index] >> 8) & 0xFF] ^ keyDecTable3[encryptKey[index] & 0xFF];
                ++index;
                decryptKey[outIndex++] = keyDecTable0[(encryptKey[index] >> 24) & 0xFF] ^ keyDecTable1[(encryptKey[index] >> 16) & 0xFF] ^ keyDecTable2[(encryptKey[index] >> 8) & 0xFF] ^ keyDecTable3[encryptKey[index] & 0xFF];
                ++index;
                decryptKey[outIndex++] = keyDecTable0[(encryptKey[index] >> 24) & 0xFF] ^ keyDecTable1[(encryptKey[index] >> 16) & 0xFF] ^ keyDecTable2[(encryptKey[index] >> 8) & 0xFF] ^ keyDecTable3[encryptKey[index] & 0xFF];
                ++index;
                decryptKey[outIndex++] = keyDecTable0[(encryptKey[index] >> 24) & 0xFF] ^ keyDecTable1[(encryptKey[index] >> 16) & 0xFF] ^ keyDecTable2[(encryptKey[index] >> 8) & 0xFF] ^ keyDecTable3[encryptKey[index] & 0xFF];
                ++index;
            }

            // The last four words copied are words 0 to 3 of the encrypt schedule, so the first
            // and last round keys go into the decrypt schedule without being transformed.
            index -= 8;

            decryptKey[outIndex++] = encryptKey[index++];
            decryptKey[outIndex++] = encryptKey[index++];
            decryptKey[outIndex++] = encryptKey[index++];
            decryptKey[outIndex++] = encryptKey[index++];

            result = rounds;

            return result; //返回轮数
        }

        /// <summary>
        /// This function Encrypts the Input using forward AES.
        /// </summary>
        internal static void EncryptBlock(byte[] block, uint[] key, int rounds)
        {
            // 用XOR加密输入。
            uint[] state = new uint[4];
            uint[] next = new uint[4];
            uint[] swap;

            int keyIndex = 0, column = 0, byteIndex = 0;

            for (column = 0; column < 4; ++column)
            {
                // Loads the block big-endian, four bytes per column, and XORs in the first round
                // key. block must hold at least 16 bytes.
                state[column] = key[keyIndex++] ^ (uint)((block[byteIndex++] << 24 & 0xff000000) | (block[byteIndex++] << 16 & 0x00ff0000) | (block[byteIndex++] << 8 & 0x0000ff00) | block[byteIndex++] & 0x000000ff);
            }

            // Runs rounds - 1 full rounds. The state and next arrays are swapped rather than
            // copied, so after the loop state holds the latest result.
            for (column = 1; column < rounds; ++column)
            {
                next[0] = key[keyIndex++] ^ encTable0[(state[0] >> 24) & 0xFF] ^ encTable1[(state[1] >> 16) & 0xFF] ^ encTable2[(state[2] >> 8) & 0xFF] ^ encTable3[state[3] & 0xFF];
                next[1] = key[keyIndex++] ^ encTable0[(state[1] >> 24) & 0xFF] ^ encTable1[(state[2] >> 16) & 0xFF] ^ encTable2[(state[3] >> 8) & 0xFF] ^ encTable3[state[0] & 0xFF];
                next[2] = key[keyIndex++] ^ encTable0[(state[2] >> 24) & 0xFF] ^ encTable1[(state[3] >> 16) & 0xFF] ^ encTable2[(state[0] >> 8) & 0xFF] ^ encTable3[state[1] & 0xFF];
                next[3] = key[keyIndex++] ^ encTable0[(state[3] >> 24) & 0xFF] ^ encTable1[(state[0] >> 16) & 0xFF] ^ encTable2[(state[1] >> 8) & 0xFF] ^ encTable3[state[2] & 0xFF];

                swap = next;
                next = state;
                state = swap;
            }

            // 加密最后一轮，从SboX表查找值。
            next[0] = key[keyIndex++] ^ (sBox[(state[0] >> 24) & 0xFF] << 24) ^ (sBox[(state[1] >> 16) & 0xFF] << 16) ^ (sBox[(state[2] >> 8) & 0xFF] << 8) ^ sBox[state[3] & 0xFF];
            next[1] = key[keyIndex++] ^ (sBox[(state[1] >> 24) & 0xFF] << 24) ^ (sBox[(state[2] >> 16) & 0xFF] << 16) ^ (sBox[(state[3] >> 8) & 0xFF] << 8) ^ sBox[state[0] & 0xFF];
            next[2] = key[keyIndex++] ^ (sBox[(state[2] >> 24) & 0xFF] << 24) ^ (sBox[(state[3] >> 16) & 0xFF] << 16) ^ (sBox[(state[0] >> 8) & 0xFF] << 8) ^ sBox[state[1] & 0xFF];
            next[3] = key[keyIndex++] ^ (sBox[(state[3] >> 24) & 0xFF] << 24) ^ (sBox[(state[0] >> 16) & 0xFF] << 16) ^ (sBox[(state[1] >> 8) & 0xFF] << 8) ^ sBox[state[2] & 0xFF];

            for (column = 0, byteIndex = 0; column < 4; column++)
            {
                block[byteIndex++] = (byte)(next[column] >> 24);
                block[byteIndex++] = (byte)(next[column] >> 16);
                block[byteIndex++] = (byte)(next[column] >> 8);
                block[byteIndex++] = (byte)next[column];
            }
        }

        // 以下代码实现AES的反向循环
        // 这基本上是正方向的逆(顺序颠倒)，使用解密密钥
        internal static void DecryptBlock(byte[] block, uint[] key, int rounds)
        {
            // XOR输入。
            uint[] state = new uint[4];
            uint[] next = new uint[4];
            uint[] swap;

            int keyIndex = 0, column = 0, byteIndex = 0;

            for (column = 0; column < 4; ++column)
            {
                state[column] = key[keyIndex++] ^ (uint)((block[byteIndex++] << 24 & 0xff000000) | (block[byteIndex++] << 16 & 0x00ff0000) | (block[byteIndex++] << 8 & 0x0000ff00) | block[byteIndex++] & 0x000000ff);
            }

            for (column = 1; column < rounds; ++column)
            {
                // The source columns are taken in the opposite rotation to encryption, which
                // performs InvShiftRows. key must be the decrypt schedule from ExpandKey.
                next[0] = key[keyIndex++] ^ decTable0[(state[0] >> 24) & 0xFF] ^ decTable1[(state[3] >> 16) & 0xFF] ^ decTable2[(state[2] >> 8) & 0xFF] ^ decTable3[state[1] & 0xFF];
                next[1] = key[keyIndex++] ^ decTable0[(state[1] >> 24) & 0xFF] ^ decTable1[(state[0] >> 16) & 0xFF] ^ decTable2[(state[3] >> 8) & 0xFF] ^ decTable3[state[2] & 0xFF];
                next[2] = key[keyIndex++] ^ decTable0[(state[2] >> 24) & 0xFF] ^ decTable1[(state[1] >> 16) & 0xFF] ^ decTable2[(state[0] >> 8) & 0xFF] ^ decTable3[state[3] & 0xFF];
                next[3] = key[keyIndex++] ^ decTable0[(state[3] >> 24) & 0xFF] ^ decTable1[(state[2] >> 16) & 0xFF] ^ decTable2[(state[1] >> 8) & 0xFF] ^ decTable3[state[0] & 0xFF];

                swap = next;
                next = state;
                state = swap;
            }


            next[0] = key[keyIndex++] ^ (inverseSBox[(state[0] >> 24) & 0xFF] << 24) ^ (inverseSBox[(state[3] >> 16) & 0xFF] << 16) ^ (inverseSBox[(state[2] >> 8) & 0xFF] << 8) ^ inverseSBox[state[1] & 0xFF];
            next[1] = key[keyIndex++] ^ (inverseSBox[(state[1] >> 24) & 0xFF] << 24) ^ (inverseSBox[(state[0] >> 16) & 0xFF] << 16) ^ (inverseSBox[(state[3] >> 8) & 0xFF] << 8) ^ inverseSBox[state[2] & 0xFF];
            next[2] = key[keyIndex++] ^ (inverseSBox[(state[2] >> 24) & 0xFF] << 24) ^ (inverseSBox[(state[1] >> 16) & 0xFF] << 16) ^ (inverseSBox[(state[0] >> 8) & 0xFF] << 8) ^ inverseSBox[state[3] & 0xFF];
            next[3] = key[keyIndex++] ^ (inverseSBox[(state[3] >> 24) & 0xFF] << 24) ^ (inverseSBox[(state[2] >> 16) & 0xFF] << 16) ^ (inverseSBox[(state[1] >> 8) & 0xFF] << 8) ^ inverseSBox[state[0] & 0xFF];

            for (column = 0, byteIndex = 0; column < 4; column++)
            {
                block[byteIndex++] = (byte)(next[column] >> 24);
                block[byteIndex++] = (byte)(next[column] >> 16);
                block[byteIndex++] = (byte)(next[column] >> 8);
                block[byteIndex++] = (byte)next[column];
            }
        }
    }
    

    /// <summary>
    /// 认证加密算法的抽象。
    /// </summary>
    internal abstract class AeadAlgorithm : AeadBase
    {
        public static string AesGcmName = "AES-GCM";
        public static string ChaCha20Poly1305Name = "CHACHA20-POLY1305";
        public static string InvalidName = "Invalid";
        /// <summary>
        /// The tag length.
        /// </summary>
        private int tagSize = 0;

        /// <summary>
        /// The tag.
        /// </summary>
        protected byte[] tagData = new byte[0];

        /// <summary>
        /// 额外经过验证的数据。
        /// </summary>
        private byte[] associatedData = new byte[0];

        /// <summary>
        /// 算法支持的标签大小
        /// </summary>
        protected System.Security.Cryptography.KeySizes[] legalKeySizes = null;

        /// <summary>
        /// Sets the additional authenticated data.
        /// </summary>
        /// <param name="data"> An Additional authenticated data value.
        /// </param>
        public virtual void SetAssociatedData(byte[] data)
        {
            // Copied so that later changes to the caller's array do not alter the associated data.
            // A null argument throws.
            associatedData = (byte[])data.Clone();
        }

        /// <summary>
        /// Gets the additional authenticated data.
        /// </summary>
        ///<value>An authenticated data value.</value> 
        public virtual byte[] GetAssociatedData()
        {
            return associatedData;
        }
        /// <summary>
        /// Sets an authentication tag value.
        /// </summary>
        /// <param name="tag">An authentication tag value.</param>
        public virtual void SetTag(byte[] tag)
        {
            tagData = tag;
        }

        /// <summary>
        /// Gets the authentication tag.
        /// </summary>
        /// <value>An authentication tag value.</value>
        public virtual byte[] GetTag()
        {
            return tagData;
        }

        /// <summary>
        /// Gets the tag length.
        /// </summary>
        /// <returns>The size, in bits, of the tag length.</returns>
        public virtual int GetTagSize()
        {
            return tagSize;
        }

        /// <summary>
        /// Sets the tag length.
        /// </summary>
        /// <param name="size">The size, in bits, of the tag length.</param>
        public virtual void SetTagSize(int size)
        {
            bool valid = IsLegalTagSize(size);
            if (!valid)
            {
                throw new CryptographicException("Tag length is not valid.");
            }
            tagSize = size;
        }

        /// <summary>
        /// Sets the IV we will use for this encryptor.
        /// </summary>
        public override void SetIv(byte[] iv)
        {
            IVValue = (byte[])iv.Clone();
        }
        /// <summary>
        /// This method attempts to set an IV if it is a valid size, but also
        /// returns a value indicating success or failure.
        /// </summary>
        /// <param name="iv">Possible IV.</param>
        /// <returns>True if the iv was the right length</returns>
        public virtual bool TrySetIv(byte[] iv)
        {
            // 如果IV的大小正确
            if (IsValidNonceSize(iv.Length * 8))
            { 
                IVValue = (byte[])iv.Clone();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns a symmetric encryptor with the specified Key and Initialization Vector (<see cref="N:System.Security.Cryptography.SymmetricAlgorithm.Key" /> and <see cref="N:System.Security.Cryptography.SymmetricAlgorithm.IV" />).
        /// </summary>
        /// <returns>A symmetric encryptor object.</returns>
        public override ICryptoTransform CreateEncryptor()
        {
            // The key is generated lazily. The IV is not generated here and is passed on exactly
            // as it was set.
            if (KeyValue == null)
            {
                this.GenerateKey();
            }
            return BuildEncryptor(KeyValue, IVValue, associatedData);
        }

        /// <summary>
        /// Returns a symmetric decryptor with the specified Key and Initialization Vector (<see cref="N:System.Security.Cryptography.SymmetricAlgorithm.Key" /> and <see cref="N:System.Security.Cryptography.SymmetricAlgorithm.IV" />).
        /// </summary>
        /// <returns>A symmetric decryptor object.</returns>
        public override ICryptoTransform CreateDecryptor()
        {
            return BuildDecryptor(KeyValue, IVValue, associatedData);
        }

        /// <summary>
        /// Creates an encryptor using the specified key and initialization vector.
        /// </summary>
        /// <param name="key">The value to use for the Key.</param>
        /// <param name="iv">The value to use for the IV.</param>
        /// <returns>A transformation</returns>
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return NewEncryptor(key, iv, associatedData);
        }

        /// <summary>
        /// Creates a decryptor with the specified key and initialization vector.
        /// </summary>
        /// <param name="key">The value to use for the Key.</param>
        /// <param name="iv">The valueto use for the IV</param>
        /// <returns>ICryptoTransform</returns>
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return NewDecryptor(key, iv, associatedData, tagData);
        }

        /// <summary>
        /// Performs the encryption.
        /// </summary>
        public IAeadTransform BuildEncryptor(byte[] key, byte[] iv, byte[] additionalData)
        {
            return NewEncryptor(key, iv, additionalData);
        }

        /// <summary>
        /// Performs the decryption.
        /// </summary>
        public IAeadTransform BuildDecryptor(byte[] key, byte[] iv, byte[] additionalData)
        {
            return NewDecryptor(key, iv, additionalData, tagData);
        }

       /// <summary>
        /// Gets the symmetric algorithm specified by the the identifier
        /// </summary>
        /// <param name="algorithmId">The algorithm id.</param>
        /// <returns>The Symmetric Algorithm Instance.</returns>
        public static AeadAlgorithm CreateForAlgorithm(int algorithmId)
        {
            AeadAlgorithm algorithm;

            // Identifier 0 maps to APP and 1 to AesGcmAlgorithm; any other value throws.
            if (algorithmId == 0)
            {
                algorithm = new APP();
            }
            else if (algorithmId == 1)
            {
                algorithm = new AesGcmAlgorithm();
            }
            else
            {
                throw new CryptographicException("Cryptographic algorithmId " + algorithmId + " is not supported.");
            }

            return algorithm;
        }

        /// <summary>
        /// Determines if the size is allowed by the algorithm as the tag size.
        /// </summary>
        /// <param name="size">The tag bit length.</param>
        /// <returns>A value indicating whether or not the tag size is legal for this algorithm.</returns>
        private bool IsLegalTagSize(int size)
        {
            // This throws if legalKeySizes is still null, so a subclass must set it before
            // SetTagSize is called.
            for (int i = 0; i < legalKeySizes.Length; ++i)
            {
                KeySizes sizes = legalKeySizes[i];
                // A SkipSize of 0 would make this loop never end. AesGcm uses a step of 8, which
                // allows tag sizes of 96, 104, 112, 120 and 128 bits.
                for (int candidate = sizes.MinSize; candidate <= sizes.MaxSize; candidate += sizes.SkipSize)
                {
                    if (candidate == size)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if the size is allowed by the algorithm as an IV.
        /// </summary>
        /// <param name="size">The IV bit length.</param>
        /// <returns>A value indicating whether or not the IV size is legal for this algorithm.</returns>
        protected virtual bool IsValidNonceSize(int size)
        {
            // The base class accepts every nonce size, so TrySetIv only fails in subclasses that
            // override this.
            return true;
        }

        /// <summary>
        /// Performs the encryption.
        /// </summary>
        public abstract IAeadTransform NewEncryptor(byte[] key, byte[] iv, byte[] additionalData);

        /// <summary>
        /// Performs the decryption.
        /// </summary>
        public abstract IAeadTransform NewDecryptor(byte[] key, byte[] iv, byte[] additionalData, byte[] tag);
    }
    /// <summary>
    /// Implements the AES-GCM algorithm.
    /// </summary>
    internal class AesGcm : AeadAlgorithm
    {
        public AesGcm()
        {
            this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 8) };
            this.legalKeySizes = new KeySizes[] { new KeySizes(96, 128, 8) };
            KeySizeValue = 128;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            try
            {
                // An illegal size is swallowed here; if that happens, tagSize stays at 0.
                SetTagSize(96);
            }
            catch (CryptographicException) { }
        }

        /// <summary>
        /// Generates a random key.
        /// </summary>
        public override void GenerateKey()
        {
            this.SetKey(CryptoUtil.GenerateRandomBytes(KeySizeValue / 8));
        }

        /// <summary>
        /// Generates a random IV
        /// </summary>
        public override void GenerateIV()
        {
            //AES-GCM can have any IV length, it is recommended
            //that it be 96 bits.
            SetIv(CryptoUtil.GenerateRandomBytes(12));
        }

        /// <summary>
        /// Performs encryption.
        /// </summary>
        public override IAeadTransform NewEncryptor(byte[] key, byte[] iv, byte[] additionalData)
        {
            return new GcmEncryptor(key, iv, additionalData, GetTagSize(), FeedbackSizeValue);
        }

        /// <summary>
        /// Performs decryption.
        /// </summary>
        public override IAeadTransform NewDecryptor(byte[] key, byte[] iv, byte[] additionalData, byte[] tag)
        {
            return new GcmDecryptor(key, iv, additionalData, tag, GetTagSize(), FeedbackSizeValue);
        }
        /// <summary>
        /// A class to perform encryption for AES-GCM.
        /// </summary>
        internal sealed class GcmEncryptor : GcmEncryptBase, IAeadTransform, ICryptoTransform, IDisposable
        {

            /// <summary>
            /// The GCM state.
            /// </summary>
            private GcmState state = new GcmState();

            /// <summary>
            /// The initialization vector.
            /// </summary>
            private byte[] iv = null;

            /// <summary>
            /// The aad.
            /// </summary>
            private byte[] aad = null;

            /// <summary>
            /// The tag length.
            /// </summary>
            private int tagSize = 96;

            internal GcmEncryptor(byte[] key, byte[] nonce, byte[] additionalData, int tagLength, int feedbackSize)
                : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
            {
                dar = true;
                das = true;
                day = true;

                state.dfd = new uint[64];
                iv = nonce;
                aad = additionalData;
                tagSize = tagLength;

                // The decrypt schedule is built into a temporary array and thrown away, because
                // GCM only ever runs the forward cipher.
                state.w = AesCore.ExpandKey(key, state.dfd, new uint[64]);
            }
            /// <summary>
            /// Sets the Iv and the aad, and the tag length.
            /// </summary>
            /// <param name="nonce">The initialization vector.</param>
            /// <param name="additionalData">The aad value.</param>
            /// <param name="tagLength">The tag length</param>
            public override void Initialize(byte[] nonce, byte[] additionalData, int tagLength)
            {
                iv = nonce;
                aad = additionalData;
                tagSize = tagLength;
            }

            /// <summary>
            /// Encryption for GCM is buffered so it must be performed on the Final block.
            /// </summary>
            protected override void ProcessPendingBlock()
            {
                dav = ProcessData(dav);
            }

            /// <summary>
            /// Encrypts the specified input.
            /// </summary>
            protected byte[] ProcessData(byte[] input)
            {

                // Unless the state reports 2, it is reset and the IV and associated data are fed
                // in before any data, so the order of these three calls has to stay the same.
                if (state.U != 2)
                {
                    //如果上次操作没有完成，
                    //需要复位，并设置IV和aad。
                    APP.y(state);
                    APP.K(state, iv);
                    APP.x(state, aad);
                }

                byte[] output = new byte[input.Length];
                APP.g(state, input, output, true);

                return output;

            }

            protected byte[] EncryptFinal(byte[] input, int offset, int count)
            {
                // Only the upper bound is checked. A negative offset or count fails later, when
                // the array is copied.
                if (offset + count > input.Length)
                    throw (new Exception("Offset and length combination goes beyond bounds of array."));

                byte[] result = new byte[count];
                byte[] data = new byte[count];
                byte[] tag;

                System.Array.Copy(input, offset, data, 0, count);

                result = ProcessData(data);

                // The tag is tagSize / 8 bytes long; with the default of 96 bits that is 12.
                tag = new byte[tagSize / 8];

                APP.f(state, tag);

                // The tag is only available through GetTag after TransformFinalBlock has run;
                // before that, state.y holds whatever it was initialised to.
                state.y = tag;

                return result;
            }

            /// <summary>
            /// Encrypts the specified input data.
            /// </summary>
            public override byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                return EncryptFinal(input, offset, count);
            }

            /// <summary>
            /// Gets the Tag value.
            /// </summary>
            /// <value>An authentication tag</value>
            public byte[] GetTag()
            {
                return state.y;
            }


            /// <summary>
            /// Sets the tag value - this is meaningless in a cipher, as it is output.
            /// </summary>
            /// <param name="tag">The tag value.</param>
            public void ApplyTag(byte[] tag)
            {
                //没有效果
            }
        }

        /// <summary>
        /// A class to perform decryption for AES-GCM.
        /// </summary>
        internal sealed class GcmDecryptor : GcmDecryptBase, IAeadTransform, ICryptoTransform, IDisposable
        {


            /// <summary>
            /// The GCM state.
            /// </summary>
            private GcmState state = new GcmState();

            /// <summary>
            /// The initialization vector.
            /// </summary>
            private byte[] iv = null;

            /// <summary>
            /// The aad.
            /// </summary>
            private byte[] aad = null;
            /// <summary>
            /// The tag.
            /// </summary>
            private byte[] tag = null;
            /// <summary>
            /// The tag length.
            /// </summary>
            private int tagSize = 96;


            internal GcmDecryptor(byte[] key, byte[] nonce, byte[] additionalData, byte[] expectedTag, int tagLength, int feedbackSize)
                : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
            {
                dar = true;
                das = true;
                day = true;
                state.dfd = new uint[64];
                iv = nonce;
                aad = additionalData;
                this.tag = expectedTag;
                tagSize = tagLength;
                state.w = AesCore.ExpandKey(key, state.dfd, new uint[64]);
            }

            /// <summary>
            /// Sets the Iv and the aad, and the tag length
            /// </summary>
            /// <param name="nonce">The initialization vector.</param>
            /// <param name="additionalData">The aad value.</param>
            /// <param name="expectedTag">The tag value.</param>
            /// <param name="tagLength">The tag length value.</param>
            public override void Initialize(byte[] nonce, byte[] additionalData, byte[] expectedTag, int tagLength)
            {
                iv = nonce;
                aad = additionalData;
                this.tag = expectedTag;
                tagSize = tagLength;
            }

            /// <summary>
            /// Decryption for GCM is buffered so it actually
            /// takes effect on the Final block.
            /// </summary>
            protected override void ProcessPendingBlock()
            {
                this.dav = this.ProcessData(this.dav);
            }

            /// <summary>
            /// Decrypts the specified input.
            /// </summary>
            protected byte[] ProcessData(byte[] input)
            {

                // Same reset rule as the encryptor: unless the state reports 2, it is reset and
                // the IV and associated data are loaded again before the data is processed.
                if (this.state.U != 2)
                {
                    //如果上次操作没有完成，
                    //需要复位，并设置IV和aad。
                    APP.y(this.state);
                    APP.K(this.state, iv);
                    APP.x(this.state, aad);
                }

                byte[] output = new byte[input.Length];
                // The argument order is the reverse of the encryptor's call: output comes before
                // input and the flag is false.
                APP.g(this.state, output, input, false);

                return output;
            }

            protected byte[] DecryptFinal(byte[] input, int offset, int count)
            {
                string message;
                // Only the upper bound is checked, as in the encryptor.
                if (offset + count > input.Length)
                    throw (new Exception("Offset and length combination goes beyond bounds of array."));

                // An empty tag would make the comparison loop below run zero times and accept
                // anything, so it is rejected first.
                if (this.tag.Length <= 0)
                {
                    throw new TlsException("Tag must be specified.");
                }

                message = "Failed to decrypt: invalid cipher/tag.";

                // The expected tag must be exactly tagSize / 8 bytes; with the default 96-bit tag
                // that is 12 bytes, so a 16-byte tag is rejected here before any decryption is
                // done.
                if (tagSize / 8 != this.tag.Length)
                {
                    throw new TlsException(2001, message);
                }

                byte[] result = new byte[count];
                byte[] data = new byte[count];


                byte[] plain;
                byte[] computedTag = new byte[this.tag.Length];
                int i;

                System.Array.Copy(input, offset, data, 0, count);

                // The ciphertext is decrypted before the tag is checked, but the plaintext is only
                // returned once the computed tag matches.
                result = this.ProcessData(data);
                APP.f(state, computedTag);
                //检查标签是否一致
                int difference = 0;
                // Compares every tag byte and ORs the differences together instead of returning at
                // the first mismatch, so the time taken does not depend on where the tags first
                // differ.
                for (i = 0; i < this.tag.Length; i++)
                {
                    difference |= computedTag[i] ^ this.tag[i];
                }
                // A single mismatched bit in any byte makes difference non-zero, and the decrypted
                // result is then discarded and the same message is thrown as for a wrong tag
                // length.
                if (difference != 0)
                {
                    throw new TlsException(2001, message);
                }

                plain = result;

                return plain;
            }

            /// <summary>
            /// Decrypts the specified input data.
            /// </summary>
            public override byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                return DecryptFinal(input, offset, count);
            }

            /// <summary>
            /// Gets the tag value.
            /// </summary>
            /// <value>An authentication tag</value>
            public byte[] GetTag()
            {
                return this.tag;
            }

            /// <summary>
            /// Sets the tag value used to verify the decrypted data.
            /// </summary>
            /// <param name="expectedTag">The tag value.</param>
            public void SetTag(byte[] expectedTag)
            {
                this.tag = expectedTag;
            }
        }
    }
}
