/*
 * Splits a LIKE pattern into PatternChar tokens and rebuilds the pattern text from them with
 * escape backslashes removed. Tokenize must run before RebuildText, which otherwise finds no
 * tokens and returns null. The rebuilt text is cached after the first non-empty rebuild, and both
 * methods share the token list kept on the instance.
 */
namespace SqlFunctions {
    internal sealed class PatternTokenizer {
        private string pattern;
        private int length;
        private int position;
        private RecordList<PatternChar> tokens;
        private string text;

        public PatternTokenizer(string pattern) {
            this.pattern = pattern;
            this.position = 0;
            this.length = pattern.Length;
            this.tokens = new RecordList<PatternChar>();
        }

        public PatternChar[] Tokenize() {
            bool escape = false;

            // position is never reset, so a second Tokenize call adds nothing and returns the same
            // tokens again.
            for (; this.position < this.length;) {
                bool wild = false;
                bool newEscape = false;

                char next = this.pattern[this.position];

                // A backslash starts an escape only when it is not escaped itself. % is marked as
                // wildcard even when escaped, leaving the escaped flag to tell the cases apart.
                if (next == '\\' && !escape) {
                    newEscape = true;
                } else {
                    if (next == '%') {
                        wild = true;
                    }
                }

                this.tokens.Add(new PatternChar(next, wild, escape));

                // A backslash that is itself escaped does not set escape for the following
                // character.
                escape = newEscape;
                this.position++;
            }

            PatternChar[] tokens = this.tokens.ToArray();

            return tokens;
        }

        public string RebuildText() {
            if (this.text == null) {
                if (this.tokens == null || this.tokens.CountItems() == 0) {
                    return null;
                }

                SqlTextBuilder sb = new SqlTextBuilder();

                for (int i = 0; i < this.tokens.CountItems(); i++) {
                    PatternChar token = this.tokens.GetAt(i);

                    char c = token.GetValue();

                    // An unescaped backslash followed by %, _, [, ], ^ or another backslash is
                    // skipped; one at the end or before any other character is kept. For the
                    // characters a, \, \, % the first backslash is dropped and the text is "a\%".
                    if (token.GetValue() == '\\') {
                        if (!token.IsEscaped() && i + 1 < this.tokens.CountItems()) {
                            PatternChar next = this.tokens.GetAt(i + 1);

                            char nextChar = next.GetValue();

                            // the escape character is dropped before these characters
                            switch (nextChar) {
                                case '%':
                                case '_':
                                case '[':
                                case ']':
                                case '^':
                                case '\\':
                                    continue;
                            }
                        }
                    }

                    sb.Ym(c);
                }

                this.text = sb.ToString();
            }

            return this.text;
        }
    }
}
