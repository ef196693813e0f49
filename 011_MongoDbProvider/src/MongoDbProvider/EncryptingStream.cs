/*
 * Buffers bytes written to it, runs them through an ICryptoTransform and writes the result to
 * another IDataSink. A full buffer is transformed with TransformBlock only when more data arrives,
 * and Flush or Close sends the remaining bytes through TransformFinalBlock before flushing or
 * closing the wrapped sink.
 */
using System;
using System.Security.Cryptography;

namespace MongoDbProvider
{
    /// <summary>
    /// Built-in CipherStream
    /// </summary>
    internal sealed class EncryptingStream : IDataSink
    {
        private IDataSink sink = null;
        private ICryptoTransform transform = null;
        private byte[] buffer = null;
        private int used = 0;

        public EncryptingStream(IDataSink sink, ICryptoTransform transform)
        {
            this.sink = sink;
            this.transform = transform;
            // The buffer holds 10000 input blocks, so a full buffer has no partial block; 16-byte
            // blocks give 160000 bytes.
            this.buffer = new byte[(CryptoProvider.GetInputBlockSize(transform) * 10000)];
        }
        public override void Flush()
        {
            this.FlushBuffer(true);
            this.sink.Flush();
        }
        public override void WriteByte(int value) {
            // A full buffer is transformed only when another byte arrives, so the last full buffer
            // can still reach TransformFinalBlock.
            if (this.used >= this.buffer.Length) {
                this.FlushBuffer(false);
            }
            this.buffer[this.used++] = (byte)value;
        }
        public override void Write(byte[] data) {
            this.Write(data, 0, data.Length);
        }
        public override void Write(byte[] data, int offset, int length) {
            int i = 0;
            while (i < length) {
                if (this.used >= this.buffer.Length) {
                    this.FlushBuffer(false);
                }
                // With used 159990 of 160000 and a length of 30, this copies 10, flushes, then
                // copies 20.
                int n = Math.Min(length - i, this.buffer.Length - this.used);
                Array.Copy(data, offset + i, this.buffer, this.used, n);
                i += n;
                this.used += n;
            }
        }
        public void FlushBuffer(bool final)
        {
            if (this.used == 0) {
                return;
            }
            try {
                byte[] array;
                int written;
                // An empty buffer never reaches this point, so Flush with no buffered bytes makes
                // no final block.
                if (this.used == this.buffer.Length && !final) {
                    array = new byte[(CryptoProvider.GetOutputBlockSize(this.transform) * 10000)];
                    written = this.transform.TransformBlock(this.buffer, 0, this.used, array, 0);
                    this.sink.Write(array, 0, written);
                } else {
                    array = this.transform.TransformFinalBlock(this.buffer, 0, this.used);
                    this.sink.Write(array);
                }
            } catch (Exception e) {
                // On failure used is not reset, so the buffered bytes stay.
                throw new CryptoException(2801, "Error Encrypting data: " + CryptoException.GetMessage(e));
            }
            this.used = 0;
        }
        public override void Close() {
            this.Flush();
            this.sink.Close();
        }
    }
}
