/*
 * Returns the one-based position of a LIKE-style pattern in a string, for PATINDEX, by turning the
 * pattern into a regular expression. Leading and trailing "%" decide the anchoring, "_" is
 * expanded, and the first regex match gives the position; no match gives 0.
 */
using EvdeFen.Sql;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
    internal class PatIndex : ScalarFunctionBase
    {
        public PatIndex() : base("PATINDEX", 11, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || ScalarFunctionBase.Converter.GetValueAsString(args[0], null).Length == 0)
            {
                return null;
            }

            var pattern = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            // 是否以"%"打头
            var withPercentHandling = false;
            // 是否以"%"结尾
            var withPercentEnd = false;
            if (pattern.StartsWith("%"))
            {
                withPercentHandling = true;
            }

            if (pattern.EndsWith("%"))
            {
                withPercentEnd = true;
            }

            // With both "%" removed the search is unanchored. A leading "%" alone anchors the rest
            // at the end with "$", and a trailing "%" alone anchors it at the start with "^". A
            // pattern with "%" at neither end returns 0 without searching.
            if (withPercentHandling && withPercentEnd)
            {
                pattern = StringUtil2.SubstringRange(pattern, 1, pattern.Length - 1);
            }
            else
            {
                if (withPercentHandling && !withPercentEnd)
                {
                    pattern = StringUtil2.SubstringFrom(pattern, 1) + "$";
                }
                else
                {
                    if (!withPercentHandling && withPercentEnd)
                    {
                        pattern = "^" + StringUtil2.SubstringRange(pattern, 0, pattern.Length - 1);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            var buffer = new SqlTextBuilder();
            for (var i = 0; i < pattern.Length; ++i)
            {
                var c = pattern[i];
                // Each "_" becomes ".+", one or more characters of any kind; every other character
                // is copied into the regex as it is.
                if (c == '_')
                {
                    buffer.Append(".+");
                }
                else
                {
                    buffer.Append(c);
                }
            }

            pattern = buffer.ToString();
            // Singleline lets "." match newlines as well.
            var regex = new Regex(pattern, RegexOptions.Singleline);
            var m = regex.Match(ScalarFunctionBase.Converter.GetValueAsString(args[1], null));
            if (!m.Success)
            {
                return 0;
            }

            // Match.Index is zero-based: "%ab%" in "xxabyy" matches at 2 and returns 3.
            return m.Index + 1;
        }
    }
}
