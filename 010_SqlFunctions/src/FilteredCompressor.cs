/*
 * Feeds caller data to an EncoderBase in slices of at most 1000 bytes. It repeatedly pulls encoded
 * output into a 4096-byte buffer, which ApplyFilter optionally transforms and writes to output.
 * Finish requests a flush and keeps pulling until the encoder reports the flush complete.
 * FinishStream marks the encoder finished, pulls until the encoder is back in its reset state, and
 * then writes the bytes from FinishOutput. WriteShort, WriteInt and WriteLong write straight to
 * output, bypassing the encoder.
 */
namespace SqlFunctions
{
    internal class FilteredCompressor
    {
        internal protected ZipCipherKeys filter = null;
        private byte[] buffer = null;
        internal protected EncoderBase encoder = null;
        internal protected IStreamReader output = null;

        public FilteredCompressor(IStreamReader output, EncoderBase encoder)
        {
            this.output = output;
            buffer = new byte[4096];
            this.encoder = encoder;
        }

        public FilteredCompressor(IStreamReader output) : this(output, new DeflateEncoder())
        {
        }

        public IStreamReader GetOutput()
        {
            IStreamReader result = output;
            return result;
        }

        public void SetLevel(int level)
        {
            if (encoder is DeflateEncoder)
            {
                ((DeflateEncoder)encoder).Rc(level);
            }
        }

        private int EncodeChunk()
        {
            int count = encoder.EncodeBlock(buffer, 0, buffer.Length);
            ApplyFilter(buffer, count);
            int result = count;
            return result;
        }

        public void ApplyFilter(byte[] data, int count)
        {
            if (this.filter != null)
            {
                for (int i = 0; i < count; i++)
                {
                    // filter.q() is read first, then filter.o is given the unfiltered byte, and
                    // only after that is the byte in data replaced.
                    var encrypted = (byte)(data[i] ^ this.filter.q());
                    this.filter.o(data[i]);
                    data[i] = encrypted;
                }
            }

            if (count > 0)
            {
                output.Write(data, 0, count);
            }
        }

        public virtual void Write2(byte[] data, int offset, int count)
        {
            while (count > 0)
            {
                // Example: a count of 2500 is encoded as slices of 1000, 1000 and 500 bytes.
                int chunk = count < 1000 ? count : 1000;
                encoder.SetInput(data, offset, chunk);

                while (!encoder.IsInputConsumed())
                {
                    // A pull that yields no bytes is accepted only if the input is consumed;
                    // otherwise the loop could never advance, so it throws.
                    if (EncodeChunk() <= 0)
                    {
                        if (!encoder.IsInputConsumed())
                        {
                            throw new System.IO.IOException("Failed to deflate input.");
                        }
                    }
                }

                offset += chunk;
                count -= chunk;
            }
        }

        public virtual void Finish()
        {
            encoder.BeginFlush();

            while (!encoder.IsFlushComplete())
            {
                EncodeChunk();
            }

            output.Finish();
        }

        public virtual void FinishStream()
        {
            encoder.MarkFinished();

            while (!encoder.IsReset())
            {
                // Same guard as in Write2: getting no output while the encoder is not yet reset
                // raises code 199.
                if (EncodeChunk() <= 0)
                {
                    if (!encoder.IsReset())
                    {
                        throw new CryptoException(199, "Unable to deflate all input.");
                    }
                }
            }

            int count = encoder.FinishOutput(buffer, 0, buffer.Length);

            if (count > 0)
            {
                output.Write(buffer, 0, count);
            }

            output.Finish();
        }

        public virtual void Flush()
        {
            output.Flush();
        }

        protected internal void WriteShort(int value)
        {
            output.WriteByte((byte)value);
            output.WriteByte((byte)(value >> 8));
        }

        protected internal void WriteInt(int value)
        {
            // Values are written little-endian: WriteInt(0x12345678) writes 0x78, 0x56, 0x34,
            // 0x12, and WriteLong writes its low four bytes first.
            WriteShort(value);
            WriteShort(value >> 16);
        }

        protected internal void WriteLong(long value)
        {
            WriteInt((int)value);
            WriteInt((int)(value >> 32));
        }
    }
}
