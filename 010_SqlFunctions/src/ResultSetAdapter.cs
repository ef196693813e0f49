/*
 * Wraps a JarArchive behind IRemoteSink, on top of ResultSetBase2, and passes its callbacks on to
 * an optional IBlockWriter2 listener. The constructor creates the archive with this adapter as its
 * callback target and gives it initial settings, ignoring any CryptoException. The public methods
 * then forward to the archive and turn a CryptoException into a ConfigurationException. The row
 * and column getters read the archive's entry list and manifest text.
 */
using System;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
    // Adapter for JarArchive
    internal class ResultSetAdapter : ResultSetBase2, IRemoteSink, IDisposable {

        public ResultSetAdapter() : this(null) { }

        public ResultSetAdapter(IBlockWriter2 listener) : this(listener, null) { }

        private JarArchive peer = null;
        private IBlockWriter2 listener = null;
        public ResultSetAdapter (IBlockWriter2 listener, object owner)
            : base() {
            this.listener = listener;
            try {
                // Owner falls back to this adapter when none is given.
                this.peer = new JarArchive(this, owner == null ? (object)(this) : owner);
                this.peer.SetArchiveName("");
                ((ArchiveOperationBase)peer).SetCompressionLevel(4);
                this.peer.SetOutputDirectory("");
                this.peer.SetBaseDirectory("");
                this.peer.SetManifestText("");
                this.peer.SetKeepPaths(true);
                this.peer.SetStreamingMode(true);
            } catch (CryptoException) {
                // Ignore.
            }
        }

        // IDisposable.
        public void Dispose () {
            if (this.peer != null) {
                this.peer.Dispose ();
                this.peer = null;
            }
        }

        public int GetRowCount () {
            // Counts the archive entries; GetColumnName takes indexes from 0 to this count minus
            // one and reads each entry as a ManifestEntry.
            int count = this.peer.GetEntries ().Count;
            return count;
        }

        public string GetColumnName (int i) {
            string name = ((ManifestEntry)(this.peer.GetEntries() [i])).GetName();
            return name;
        }

        public string GetCursorName () {
            string name = this.peer.GetManifestText ();
            return name;
        }

        /// <summary>
        /// Reads through the archive's CryptoSettingsBase view.
        /// </summary>
        public string Execute (string type) {
            try {
                return ((CryptoSettingsBase)this.peer).GetCDataDataType (type);
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        public void Prepare (string list) {
            try {
                ((ArchiveFileSet)this.peer).RunOnList (list);
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        /// <summary>
        /// Cancel calls the archive's OpenArchive, not a stop operation.
        /// </summary>
        public void Cancel () {
            try {
                this.peer.OpenArchive ();
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        public void LoadFrom (System.IO.Stream stream) {
            try {
                // The stream must also implement IStreamSource; otherwise the cast throws an
                // InvalidCastException, which the catch below does not convert.
                this.peer.SetInputStream ((IStreamSource)stream);
            } catch (CryptoException e) {
                throw new ConfigurationException(e);
            }
        }

        /// <summary>
        /// Each callback hands its arguments unchanged to the listener write method paired with it
        /// here, and does nothing without a listener.
        /// </summary>
        public virtual void OnRowStatus(int status, bool[] flags) {
            if (this.listener != null) {
                this.listener.WriteFlags(status, flags);
            }
        }
        public virtual void OnMessage(string message, int first, int second, string detail, bool[] flags) {
            if (this.listener != null) {
                this.listener.WriteBlock(message, first, second, detail, flags);
            }
        }
        public virtual void OnPageCompleted(int count) {
            if (this.listener != null) {
                this.listener.WriteCount(count);
            }
        }
        public virtual void OnBatch(string[] names, bool[] flags) {
            if (this.listener != null) {
                this.listener.WriteNames(names, flags);
            }
        }
        public virtual void OnChunk(byte[] data, string name, long position, int length) {
            if (this.listener != null) {
                this.listener.WriteData(data, name, position, length);
            }
        }
    }
}
