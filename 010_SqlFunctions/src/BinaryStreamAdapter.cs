/*
 * Wraps a DeflateStreamWriter behind the IRawSender interface. The constructor builds the writer
 * with this adapter as its callback target and gives it initial settings. The public methods
 * forward input, mode and finish calls to the writer, and the Send callbacks pass its results on
 * to an optional IBufferWriter2 listener. WriteText, SetPosition and Flush turn a CryptoException
 * from the writer into a ConfigurationException, while the constructor swallows it.
 */
using System;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
    // Adapter for DeflateStreamWriter
    internal class BinaryStreamAdapter : IRawSender, IDisposable {

        public BinaryStreamAdapter() : this(null) { }

        public BinaryStreamAdapter(IBufferWriter2 listener) : this(listener, null) { }

        private DeflateStreamWriter peer = null;
        private IBufferWriter2 listener = null;
        public BinaryStreamAdapter (IBufferWriter2 listener, object owner) {
            this.listener = listener;
            try {
                // When no owner is given, the adapter passes itself, so the writer always receives
                // a non-null owner.
                this.peer = new DeflateStreamWriter(this, owner == null ? (object)(this) : owner);
                // The settings run in order. A CryptoException stops at the failing step and
                // leaves the rest unapplied, or leaves peer null if building the writer itself
                // failed.
                this.peer.SetFinalBlock(true);
                this.peer.SetLevel(4);
                this.peer.SetInput(new byte[0]);
                this.peer.SetMode(0);
            } catch (CryptoException) {
                // Ignore.
            }
        }

        // IDisposable.
        public void Dispose() {
            if (this.peer != null) {
                this.peer.Dispose ();
                this.peer = null;
            }
        }

        public void WriteText (string text) {
            try {
                // Text is encoded with the charset the writer itself reports, so the bytes follow
                // that writer setting.
                this.peer.SetInput(TextEncoder.Encode(text, this.peer.GetCharset()));
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        public byte[] GetBytes () {
            byte[] buff = this.peer.GetOutput();
            return buff;
        }

        public void SetPosition (int mode) {
            try {
                this.peer.SetMode(mode);
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        public void Flush () {
            try {
                this.peer.Finish();
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        /// <summary>
        /// With no listener, the writer's callbacks are dropped without error.
        /// </summary>
        public virtual void SendBytes(byte[] data) {
            if (this.listener != null) {
                this.listener.Append(data);
            }
        }
        public virtual void SendChunk(byte[] data) {
            if (this.listener != null) {
                this.listener.Flush(data);
            }
        }
        public virtual void SendStatus(int code, string message) {
            if (this.listener != null) {
                this.listener.ReportError(code, message);
            }
        }
    }

}
