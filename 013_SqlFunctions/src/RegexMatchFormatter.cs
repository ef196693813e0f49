/*
 * Runs a regular expression over the attribute value and returns one match, or part of it. The
 * pattern is required; an optional match index, an options string and a group selector follow in
 * that order. Without an index, the static Regex.Match takes the first match. With one, all
 * matches are collected and the requested one is picked. getMatchString then extracts the whole
 * match, every group, or one numbered or named group.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions {

    internal class RegexMatchFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new DetailedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }
            // A null or empty value is passed back as it is, before the pattern is looked at,
            // while an empty pattern yields an empty string.
            if (Utilities.IsNullOrEmpty(value)) {
                return value;
            }
            if (Utilities.IsNullOrEmpty(parameters[0])) {
                return "";
            }
            // index stays -1 when no second parameter is given. A given but unreadable index
            // becomes 0, the first match, and an explicit negative index also takes the
            // first-match path below.
            int index = -1;
            if (parameters.Length > 1) {
                index = Utilities.ParseIntOrDefault(parameters[1], 0);
            }
            RegexOptions options = RegexOptions.None;
            if (parameters.Length > 2) {
                // Options are found by substring search in the lowercased text, so any separator
                // works: "IgnoreCase,Multiline" sets both flags, and unknown words are ignored.
                string opts = parameters[2].ToLower();
                if (opts.IndexOf("singleline"               ) >= 0) { options |= RegexOptions.Singleline;               }
                if (opts.IndexOf("multiline"                ) >= 0) { options |= RegexOptions.Multiline;                }
                if (opts.IndexOf("ignorecase"               ) >= 0) { options |= RegexOptions.IgnoreCase;               }
                if (opts.IndexOf("ignorepatternwhitespace") >= 0) { options |= RegexOptions.IgnorePatternWhitespace; }
                
            }
            string grp = null;
            if (parameters.Length > 3) {
                grp = parameters[3];
            }
            if (index < 0) {
                return getMatchString(Regex.Match(value, parameters[0], options), grp);
            }
            Regex rx = new Regex(parameters[0], options);
            MatchCollection matches = rx.Matches(value);
            // Matches are counted from 0, so an index equal to or beyond the count yields an empty
            // string instead of an exception.
            if (index >= matches.Count) {
                return "";
            }
            return getMatchString(matches[index], grp);
        }

        private string getMatchString(Match m, string grp) {
            // With no group the whole match is returned. A failed Regex.Match has an empty Value,
            // so no match gives "".
            if (Utilities.IsNullOrEmpty(grp)) {
                return m.Value;
            } else if (Utilities.EqualsInvariant(grp, "all")) {
                int count  = m.Groups.Count;
                TextBuilder s = new TextBuilder();
                for (int i = 0; i < count; i++) {
                    s.Append(m.Groups[i].Value);
                    if (i < count - 1) {
                        s.Append(',');
                    }
                }
                return s.ToString();
            } else if (Utilities.IsAllDigits(grp)) {
                int gInt = Utilities.ParseIntOrDefault(grp, 0);
                return m.Groups[gInt].Value;
            } else {
                return m.Groups[grp].Value;
            }
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of "+
              "the regular expression supplied in the pattern parameter.'>"+
              "<ns prefix=String         name=http://formatters.example/formatters/string />"+
              "<input name='pattern' desc='The regular expression pattern to match.' required='true' />"+
              "<input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/>"+
              "<input name='option'  desc='The optional comma-separated list of regular expression options. "+
              "Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' />" +
              "<input name='group'   desc='The named group of the match to return.  Only valid if a name is provided in the regex.  Setting this value to \\'all\\'"+
              " will return a comma-seperated list of all group matches in the specified index.' />" +
              "<output                     desc='The result of the regular expression match.'/>" +
              "</mirorel:info>";
        }

    }

}
