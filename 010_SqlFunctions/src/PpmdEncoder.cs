/*
 * Drives a MatchEncoder through the EncoderBase state machine. The first EncodeBlock creates it,
 * and every later call in state 3 feeds it all input bytes; state 1 calls its M() and marks the
 * flush done. Encoded bytes come back through this class's IByteSink.Write, which forwards them to
 * the chained sink and counts them, so EncodeBlock itself returns 0 every time.
 */
namespace SqlFunctions
{
    internal sealed class PpmdEncoder : EncoderBase, IChainedTarget, IByteSink
    {
        private int order = 16;
        private MatchEncoder encoder = null;
        private IByteSink sink = null;

        public PpmdEncoder(int order)
        {
            this.order = order;
            state = 0;
            // bitOutput must exist before Reset, because Reset resets it.
            bitOutput = new BitWriter();
            Reset();
        }

        public override int EncodeBlock(byte[] buffer, int offset, int count)
        {
            try
            {
                switch (state)
                {
                    case 0:
                        state = 3;
                        // count, the size of the caller's buffer, is passed to the MatchEncoder,
                        // and 4096 is used instead when it is 0 or less.
                        encoder = new MatchEncoder(null, order, this, count > 0 ? count : 4096);
                        goto case 3;

                    case 3:
                        if (!this.IsInputConsumed())
                        {
                            while (true)
                            {
                                int value = ReadInputByte();

                                if (value == -1)
                                {
                                    break;
                                }

                                encoder.F(value);
                            }
                        }

                        return 0;

                    case 1:
                        if (encoder == null)
                        {
                            encoder = new MatchEncoder(null, order, this, count);
                        }

                        encoder.M();
                        state = 2;
                        return 0;
                }
            }
            catch (System.Exception)
            {
                // Any failure is rethrown as code 104.
                throw new CryptoException(104, "Error encoding data.");
            }

            return 0;
        }

        public void Chain(IByteSink target)
        {
            sink = target;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (sink != null)
            {
                sink.Write(buffer, offset, count);
            }

            this.totalBytes += count;
        }
    }
}
