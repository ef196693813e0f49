/*
 * Reads compressed bytes from baseInput, decompresses them through a GzipDecompressor and hands
 * out the result, feeding every produced block to checksum when one is set. ReadChunk pulls output
 * from the inflater and calls FillInput to refill it whenever more input is needed. totalIn counts
 * every byte consumed. CloseStream checks expectedCrc, lets subclasses read a trailer through
 * ReadTrailer and ReadFooter, and closes baseInput when closeBaseStream is set. After closing,
 * every read throws IOException.
 */
using System;
using System.IO;

namespace SqlFunctions {
    internal class InflaterInputStream:StreamWrapper2,hXl {
        protected internal bool closed;
        protected internal GzipDecompressor inflater;
        protected internal byte[] inputBuffer;
        protected internal int inputCount;
        protected internal long totalIn;
        protected internal hCF checksum;
        internal int expectedCrc;
        private byte[] singleByte;
        protected internal bool closeBaseStream;
        protected internal StreamWrapper2 baseInput;
        private bool stopOnEmpty;
        private bool eofMode;

        /// <summary>
        /// Returns 0 when inflater.I() is true and 1 otherwise, never a byte count.
        /// </summary>
        public override int RemainingLength() {
            int available;
            bool check = !closed;
            if (!check) {
                throw new IOException("Input stream was already closed.");
            }
            check = !(inflater.I());
            if (!check) {
                available = 0;
            } else {
                available = 1;
            }
            return available;
        }

        public override void CloseStream() {
            if (!closed) {
                // A zero expectedCrc or a null checksum skips the check. Otherwise both values are
                // compared as unsigned 32-bit numbers, and a mismatch throws code 127 before the
                // trailer or the base stream is touched.
                bool check = expectedCrc == 0;
                if (!check) {
                    check = checksum == null;
                    if (!check) {
                        check = (uint) expectedCrc == checksum.GetPosition();
                        if (!check) {
                            throw new TlsException(127,"The CRC checksum is incorrect.");
                        }
                    }
                }
                check = !(inflater.I());
                if (!check) {
                    ReadTrailer();
                }
                check = !(closeBaseStream);
                if (!check) {
                    baseInput.CloseStream();
                }
                closed = true;
            }
        }

        /// <summary>
        /// In eofMode an empty or negative read returns 0 without telling the inflater. Otherwise a
        /// negative count goes to inflater.V() and anything else goes to inflater.D() as new input.
        /// </summary>
        protected internal int FillInput() {
            inputCount = baseInput.ReadChunk(inputBuffer,0,inputBuffer.Length);
            totalIn += inputCount;
            int result;
            bool check = !eofMode || inputCount > 0;
            if (!check) {
                result = 0;
            } else {
                check = inputCount >= 0;
                if (!check) {
                    inflater.V();
                } else {
                    inflater.D(inputBuffer,0,inputCount);
                }
                result = inputCount;
            }
            return result;
        }

        /// <summary>
        /// Gives 0 to 255 for a byte and -1 when ReadChunk returns nothing.
        /// </summary>
        public override int ReadByte() {
            int read = ReadChunk(singleByte,0,1);
            int result;
            bool none = read <= 0;
            if (!none) {
                result = singleByte[0] & 255;
            } else {
                result = - 1;
            }
            return result;
        }

        public override int ReadChunk(byte[] buffer,int offset,int count) {
            int produced,filled;
            bool check = !closed;
            if (!check) {
                throw new IOException("Input stream was already closed.");
            }
            check = offset >= 0 && !(offset + count > buffer.Length);
            if (!check) {
                throw new Exception("Array index out of bounds.");
            }
            // The loop ends in one of three ways. The inflater yields bytes, which are returned;
            // inflater.I() turns true, which returns -1; or a refill reads nothing while
            // stopOnEmpty is set, which returns 0. When inflater.f() is false no refill is tried,
            // and code 199 is thrown.
            while (true) {
                produced = inflater.W(buffer,offset,count);
                check = checksum == null;
                if (!check) {
                    checksum.WriteRaw(buffer,offset,produced);
                }
                check = produced <= 0;
                if (!check) {
                    return produced;
                }
                check = !(inflater.I());
                if (!check) {
                    return - 1;
                }
                check = !(inflater.f());
                if (!check) {
                    try {
                        filled = FillInput();
                        check = filled != 0 || !(stopOnEmpty);
                        if (!check) {
                            return 0;
                        }
                    } catch (TlsException) {
                        check = produced <= 0;
                        if (!check) {
                            return produced;
                        }
                        throw;
                    }
                } else {
                    throw new TlsException(199,"Internal error.");
                }
            }
        }

        /// <summary>
        /// Skips by reading into a 1000-byte scratch buffer and returns how many bytes were really
        /// skipped. Asking for 2500 with 1800 left reads 1000, then 800, then nothing, and returns
        /// 1800.
        /// </summary>
        public override long SeekTo(long count) {
            byte[] skipBuffer = new byte[1000];
            int read;
            long requested = count;
            while ((read = ReadChunk(skipBuffer,0,(int) (count > 1000L?1000L:count))) > 0) {
                count -= read;
                bool more = !(count == 0L);
                if (!more) {
                    return requested;
                }
            }
            return requested - count;
        }

        /// <summary>
        /// Includes footer bytes that ReadFooter reads one at a time from baseInput.
        /// </summary>
        public long GetLength() {
            long length = totalIn;
            return length;
        }

        /// <summary>
        /// Builds the value from the last byte down, so 01 02 03 04 yields 0x04030201. Four bytes
        /// with the top bit set give a negative int, which callers mask.
        /// </summary>
        protected internal int ReadLittleEndian(byte[] data,int offset,int length) {
            int value = 0;
            for (int i = length - 1; i >= 0; i--) {
                value = (value << 8) + (data[offset + i] & 255);
            }
            return value;
        }

        protected internal virtual void ReadTrailer() {}

        /// <summary>
        /// Bytes returned by inflater.x(size) come first, and the rest are read one at a time from
        /// baseInput. An end of stream or an IOException there throws code 127.
        /// </summary>
        protected internal byte[] ReadFooter(int size) {
            byte[] footer = new byte[size];
            byte[] buffered = inflater.x(size);
            ArrayHelper.y(buffered,0,footer,0,buffered.Length);
            bool complete = buffered.Length >= size;
            if (!complete) {
                try {
                    for (int i = buffered.Length; i < size; i++) {
                        int value = baseInput.ReadByte();
                        totalIn++;
                        bool check = !(value == - 1);
                        if (!check) {
                            throw new TlsException(127,"The footer is truncated or absent.");
                        }
                        footer[i] = (byte) value;
                    }
                } catch (IOException) {
                    throw new TlsException(127,"The footer is truncated or absent.");
                }
            }
            return footer;
        }
    }
}
