/*
 * Compresses data passed in through SetInput and Process, and forwards every non-empty chunk of
 * compressed output to an optional IRawSender. Process builds the compressing stream lazily over a
 * ByteCollector, choosing gzip, zlib or raw framing from Mode. It drops that stream after a
 * finishing call, so the next call starts a fresh one. Finish runs the final Process with
 * capturing on, so GetOutput can return the bytes of that last call.
 */
namespace SqlFunctions
{
    internal sealed class DeflateStreamWriter : NetworkComponent
    {
        public int Mode = 0;
        private byte[] pendingInput = null;
        private IRawSender sender = null;
        private ByteCollector outputBuffer = null;
        private IStreamSource stream = null;
        private bool capturing = false;
        private ByteBuffer5 captured = new ByteBuffer5();
        private int level = 4;
        private bool finalBlock = false;

        /// <summary>
        /// target is kept only when it implements IRawSender; otherwise output is still produced
        /// but is not forwarded anywhere.
        /// </summary>
        public DeflateStreamWriter(object target, object owner) : base(owner)
        {
            if (target is IRawSender)
            {
                sender = (IRawSender)target;
            }
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        public void SetFinalBlock(bool value)
        {
            this.finalBlock = value;
        }

        public void SetMode(int value)
        {
            this.Mode = value;
        }

        private IStreamSource CreateStream(System.IO.Stream output)
        {
            ZlibDeflateBase deflater = null;

            if (this.Mode == GzipMode)
            {
                deflater = new GzipOutputStream((IStreamSource)output);
            }
            else if (this.Mode == ZlibMode)
            {
                deflater = new ZlibDeflateStream((IStreamSource)output);
            }
            else if (this.Mode == RawMode)
            {
                deflater = new ZlibDeflateBase((IStreamSource)output);
            }

            // Level and finalBlock reach the deflater only here, when the stream is created.
            // SetLevel, SetFinalBlock and SetMode therefore take effect only if called before the
            // first Process of a stream.
            if (deflater != null)
            {
                deflater.J(this.finalBlock);
                deflater.e(level);
            }

            IStreamSource result = new WriteOnlyStream(deflater);
            return result;
        }

        public void Process(bool finish)
        {
            try
            {
                if (stream == null)
                {
                    if (outputBuffer == null)
                    {
                        outputBuffer = new ByteCollector();
                    }

                    stream = this.CreateStream(outputBuffer);
                }

                // pendingInput is written once and then cleared, so calling Process again without
                // SetInput writes nothing new but still drains any output.
                if (pendingInput != null && pendingInput.Length > 0)
                {
                    stream.Write(pendingInput, 0, pendingInput.Length);
                    pendingInput = null;
                }

                // After closing, stream becomes null, so the next Process builds a new stream from
                // the current settings.
                if (finish)
                {
                    stream.jO();
                    stream.Close();
                    stream = null;
                }

                byte[] output = outputBuffer.d();
                HandleOutput(output);

                // A finishing call also drops outputBuffer; otherwise C() is called on it so the
                // next call can reuse it.
                if (finish)
                {
                    outputBuffer = null;
                }
                else
                {
                    outputBuffer.C();
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        public void SetInput(byte[] data)
        {
            pendingInput = data;
        }

        private void HandleOutput(byte[] data)
        {
            if (data != null && data.Length > 0)
            {
                if (capturing)
                {
                    captured.v(data);
                }

                if (sender != null)
                {
                    sender.SendBytes(data);
                }
            }
        }

        public override void ReportStatus(int code, string message)
        {
            if (sender != null)
            {
                sender.SendStatus(code, message);
            }
        }

        public byte[] GetOutput()
        {
            byte[] result = captured.K();
            return result;
        }

        public void Finish()
        {
            try
            {
                // capturing is on only around this final Process, and the finally turns it off
                // again even when Process throws.
                capturing = true;
                captured.e();
                Process(true);
            }
            finally
            {
                capturing = false;
            }
        }

        public static int RawMode = 0;
        public static int ZlibMode = 1;
        public static int GzipMode = 2;
    }
}
