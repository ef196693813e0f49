/*
 * Immutable record of one pattern character produced by PatternTokenizer. Its wildcard flag and
 * escaped flag are set independently, so an escaped % carries both.
 */
namespace SqlFunctions {
    internal sealed class PatternChar {
        private bool wildcard;
        private bool escaped;
        private char value;

        public PatternChar(char c, bool wild, bool escaped) {
            this.value = c;
            this.escaped = escaped;
            this.wildcard = wild;
        }

        public char GetValue() {
            char tmp0005 = this.value;

            return tmp0005;
        }

        public bool IsEscaped() {
            bool tmp0008 = this.escaped;

            return tmp0008;
        }

        public bool IsWildcard() {
            bool tmp0011 = this.wildcard;

            return tmp0011;
        }
    }
}
