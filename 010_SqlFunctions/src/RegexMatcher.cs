/*
 * Holds a pattern together with RegexOptions built from bit flags, and tests strings against them.
 */
using System.Text.RegularExpressions;

namespace SqlFunctions
{
    internal class RegexMatcher
    {

        RegexOptions options = RegexOptions.None;
        string pattern = "";

        public RegexMatcher( string pattern, int flags )
        {
            this.options = RegexOptions.None;

            // Bit 1 selects Singleline and takes precedence, so bit 2 adds Multiline only when bit
            // 1 is clear. Bit 4 adds IgnoreCase, and CultureInvariant is always added.
            bool test = !((flags & 1) == 1);
            if (!test)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                test = !((flags & 2) == 2);
                if (!test)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }

            test = !((flags & 4) == 4);
            if (!test)
            {
                this.options |= RegexOptions.IgnoreCase;
            }

            this.options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        public bool IsMatch( string input )
        {
            // Uses the static Regex.IsMatch, which relies on the Regex class's own cache of parsed
            // patterns.
            bool matched = Regex.IsMatch( input, this.pattern, this.options );

            return matched;
        }
    }
}
