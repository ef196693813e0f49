/*
 * Decodes DEFLATE data as a resumable state machine. SetInput hands compressed bytes to a
 * BitReader, and Inflate alternates between copying decoded bytes out of a 32 KiB SlidingWindow
 * and calling DecodeBlock for more. blockType records the step within the current block (0 header,
 * 1 and 2 stored lengths, 3 stored copy, 6 dynamic table, 8 Huffman data, 7 done). pendingState
 * records the step within one Huffman symbol, so a step that lacks input returns false and the
 * next call resumes at the same point.
 */
namespace SqlFunctions
{
    internal class Inflater
    {
        internal protected int blockType;
        internal int pendingState;
        /// <summary>
        /// These static tables are filled by InitializeTables from each constructor. DistBase and
        /// DistExtra have 32 slots but receive 30 values, so indexes 30 and 31 stay 0.
        /// </summary>
        internal protected static int[] LengthBase = new int[29];
        internal protected static int[] LengthExtra = new int[29];
        internal protected static int[] DistBase = new int[32];
        internal protected static int[] DistExtra = new int[32];
        internal protected BitReader bitReader;
        internal protected SlidingWindow window;
        internal protected int inputCount;
        internal protected int totalOutput;
        private DynamicHuffman dynamicHuffman;
        private HuffmanTree literalTree;
        private HuffmanTree distanceTree;
        internal protected virtual void InitializeTables()
        {
            int[] lengthBase =
            {
                3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
                35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
            };
            int[] lengthExtra =
            {
                0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
                3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
            };
            int[] distBase =
            {
                1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
                257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
            };
            int[] distExtra =
            {
                0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
                7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
            };

            System.Array.Copy(lengthBase, LengthBase, lengthBase.Length);
            System.Array.Copy(lengthExtra, LengthExtra, lengthExtra.Length);
            System.Array.Copy(distBase, DistBase, distBase.Length);
            System.Array.Copy(distExtra, DistExtra, distExtra.Length);
        }

        /// <summary>
        /// extraBits, length and distance hold a partly decoded match between calls. This lets
        /// DecodeHuffman resume at pendingState 11, 12 or 13 without reading the earlier bits
        /// again.
        /// </summary>
        internal int extraBits = 0;
        internal int length = 0;
        internal int distance = 0;
        /// <summary>
        /// storedLength counts the bytes of the current stored block that are still to be copied.
        /// </summary>
        internal int storedLength = 0;
        /// <summary>
        /// lastBlock is taken from the low header bit and checked when the next header would be
        /// read, which is the only place blockType becomes 7.
        /// </summary>
        private bool lastBlock = false;

        public Inflater()
        {
            InitializeTables();
            this.inputCount = 0;
            totalOutput = 0;
            bitReader = new BitReader();
            window = new SlidingWindow(32768);
            this.blockType = 0;
        }

        public bool IsFinished()
        {
            // blockType 7 is reached only from state 0 after a block flagged as last has ended,
            // and window.G() must also be 0.
            bool finished = ((this.blockType == 7) && (window.G() == 0));
            return finished;
        }

        public int GetWindowByte()
        {
            int value = window.G();
            return value;
        }

        public bool IsLastBlock()
        {
            bool result = bitReader.y();
            return result;
        }

        private bool DecodeHuffman()
        {
            int symbol;
            // free starts from window.r(), and the loop runs only while it is at least 258, the
            // longest DEFLATE match length. Each literal and each match lowers it.
            int free = window.r();

            while (free >= 258)
            {
                switch (pendingState)
                {
                    case 10:
                        // Masking with -256 keeps symbols 0 through 255, which are literal bytes
                        // passed to window.e one at a time.
                        while (((symbol = literalTree.e(bitReader)) & -256) == 0)
                        {
                            window.e(symbol);

                            // Returning true with pendingState still 10 lets the next call carry
                            // on with the next symbol.
                            if ((free = free - 1) < 258)
                            {
                                return true;
                            }
                        }

                        if (symbol == -1)
                        {
                            return false;
                        }
                        else if (symbol == 256)
                        {
                            // Symbol 256 ends the block, and blockType 0 makes the next
                            // DecodeBlock read a new header.
                            blockType = 0;
                            return true;
                        }

                        // Symbols 257 to 285 index the length tables at symbol - 257. For example,
                        // symbol 266 gives base 13 with 1 extra bit, so a length of 13 or 14.
                        length = LengthBase[symbol - 257];
                        extraBits = LengthExtra[symbol - 257];
                        pendingState = 11;
                        goto case 11;

                    case 11:
                        if (extraBits > 0)
                        {
                            int bits = bitReader.e(extraBits);

                            // A negative result returns false with pendingState 11, so the same
                            // extra bits are requested again once more input arrives.
                            if (bits < 0)
                            {
                                return false;
                            }

                            length += bits;
                            bitReader.x(extraBits);
                        }

                        pendingState = 12;
                        goto case 12;

                    case 12:
                        symbol = distanceTree.e(bitReader);

                        if (symbol == -1)
                        {
                            return false;
                        }

                        // Example: distance symbol 4 gives base 5 and 1 extra bit, so a distance
                        // of 5 or 6.
                        distance = DistBase[symbol];
                        extraBits = DistExtra[symbol];
                        pendingState = 13;
                        goto case 13;

                    case 13:
                        // When free is smaller than the match, returning true keeps pendingState
                        // at 13 and leaves the distance extra bits unread, so the match is
                        // completed on a later call.
                        if (length > free)
                        {
                            return true;
                        }

                        if (extraBits > 0)
                        {
                            int bits = bitReader.e(extraBits);
                            if (bits < 0)
                            {
                                return false;
                            }

                            distance += bits;
                            bitReader.x(extraBits);
                        }

                        window.a(length, distance);
                        free -= length;
                        pendingState = 10;
                        break;
                }
            }

            return true;
        }

