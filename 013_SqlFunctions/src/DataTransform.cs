/*
 * Compresses data written to it through a DeflaterBase engine, an hWh unless one is supplied, and
 * passes the produced bytes to an OutputSink2. Write, Flush and Finish all drain the engine
 * through one shared 4096-byte buffer. Flush and Finish first switch the engine's flush state and
 * then call sink.Begin(). Close only calls sink.Finish(), so Finish has to run before it for the
 * engine's last output to be written.
 */
using System.IO;

namespace SqlFunctions {
    internal sealed class DataTransform {
        protected internal hWU encryptor = null;
        private byte[] buffer = null;
        protected internal DeflaterBase deflater = null;
        protected internal OutputSink2 sink = null;

        public DataTransform(OutputSink2 output,DeflaterBase engine) {
            sink = output;
            buffer = new byte[4096];
            deflater = engine;
        }

        public DataTransform(OutputSink2 output):this(output,new hWh()) {}

        /// <summary>
        /// Only an hWh engine takes a level; for any other DeflaterBase the call does nothing.
        /// </summary>
        public void SetLevel(int level) {
            bool other = !(deflater is hWh);
            if (!other) {
                ((hWh) deflater).c(level);
            }
        }

        /// <summary>
        /// Returns the drained count so callers can tell when a pass produced nothing.
        /// </summary>
        private int DeflateBlock() {
            int produced = deflater.Deflate(buffer,0,buffer.Length);
            WriteOutput(buffer,produced);
            return produced;
        }

        /// <summary>
        /// Each byte is XORed with a value from encryptor, and the original byte is handed back to
        /// encryptor before being overwritten, so the caller's array is changed in place; a count
        /// of zero or less sends nothing to the sink.
        /// </summary>
        public void WriteOutput(byte[] data,int count) {
            bool plain = encryptor == null;
            if (!plain) {
                for (int i = 0; i < count; i++) {
                    byte encrypted = (byte) (data[i] ^ encryptor.I());
                    encryptor.I(data[i]);
                    data[i] = encrypted;
                }
            }
            bool empty = count <= 0;
            if (!empty) {
                sink.WriteBlock(data,0,count);
            }
        }

        /// <summary>
        /// Input is fed in slices of at most 1000 bytes, so 2500 bytes become 1000, 1000 and 500.
        /// Each slice is drained until the engine needs input again. A pass that yields nothing
        /// while input remains throws IOException instead of looping forever.
        /// </summary>
        public void Write(byte[] data,int offset,int count) {
            while (count > 0) {
                int chunk = count < 1000?count:1000;
                deflater.SetInput(data,offset,chunk);
                while (!deflater.NeedsInput()) {
                    bool produced = DeflateBlock() > 0;
                    if (!produced) {
                        produced = deflater.NeedsInput();
                        if (!produced) {
                            throw new IOException("Failed to deflate input.");
                        }
                    }
                }
                offset += chunk;
                count -= chunk;
            }
        }

        public void Flush() {
            deflater.BeginFlush();
            while (!deflater.IsFlushed()) {
                DeflateBlock();
            }
            sink.Begin();
        }

        /// <summary>
        /// Code 199 is thrown if a pass produces nothing before the engine reports finished. The
        /// bytes FinishOutput returns afterwards go straight to the sink.
        /// </summary>
        public void Finish() {
            deflater.BeginFinish();
            while (!deflater.IsFinished()) {
                bool produced = DeflateBlock() > 0;
                if (!produced) {
                    produced = deflater.IsFinished();
                    if (!produced) {
                        throw new TlsException(199,"Unable to deflate all input.");
                    }
                }
            }
            int remaining = deflater.FinishOutput(buffer,0,buffer.Length);
            bool none = remaining <= 0;
            if (!none) {
                sink.WriteBlock(buffer,0,remaining);
            }
            sink.Begin();
        }

        public void Close() {
            sink.Finish();
        }

        /// <summary>
        /// Writes the low 16 bits least significant byte first, so WriteInt32(0x12345678) emits 78
        /// 56 34 12.
        /// </summary>
        protected internal void WriteShort(int value) {
            sink.Rk((byte) value);
            sink.Rk((byte) (value >> 8));
        }

        protected internal void WriteInt32(int value) {
            WriteShort(value);
            WriteShort(value >> 16);
        }
    }
}
