/*
 * Holds a cursor's name, value, prefix, local name and namespace text, each in its own
 * TextBuffer3, plus a depth and a size. Text goes into a buffer through D and comes back out
 * through n. Depth and size are plain fields. Clone copies the object shallowly.
 */
namespace MongoDbProvider {
    using System;

    internal sealed class CursorInfo : ICloneable {
        /// <summary>
        /// Depth and size are stored exactly as passed to their setters, with no range checks.
        /// </summary>
        private int depth;
        private long size;
        private TextBuffer3 name = new TextBuffer3();
        private TextBuffer3 value = new TextBuffer3();
        private TextBuffer3 prefix = new TextBuffer3();
        private TextBuffer3 localName = new TextBuffer3();
        private TextBuffer3 namespaceText = new TextBuffer3();

        public CursorInfo() {
        }

        public string GetName() {
            string result = name.n();
            return result;
        }

        public string GetValue() {
            string result = this.value.n();
            return result;
        }

        public string GetPrefix() {
            string result = prefix.n();
            return result;
        }

        public string GetLocalName() {
            string result = localName.n();
            return result;
        }

        public string GetNamespaceText() {
            string result = namespaceText.n();
            return result;
        }

        public int GetDepth() {
            int result = depth;
            return result;
        }

        public long GetSize() {
            long result = size;
            return result;
        }

        /// <summary>
        /// Each text setter hands its text straight to that field's buffer through D, and the
        /// matching getter reads it back through n.
        /// </summary>
        public void SetName(string text) {
            name.D(text);
        }

        public void SetValue(string text) {
            this.value.D(text);
        }

        public void SetPrefix(string text) {
            prefix.D(text);
        }

        public void SetLocalName(string text) {
            localName.D(text);
        }

        public void SetNamespace(string text) {
            namespaceText.D(text);
        }

        public void SetDepth(int newDepth) {
            depth = newDepth;
        }

        public void SetSize(long newSize) {
            size = newSize;
        }

        /// <summary>
        /// MemberwiseClone copies depth and size, but the five buffer references are shared. A
        /// later Set call on either the original or the clone therefore shows through both.
        /// </summary>
        public object Clone() {
            object result = MemberwiseClone();
            return result;
        }
    }
}
