/*
 * Wraps a compressed IStreamSource as a decompressing one. Read asks the Inflater for output, and
 * when there is none and IsLastBlock() is true, it refills inputBuffer from baseStream through
 * FillAndVerify. An optional Crc32Calculator sees every decompressed byte and is checked against
 * expectedCrc on Close. Subclasses can check a trailer by overriding VerifyFooter and reading it
 * with ReadFooter and ReadBigEndian.
 */
namespace SqlFunctions
{
    internal class InflaterStream : IStreamSource, ISizeProvider
    {
        internal protected bool isClosed;
        internal protected Inflater inflater;
        internal protected byte[] inputBuffer;
        internal protected int bytesRead;
        internal protected IStreamSource baseStream;
        internal protected long totalBytes = 0L;
        internal protected IByteStream checksum = null;
        /// <summary>
        /// An expectedCrc of 0 turns the Close check off even when checksum exists.
        /// </summary>
        internal int expectedCrc = 0;
        private byte[] singleByte = new byte[1];
        internal protected bool leaveOpen = false;
        private bool returnOnEmptyRead = false;
        private bool stopOnEmptyInput = false;

        public void SetLeaveOpen(bool value)
        {
            leaveOpen = value;
        }

        public InflaterStream(IStreamSource source, Inflater inflater, int bufferSize)
        {
            baseStream = source;
            this.inflater = inflater;
            bytesRead = 0;
            inputBuffer = new byte[bufferSize];
            expectedCrc = 0;
            this.isClosed = false;
        }

        /// <summary>
        /// Without verify, checksum stays null and expectedCrc stays 0, so no CRC is checked.
        /// </summary>
        public InflaterStream(IStreamSource source, Inflater inflater, int bufferSize, int crc, bool verify)
        {
            baseStream = source;
            this.inflater = inflater;
            bytesRead = 0;
            inputBuffer = new byte[bufferSize];

            if (verify)
            {
                checksum = new Crc32Calculator();
                expectedCrc = crc;
            }

            this.isClosed = false;
        }

        public override int PeekEof()
        {
            if (this.isClosed)
            {
                throw new System.IO.IOException("Input stream was already closed.");
            }

            int result;

            // Returns 0 once the inflater is finished and 1 otherwise, without reading any input.
            if (inflater.IsFinished())
            {
                result = 0;
            }
            else
            {
                result = 1;
            }

            return result;
        }

        public override void Close()
        {
            if (this.isClosed)
            {
                return;
            }

            if (expectedCrc != 0)
            {
                if (checksum != null)
                {
                    // The cast reads expectedCrc as unsigned, so -1 is compared as 4294967295
                    // against the value from checksum.Length().
                    if ((long)(uint)expectedCrc != checksum.Length())
                    {
                        throw new CryptoException(127, "The CRC checksum is incorrect.");
                    }
                }
            }

            // The footer is checked only when decoding reached its end. A thrown CRC or footer
            // error leaves isClosed false and baseStream open.
            if (inflater.IsFinished())
            {
                VerifyFooter();
            }

            // The base stream is closed only when leaveOpen is false.
            if (!leaveOpen)
            {
                baseStream.Close();
            }

            this.isClosed = true;
        }

        internal protected int FillAndVerify()
        {
            // totalBytes counts the raw compressed bytes taken from baseStream, including footer
            // bytes read in ReadFooter.
            bytesRead = baseStream.Read(inputBuffer, 0, inputBuffer.Length);
            totalBytes += bytesRead;

            if (this.stopOnEmptyInput && bytesRead <= 0)
            {
                return 0;
            }

            // A negative read means the base stream ended before the compressed data did;
            // OnEndedEarly then throws code 150 by default.
            if (bytesRead < 0)
            {
                inflater.OnEndedEarly();
            }
            else if (bytesRead > -1)
            {
                inflater.SetInput(inputBuffer, 0, bytesRead);
            }

            return bytesRead;
        }

        public override int ReadByte()
        {
            int read = Read(this.singleByte, 0, 1);
            int value;

            if (read > 0)
            {
                value = this.singleByte[0] & 0xFF;
            }
            else
            {
                value = -1;
            }

            return value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (this.isClosed)
            {
                throw new System.IO.IOException("Input stream was already closed.");
            }

            // A count of 0 passes this check and reaches Inflate, which throws code 199.
            if (offset < 0 || offset + count > buffer.Length)
            {
                throw new System.Exception("Array index out of bounds.");
            }

            while (true)
            {
                int inflated = inflater.Inflate(buffer, offset, count);

                // The CRC is fed decompressed bytes, so it describes the output rather than the
                // compressed input.
                if (checksum != null)
                {
                    checksum.Write(buffer, offset, inflated);
                }

                if (inflated > 0)
                {
                    return inflated;
                }
                else if (inflater.IsFinished())
                {
                    // Returning -1, not 0, signals the end of data once the inflater is finished.
                    return -1;
                }
                else if (inflater.IsLastBlock())
                {
                    try
                    {
                        int filled = FillAndVerify();

                        // When returnOnEmptyRead has been set by SetVerifyChecksum(true), an empty
                        // refill returns 0 instead of looping back to the inflater.
                        if (filled == 0 && returnOnEmptyRead)
                        {
                            return 0;
                        }
                    }
                    catch (CryptoException ex)
                    {
                        if (inflated > 0)
                        {
                            return inflated;
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
                else
                {
                    // Reaching here means the inflater produced nothing, is not finished and
                    // IsLastBlock() is false, which Read treats as an internal error.
                    throw new CryptoException(199, "Internal error.");
                }
            }
        }

        public override long Skip(long count)
        {
            var scratch = new byte[1000];
            int read;
            long requested = count;

            // Example: a count of 2500 reads 1000, 1000 and 500 bytes and returns 2500. If Read
            // returns -1 first, the number of bytes skipped so far is returned.
            while ((read = Read(scratch, 0, (int)(count > 1000L ? 1000L : count))) > 0)
            {
                count -= read;

                if (count == 0L)
                {
                    return requested;
                }
            }

            long skipped = requested - count;
            return skipped;
        }

        public long GetTotalBytes()
        {
            long total = totalBytes;
            return total;
        }

        public void SetVerifyChecksum(bool value)
        {
            returnOnEmptyRead = value;
        }

        internal protected int ReadBigEndian(byte[] data, int offset, int count)
        {
            int value = 0;

            for (int i = count - 1; i >= 0; i--)
            {
                // The byte at offset + count - 1 becomes the most significant, so the bytes 0x78
                // 0x56 0x34 0x12 give 0x12345678.
                value = (value << 8) + (data[offset + i] & 0xFF);
            }

            int result = value;
            return result;
        }

        internal protected virtual void VerifyFooter()
        {
        }

        internal protected byte[] ReadFooter(int count)
        {
            var footer = new byte[count];
            // Footer bytes are taken first from input the inflater already holds, then one byte at
            // a time from baseStream. Running out before count bytes raises code 127.
            byte[] stored = inflater.ReadStoredBytes(count);
            HelperUtilities.CopyIfNonEmpty(stored, 0, footer, 0, stored.Length);

            if (stored.Length < count)
            {
                try
                {
                    for (int i = stored.Length; i < count; i++)
                    {
                        int value = baseStream.ReadByte();
                        totalBytes++;

                        if (value == -1)
                        {
                            throw new CryptoException(127, "The footer is truncated or absent.");
                        }

                        footer[i] = (byte)value;
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new CryptoException(127, "The footer is truncated or absent.");
                }
            }

            byte[] result = footer;
            return result;
        }
    }
}
