/*
 * Matches text against the wildcard syntax listed below. MatchPattern advances one index through
 * the pattern and one through the text, and handles each star by recursing on every remaining
 * suffix of the text, which gives it backtracking.
 */
using System;

namespace SqlFunctions
{
    internal class WildcardMatcher
    {
        //
        //    Supported pattern wildcards
        //    *      Any sequence of characters  (Zero or more characters)
        //    ?      Any single character  (Exactly one character)
        //    < >    Any single character within the enclosed characters or ranges (a-z)
        //
        internal static char negateChar = '^';
        internal static char classStart = '<';
        internal static char classEnd = '>';

        /// <summary>
        /// Case-insensitive entry point: both strings are lower-cased with the current culture
        /// before matching.
        /// </summary>
        public static bool IsWildcardMatch(string text, string pattern)
        {
            bool matched = WildcardMatcher.MatchPattern(text.ToLower(), pattern.ToLower());
            return matched;
        }

        public static bool MatchPattern(string text, string pattern)
        {
            char rangeEnd;
            int patternIndex = 0;
            int textIndex = 0;

            for (; ; )
            {
                bool test = pattern.Length == patternIndex;
                if (test)
                {
                    return text.Length == textIndex;
                }
                // Once the text is used up, only a star can still match; this check also protects
                // the text[textIndex] reads below.
                test = (text.Length == textIndex && pattern[patternIndex] != '*');
                if (test)
                {
                    return false;
                }
                test = (pattern[patternIndex] == '*');
                if (test)
                {
                    patternIndex++;
                    // A star at the end of the pattern matches whatever text remains.
                    test = (pattern.Length == patternIndex);
                    if (test)
                    {
                        return true;
                    }
                    // Tries the rest of the pattern against each suffix of the text, from the
                    // current position down to the empty suffix. For a*c against abc, it tries bc,
                    // which fails, then c, which matches.
                    for (; ; )
                    {
                        test = WildcardMatcher.MatchPattern(text.Substring(textIndex), pattern.Substring(patternIndex));
                        if (test)
                        {
                            return true;
                        }
                        test = (text.Length == textIndex);
                        if (test)
                        {
                            return false;
                        }
                        textIndex++;
                    }
                }

                test = (pattern[patternIndex] == '?');
                if (test)
                {
                    patternIndex++;
                    textIndex++;
                }
                else
                {
                    test = (pattern[patternIndex] == WildcardMatcher.classStart);
                    if (test)
                    {
                        patternIndex++;
                        for (; ; )
                        {
                            // Reaching > or the end of the pattern without a hit means no class
                            // member matched, so the whole match fails.
                            test = (pattern.Length != patternIndex && pattern[patternIndex] != WildcardMatcher.classEnd);
                            if (!test)
                            {
                                return false;
                            }
                            test = (pattern[patternIndex] == text[textIndex]);
                            if (test)
                            {
                                break;
                            }
                            // A member followed by - is a range that matches in either order, so
                            // both <0-9> and <9-0> accept 7. A - that ends the pattern makes the
                            // match fail.
                            test = (patternIndex + 1 < pattern.Length && pattern[patternIndex + 1] == '-');
                            if (test)
                            {
                                test = (pattern.Length <= patternIndex + 2);
                                if (test)
                                {
                                    return false;
                                }
                                rangeEnd = pattern[patternIndex + 2];
                                test = (pattern[patternIndex] <= text[textIndex] && rangeEnd >= text[textIndex]);
                                if (test)
                                {
                                    break;
                                }
                                test = (pattern[patternIndex] >= text[textIndex] && rangeEnd <= text[textIndex]);
                                if (test)
                                {
                                    break;
                                }
                                patternIndex += 2;
                            }
                            patternIndex++;
                        }

                        // After a hit, the rest of the class is skipped up to >. If the class is
                        // never closed, the index lands on the pattern end, and the match then
                        // succeeds only if the text is used up.
                        while (pattern.Length != patternIndex && pattern[patternIndex] != WildcardMatcher.classEnd)
                        {
                            patternIndex++;
                        }
                        if (pattern.Length == patternIndex)
                        {
                            patternIndex--;
                        }
                        patternIndex++;
                        textIndex++;
                    }
                    else
                    {
                        // Any other pattern character must equal the text character exactly.
                        test = (pattern[patternIndex] != text[textIndex]);
                        if (test)
                        {
                            return false;
                        }
                        patternIndex++;
                        textIndex++;
                    }
                }
            }
        }
    }
}
