/*
 * Classifies a LIKE search string into a Kind code plus the text to match. It keeps the rebuilt
 * pattern in Body and searchIn as Original. Parse tokenizes escaped patterns with PatternTokenizer
 * and decides the Kind from where unescaped % tokens sit. A non-escaped call always yields Kind 1
 * with the string unchanged.
 */
namespace SqlFunctions {
    internal class LikePattern {
        public readonly int Kind;
        public readonly string Prefix;
        public readonly string Body;
        public readonly string Original;

        public LikePattern(int matchType, string searchFor, string search, string searchIn) {
            this.Kind = matchType;
            this.Prefix = searchFor;
            this.Body = search;
            this.Original = searchIn;
        }

        public static LikePattern Parse(string searchFor, string searchIn, bool escaped) {
            if (searchFor == null) {
                return new LikePattern(0, null, null, searchIn);
            }

            if (escaped) {
                PatternTokenizer _tok = new PatternTokenizer(searchFor);
                PatternChar[] tokens = _tok.Tokenize();
                string search = _tok.RebuildText();
                int len = tokens.Length;

                if (tokens == null || tokens.Length == 0) {
                    return new LikePattern(0, null, null, searchIn);
                }

                // A single token gives Kind 0 when it is %, and Kind 1 with the rebuilt text
                // otherwise.
                if (tokens.Length == 1) {
                    if (tokens[0].IsWildcard()) {
                        return new LikePattern(0, null, search, searchIn);
                    }
                    return new LikePattern(1, search, search, searchIn);
                }

                // Only unescaped % counts, because PatternTokenizer also flags an escaped % as
                // wildcard, so IsEscaped must be checked too. For "a\%b" the tokens are a, \,
                // escaped %, b; no position qualifies, so Parse returns Kind 1 with the rebuilt
                // text "a%b".
                bool startsWithPercent = (tokens[0].IsWildcard() && !tokens[0].IsEscaped()) ? true : false;
                bool endsWithPercent = (tokens[len - 1].IsWildcard() && !tokens[len - 1].IsEscaped()) ? true : false;

                bool containsPercents = false;

                for (int t = 1; t < len - 1; t++) {
                    PatternChar tok = tokens[t];
                    if (tok.IsWildcard() && !tok.IsEscaped()) {
                        containsPercents = true;
                    }
                }

                // Any unescaped % strictly between the ends gives Kind 5, taking precedence over
                // the end checks.
                if (containsPercents) {
                    return new LikePattern(5, search, search, searchIn);
                }

                if (startsWithPercent && endsWithPercent) {
                    // Trims one character from each end, so "%abc%" gives "abc". The bound uses
                    // the length of the rebuilt text rather than the token count, which can differ
                    // once escapes are dropped.
                    return new LikePattern(4, StringUtil2.U(search, 1, search.Length - 1), search, searchIn);
                } else {
                    // A leading % alone gives Kind 3 and a trailing % alone gives Kind 2. They
                    // pass search to StringUtil2.U with bounds (1, length) and (0, length - 1)
                    // respectively.
                    if (startsWithPercent) {
                        return new LikePattern(3, StringUtil2.U(search, 1, search.Length), search, searchIn);
                    } else {
                        if (endsWithPercent) {
                            return new LikePattern(2, StringUtil2.U(search, 0, search.Length - 1), search, searchIn);
                        }
                        return new LikePattern(1, search, search, searchIn);
                    }
                }
            }
            return new LikePattern(1, searchFor, searchFor, searchIn);
        }
    }
}