        protected internal virtual bool DecodeBlock()
        {
            int header, type, complement, copied;

            try
            {
                switch (this.blockType)
                {
                    case 7:
                        {
                            return false;
                        }

                    case 0:
                        {
                            if (this.lastBlock)
                            {
                                this.blockType = 7;
                                return false;
                            }

                            // The header holds the final-block flag in bit 0 and the block type in
                            // the bits above it: 0 stored, 1 fixed Huffman, 2 dynamic Huffman.
                            // Type 3 falls to the default branch and throws. Example: 5 means a
                            // final block of type 2.
                            header = bitReader.y(3);

                            // A result of -1 returns false with blockType still 0, so the header
                            // is retried on the next call.
                            if (header == -1)
                            {
                                return false;
                            }

                            this.lastBlock = (header & 0x01) == 0x01;
                            type = header >> 1;

                            switch (type)
                            {
                                case 0:
                                    {
                                        bitReader.q();
                                        this.blockType = 1;
                                        break;
                                    }

                                case 1:
                                    {
                                        // Fixed Huffman blocks skip table building and go straight
                                        // to state 8.
                                        literalTree = HuffmanTree.T();
                                        distanceTree = HuffmanTree.x();
                                        pendingState = 10;
                                        this.blockType = 8;
                                        break;
                                    }

                                case 2:
                                    {
                                        this.blockType = 6;
                                        dynamicHuffman = new DynamicHuffman();
                                        break;
                                    }

                                default:
                                    {
                                        throw new CryptoException(101, "Unknown block type.");
                                    }
                            }

                            return true;
                        }

                    case 1:
                        {
                            storedLength = bitReader.y(16);

                            if (storedLength == -1)
                            {
                                return false;
                            }

                            this.blockType = 2;
                            goto case 2;
                        }

                    case 2:
                        {
                            complement = bitReader.y(16);

                            if (complement == -1)
                            {
                                return false;
                            }

                            // The complement must match: a stored length of 5 (0x0005) requires
                            // 0xFFFA.
                            if (complement != (storedLength ^ 0xFFFF))
                            {
                                throw new CryptoException(101, "Bad length.");
                            }

                            this.blockType = 3;
                            goto case 3;
                        }

                    case 3:
                        {
                            // The count returned by window.S is subtracted, so a partial copy
                            // leaves state 3 to finish the rest on later calls.
                            copied = window.S(bitReader, storedLength);
                            storedLength -= copied;

                            if (storedLength == 0)
                            {
                                this.blockType = 0;
                                return true;
                            }

                            return !bitReader.y();
                        }

                    case 6:
                        {
                            // State 6 repeats until dynamicHuffman.S returns true; the trees it
                            // built are then used for this block's data.
                            if (!dynamicHuffman.S(bitReader))
                            {
                                return false;
                            }

                            literalTree = dynamicHuffman.e();
                            distanceTree = dynamicHuffman.T();
                            this.blockType = 8;
                            pendingState = 10;
                            goto case 8;
                        }

                    case 8:
                        {
                            return DecodeHuffman();
                        }

                    default:
                        {
                            throw new CryptoException(199, "End of case statement!");
                        }
                }
            }
            catch (System.Exception)
            {
                // Every exception inside, including the CryptoExceptions thrown above, surfaces
                // here as code 101 with this general message.
                throw new CryptoException(101, "Error decoding compressed data.");
            }
        }

        public void SetInput(byte[] data, int offset, int count)
        {
            bitReader.x(data, offset, count);
            this.inputCount += count;
        }

        public int Inflate(byte[] buffer, int offset, int count)
        {
            int total, copied, result;

            // A count of 0 is rejected, so callers must never ask for an empty read.
            if (count <= 0)
            {
                throw new CryptoException(199, "Can't inflate <= 0 bytes of input!");
            }

            total = 0;

            do
            {
                // Each round first copies whatever window.h provides into the caller's buffer and
                // then decodes more. Once the buffer is full, DecodeBlock keeps running while
                // window.G() is at most 0 and it returns true, and then the count is returned.
                copied = window.h(buffer, offset, count);
                offset += copied;
                total += copied;
                this.totalOutput += copied;
                count -= copied;

                if (count == 0)
                {
                    while (window.G() <= 0 && DecodeBlock())
                    {
                    }

                    result = total;
                    return result;
                }
            } while (DecodeBlock() || window.G() > 0);

            // The loop ends once DecodeBlock returns false and window.G() is no longer positive.
            // The bytes copied so far are returned, which may be 0.
            result = total;
            return result;
        }

        public int GetInputAvailable()
        {
            int available = bitReader.e();
            return available;
        }

        public byte[] ReadStoredBytes(int count)
        {
            // count is reduced to GetInputAvailable(); InflaterStream.ReadFooter then reads any
            // missing footer bytes from its base stream.
            if (count > GetInputAvailable())
            {
                count = GetInputAvailable();
            }

            var data = new byte[count];
            bitReader.q();
            bitReader.e(data, 0, data.Length);
            byte[] result = data;
            return result;
        }

        public virtual void OnEndedEarly()
        {
            // Called by InflaterStream when its base stream read returns a negative count;
            // subclasses may override it.
            throw new CryptoException(150, "Deflated stream ends early.");
        }
    }
}
