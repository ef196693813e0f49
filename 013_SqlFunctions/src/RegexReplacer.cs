/*
 * Turns integer flags into RegexOptions and runs a pattern over an input, handing the resulting
 * matches to RegexMatcher. Replace substitutes every match, or returns the input unchanged when
 * nothing matches.
 */
using System.Text.RegularExpressions;

namespace SqlFunctions
{
    internal sealed class RegexReplacer
    {
        public RegexReplacer(string pattern) : this(pattern, 0)
        {
        }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public RegexReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 selects Singleline and takes precedence over bit 2 (Multiline), so flags 3
            // give only Singleline. Bit 4 adds IgnoreCase, and CultureInvariant is always added.
            // Example: flags 7 give Singleline, IgnoreCase and CultureInvariant.
            if (((flags & 1) == 1))
            {
                options = options | RegexOptions.Singleline;
            }
            else if (((flags & 2) == 2))
            {
                options = options | RegexOptions.Multiline;
            }
            if (((flags & 4) == 4))
            {
                options = options | RegexOptions.IgnoreCase;
            }
            options = options | RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public RegexMatcher Match(string input)
        {
            RegexMatcher matcher = new RegexMatcher(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return matcher;
        }
        public static string Replace(string input, string pattern, string replacement)
        {
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            RegexMatcher matcher = replacer.Match(input);
            string result;
            // ReplaceAll needs at least one match, so the no-match case returns the input
            // directly.
            if ((matcher.HasMatch() == false))
            {
                result = input;
            }
            else
            {
                result = matcher.ReplaceAll(replacement);
            }
            return result;
        }
    }
}
