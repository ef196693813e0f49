/*
 * Forwards each writer and download-context call to one HttpRequestEngine, one engine notification
 * per method, with the arguments passed through unchanged. The writer keeps no state besides that
 * engine. The pairing goes by position, not by name: WriteCode raises the status notification,
 * WriteStatus the warning one and WriteKey the message one.
 */
namespace SqlFunctions {
    internal class ForwardingCacheWriter : CacheWriterBase, DownloadContext {
        /// <summary>
        /// Set once by the constructor and never replaced; every method dereferences it, so a
        /// writer built with null throws on its first call.
        /// </summary>
        private HttpRequestEngine engine;
        public ForwardingCacheWriter(HttpRequestEngine engine) {
            this.engine = engine;
        }
        public void WriteCode(int code, string text) {
            engine.NotifyStatus(code, text);
        }
        public void WriteTimed(string name, int value, string text) {
            engine.NotifyTransfer(name, value, text);
        }
        public void WriteKey(int code, string text) {
            engine.NotifyMessage(code, text);
        }
        public void WriteStatus(int code, string text) {
            engine.NotifyWarning(code, text);
        }
        public void WriteText(string name, string value) {
            engine.NotifyHeaderReceived(name, value);
        }
        public void WriteFlags(string location, bool[] flags) {
            engine.NotifyRedirect(location, flags);
        }
        public void WriteAll(string name, string value, string domain, string path, string expires, bool secure) {
            engine.NotifyCookieSet(name, value, domain, path, expires, secure);
        }
        public void WriteCount(string name, int value, string text) {
            engine.NotifyResponse(name, value, text);
        }
        /// <summary>
        /// RemoveEntry and TouchEntry bracket a request for the given direction, the first
        /// reporting its start and the second its end.
        /// </summary>
        public void RemoveEntry(int direction) {
            engine.NotifyRequestStart(direction);
        }
        public void TouchEntry(int direction) {
            engine.NotifyRequestEnd(direction);
        }
        /// <summary>
        /// Progress report: the running byte count and percentage travel together with the chunk
        /// itself.
        /// </summary>
        public void WriteBlob(int direction, long bytesTransferred, int percentDone, byte[] text) {
            engine.NotifyData(direction, bytesTransferred, percentDone, text);
        }
        public void DeleteEntry(string text) {
            engine.NotifyFlush(text);
        }
        public void WriteRecord(byte[] data, string name, string value, string path, bool[] flags) {
            engine.NotifyRequestBody(data, name, value, path, flags);
        }
        public void WriteEntry(int code, string name, string value) {
            engine.NotifyKerberosEvent(code, name, value);
        }
    }
}
