/*
 * Holds a prefix and a suffix in two text buffers and exposes only read access to them; Clone is
 * shallow.
 */
namespace MongoDbProvider {
    using System;

    internal sealed class TextPair : ICloneable {
        private TextBuffer3 prefix = new TextBuffer3();
        private TextBuffer3 suffix = new TextBuffer3();

        public TextPair() {

        }

        public string GetPrefix() {
            string result = prefix.n();
            return result;
        }

        public string GetSuffix() {
            string result = this.suffix.n();
            return result;
        }

        /// <summary>
        /// MemberwiseClone leaves the clone pointing at the same prefix and suffix buffers as the
        /// original.
        /// </summary>
        public object Clone() {
            object result = MemberwiseClone();
            return result;
        }
    }
}
