/*
 * Steps a cursor through a precomputed MatchCollection and rebuilds the input with each match
 * replaced. Advance moves to the next match and records where the previous one ended, so the text
 * between matches and after the last match can be taken from the input. ReplaceInto rewinds, emits
 * each gap and its replacement, then the tail, and rewinds again.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
    internal sealed class RegexMatcher
    {
        /// <summary>
        /// Field initializers run before this body, so the values Reset sets are the ones that
        /// stand. Reset also moves to the first match and records in hasMatch whether one exists.
        /// </summary>
        public RegexMatcher(string input, MatchCollection matches)
        {
            this.input = input;
            this.matches = matches;
            Reset();
        }
        private MatchCollection matches = null;
        private int matchIndex = 0;
        private Match current = null;
        private int matchStart = 0;
        private int matchEnd = 0;
        private int previousEnd = 0;
        private bool hasMatch = false;
        private string input = "";
        public bool HasMatch()
        {
            bool result = this.hasMatch;
            return result;
        }
        /// <summary>
        /// previousEnd takes the old matchEnd before the new bounds are set. Example: input "a1b2c"
        /// with pattern "\d" gives start 1, end 2, previous 0 on the first match, then previous 2,
        /// start 3, end 4. Once exhausted, current is null but start and end keep the last match.
        /// </summary>
        public bool Advance()
        {
            bool advanced = false;
            if ((this.matches != null))
            {
                advanced = (this.matchIndex < this.matches.Count);
                if ((advanced == true))
                {
                    this.current = this.matches[this.matchIndex++];
                    this.previousEnd = this.matchEnd;
                    this.matchStart = this.current.Index;
                    this.matchEnd = (this.matchStart + this.current.Length);
                }
                else
                {
                    this.current = null;
                }
            }
            bool result = advanced;
            return result;
        }
        /// <summary>
        /// current must be non-null; after Advance has returned false this throws.
        /// </summary>
        public string GroupValue(int group)
        {
            string value = this.current.Groups[group].Value;
            return value;
        }
        public void Reset()
        {
            this.matchIndex = 0;
            this.current = null;
            this.matchStart = 0;
            this.matchEnd = 0;
            this.previousEnd = 0;
            this.hasMatch = this.Advance();
        }
        public string TextBetweenMatches()
        {
            string text = StringUtil.iL(this.input, this.previousEnd, this.matchStart);
            return text;
        }
        public void AppendReplacement(TextBuilder2 builder, string replacement)
        {
            // Match.Result expands substitutions such as $1 against the current match.
            builder.RY(this.current.Result(replacement));
        }
        public string TextAfterLastMatch()
        {
            string text = StringUtil.MR(this.input, this.matchEnd);
            return text;
        }
        /// <summary>
        /// The do-while emits one replacement before its test, so at least one match is required,
        /// and RegexReplacer.Replace checks HasMatch first. The closing Reset leaves the cursor on
        /// the first match again.
        /// </summary>
        public void ReplaceInto(TextBuilder2 builder, string replacement)
        {
            this.Reset();
            do
            {
                builder.RY(this.TextBetweenMatches());
                this.AppendReplacement(builder, replacement);
            }
            while ((this.Advance() == true));
            builder.RY(this.TextAfterLastMatch());
            this.Reset();
        }
        public string ReplaceAll(string replacement)
        {
            TextBuilder2 builder = new TextBuilder2();
            this.ReplaceInto(builder, replacement);
            string result = builder.s();
            return result;
        }
    }
}
