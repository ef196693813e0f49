/*
 * Wraps a FileEngine behind IPathIndexSink and passes its two status callbacks on to an optional
 * IProgressListener. The constructor creates the engine with this adapter as its callback target
 * and gives it initial settings, swallowing any CryptoException. After that, each setter forwards
 * to one engine setting under a different name and turns a CryptoException into a ClientException.
 */
using System;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
    // Adapter for FileEngine
    internal class FileStreamAdapter : IPathIndexSink, IDisposable {

        public FileStreamAdapter() : this(null) { }

        public FileStreamAdapter(IProgressListener listener) : this(listener, null) { }

        private FileEngine peer = null;
        private IProgressListener listener = null;
        public FileStreamAdapter (IProgressListener listener, object owner) {
            this.listener = listener;
            try {
                // Owner falls back to this adapter when none is passed.
                this.peer = new FileEngine(this, owner == null ? (object)(this) : owner);
                this.peer.SetDN("");
                this.peer.SetParentDN("");
                this.peer.SetObjectClass("");
                this.peer.SetCookie(0);
                this.peer.SetTimestamp("0755");
                this.peer.SetNegate(false);
                this.peer.SetOperation(1);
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

        public void WriteBytes(byte[] dataObject) {
            try {
                this.peer.SetDataObject(dataObject);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public byte[] ReadBytes() {
            byte[] dataObject = this.peer.GetDataObject();
            return dataObject;
        }

        /// <summary>
        /// The setters map as follows: SetPath sets ParentDN, SetBufferSize sets Cookie, and
        /// SetAppend sets Negate.
        /// </summary>
        public void SetPath(string path) {
            try {
                this.peer.SetParentDN(path);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public void SetBufferSize(int size) {
            try {
                this.peer.SetCookie(size);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public void SetAppend(bool append) {
            try {
                this.peer.SetNegate(append);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Reads through the engine's CryptoSettingsBase view, so FileEngine must derive from that
        /// type for the cast to succeed.
        /// </summary>
        public string ReadText(string type) {
            try {
                return ((CryptoSettingsBase)this.peer).GetCDataDataType(type);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Commit resets the engine rather than writing anything further.
        /// </summary>
        public void Commit() {
            try {
                this.peer.Reset();
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// OnStatusLine goes to the listener's OnMessage and OnCode to its OnProgress. Nothing
        /// happens without a listener.
        /// </summary>
        public virtual void OnStatusLine(int code, string value) {
            if (this.listener != null) {
                this.listener.OnMessage(code, value);
            }
        }
        public virtual void OnCode(int code) {
            if (this.listener != null) {
                this.listener.OnProgress(code);
            }
        }
    }
}
