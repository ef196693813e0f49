/*
 * Encodes input with a PpmdModel, writing a two-byte parameter header and the model's output into
 * bitOutput and copying the result to the caller through CopyOutput. State 0 writes the header,
 * creates the model after checking model.b(0L), and falls into state 3. State 3 runs model.W once
 * per call and moves to 2 when it returns 1. State 1 runs the model once more, writing the header
 * first if state 3 never ran, and sets 2.
 */
namespace SqlFunctions
{
    internal sealed class PpmdStreamEncoder : EncoderBase
    {
        private PpmdModel model;
        private bool started = false;
        private int order = 16;
        private int memorySize = 64;

        public PpmdStreamEncoder(int order, int memorySize)
        {
            this.order = order;
            this.memorySize = memorySize;
            bitOutput = new BitWriter();
            state = 0;
            this.totalBytes = 0L;
            inputBuffer = new byte[65535];
            stage = 0;
            this.resetFlag = 0;
            Reset();
        }

        public override int EncodeBlock(byte[] buffer, int offset, int count)
        {
            try
            {
                switch (state)
                {
                    case 0:
                        {
                            // order - 1 fills the low 4 bits and memorySize - 1 the bits above
                            // them. For example, order 16 with memorySize 64 gives 15 | 1008 =
                            // 0x03FF, written as 0xFF then 0x03.
                            int header = 65535 & ((order - 1) | (((memorySize - 1) << 4)));
                            bitOutput.WriteBits(header & 255, 8);
                            bitOutput.WriteBits((header >> 8) & 255, 8);
                            model = new PpmdModel(order, memorySize);

                            if (!model.b(0L))
                            {
                                // This code-153 exception is caught below and rethrown as code
                                // 101.
                                throw new CryptoException(153, "Memory allocation for PPMd failed!");
                            }

                            state = 3;
                            goto case 3;
                        }

                    case 3:
                        {
                            // started records that the header has been written, so state 1 doesn't
                            // write it a second time.
                            started = true;
                            var context = new PpmdModel.PpmdRangeContext(this);
                            int result = model.W(context, bitOutput);
                            int copied = CopyOutput(buffer, offset, count);

                            if (result == 1)
                            {
                                state = 2;
                            }

                            return copied;
                        }

                    case 1:
                        {
                            if (!started)
                            {
                                int header = 65535 & ((order - 1) | (((memorySize - 1) << 4)));
                                bitOutput.WriteBits(header & 255, 8);
                                bitOutput.WriteBits((header >> 8) & 255, 8);
                            }

                            if (model == null)
                            {
                                model = new PpmdModel(order, memorySize);

                                if (!model.b(0L))
                                {
                                    throw new CryptoException(153, "Memory allocation for PPMd failed!");
                                }
                            }

                            // Here the model runs with a context not tied to this encoder, and
                            // state becomes 2 whatever W returns.
                            var context = new PpmdModel.PpmdRangeContext();
                            model.W(context, bitOutput);

                            int copied = CopyOutput(buffer, offset, count);
                            state = 2;
                            started = false;
                            return copied;
                        }
                }
            }
            catch (System.Exception)
            {
                throw new CryptoException(101, "Error encoding data.");
            }

            return 0;
        }
    }
}
