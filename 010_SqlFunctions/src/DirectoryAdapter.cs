/*
 * Wraps a DirectoryEngine behind IPathCommands and passes its callbacks on to an optional
 * IFtpCommands listener. The constructor creates the engine with this adapter as its callback
 * target. It sets every string option to empty, AutoCommit and TransactionBehavior to true, and
 * ReadOnly to false. Later setters forward to engine settings under different names, and getters
 * read the engine's connection-property list or its settings. The setters and Reset turn a
 * CryptoException into a ClientException, while construction swallows it.
 */
using System;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
    // Adapter for DirectoryEngine
    internal class DirectoryAdapter : IPathCommands, IDisposable {

        public DirectoryAdapter() : this(null) { }

        public DirectoryAdapter(IFtpCommands listener) : this(listener, null) { }

        private DirectoryEngine peer = null;
        private IFtpCommands listener = null;
        public DirectoryAdapter (IFtpCommands listener, object owner) {
            this.listener = listener;
            try {
                // Falls back to this adapter as owner when none is given.
                this.peer = new DirectoryEngine(this, owner == null ? (object)(this) : owner);
                // A CryptoException at any of these steps skips all the settings after it.
                this.peer.SetAutoCommit(true);
                this.peer.SetCatalog("");
                this.peer.SetData("");
                this.peer.SetPath("");
                this.peer.SetPwd("");
                this.peer.SetReadOnly(false);
                this.peer.SetTransactionBehavior(true);
                this.peer.SetUser("");
                this.peer.SetSpecialRows("");
                this.peer.SetTypeOverride("");
                this.peer.SetURL("");
                this.peer.SetScriptFile("");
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

        /// <summary>
        /// Forwards to the engine's AutoCommit setting.
        /// </summary>
        public void SetEnabled(bool autocommit) {
            try {
                this.peer.SetAutoCommit(autocommit);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Forwards to the engine's catalog, which GetDirectory reads back.
        /// </summary>
        public void SetIdentifier(string catalog) {
            try {
                this.peer.SetCatalog(catalog);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Counts the engine's connection-property list; valid indexes for GetNameAt and GetTypeAt
        /// run from 0 to this count minus one.
        /// </summary>
        public int GetCount() {
            int count = this.peer.GetConnectionProperties().Count;
            return count;
        }

        public string GetNameAt(int index) {
            // Each call fetches the list again and reads the element at index through IEntryInfo.
            string name = ((IEntryInfo)(this.peer.GetConnectionProperties()[index])).GetName();
            return name;
        }

        public string GetTypeAt(int index) {
            string type = ((IEntryInfo)(this.peer.GetConnectionProperties()[index])).GetDataType();
            return type;
        }

        public string GetDirectory() {
            string name = this.peer.GetCatalog();
            return name;
        }

        /// <summary>
        /// SetPattern and GetPattern both work on the engine's TypeOverride setting.
        /// </summary>
        public void SetPattern(string typ) {
            try {
                this.peer.SetTypeOverride(typ);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public string GetPattern() {
            string typ = this.peer.GetTypeOverride();
            return typ;
        }

        public void Reset() {
            try {
                this.peer.Reset();
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Each On callback forwards to a fixed listener method, paired by this code rather than by
        /// name: OnCreated to Login, OnRenamed to Logout, OnChanged to Upload, and so on. With no
        /// listener, the callback does nothing.
        /// </summary>
        public virtual void OnCreated(string value) {
            if (this.listener != null) {
                this.listener.Login(value);
            }
        }
        public virtual void OnRenamed(string value) {
            if (this.listener != null) {
                this.listener.Logout(value);
            }
        }
        public virtual void OnChanged(string source, string target, string options, bool overwrite) {
            if (this.listener != null) {
                this.listener.Upload(source, target, options, overwrite);
            }
        }
        public virtual void OnDeleted(string value) {
            if (this.listener != null) {
                this.listener.Download(value);
            }
        }
        public virtual void OnSized(int mode, string value) {
            if (this.listener != null) {
                this.listener.SetMode(mode, value);
            }
        }
        public virtual void OnListed(string path, string[] names) {
            if (this.listener != null) {
                this.listener.ListFiles(path, names);
            }
        }
        public virtual void OnOpened(string value) {
            if (this.listener != null) {
                this.listener.MakeDirectory(value);
            }
        }
        public virtual void OnClosed(string value) {
            if (this.listener != null) {
                this.listener.RemoveDirectory(value);
            }
        }
        public virtual void OnRead(string value) {
            if (this.listener != null) {
                this.listener.DeleteFile(value);
            }
        }
        public virtual void OnCopied(string source, string target) {
            if (this.listener != null) {
                this.listener.RenameFile(source, target);
            }
        }
        /// <summary>
        /// Passes all four arguments to the listener's Append unchanged.
        /// </summary>
        public virtual void OnMoved(string source, string target, string options, bool overwrite) {
            if (this.listener != null) {
                this.listener.Append(source, target, options, overwrite);
            }
        }
        public virtual void OnLinked(string source, string target) {
            if (this.listener != null) {
                this.listener.ChangeDirectory(source, target);
            }
        }
        public virtual void OnStatChanged(string value) {
            if (this.listener != null) {
                this.listener.Abort(value);
            }
        }
    }
}
