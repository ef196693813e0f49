/*
 * Parses a small character-pattern language and uses it to clean strings. The constructor scans
 * the pattern once. A [..] group adds single characters or a-z style ranges to an include list, a
 * [^..] group adds them to an exclude list, and a {..} group sets length limits; every other
 * character is ignored. Sanitize then walks a value character by character and asks IsAllowed
 * whether to keep, replace or drop each one. It stops early when the builder's B() reaches
 * maxLength. CharRange holds one entry of either list.
 */
using System;
using System.Linq;
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class CharPattern
    {
        /// <summary>
        /// -1 means no limit. These are set only by a {..} group.
        /// </summary>
        private int minLength;
        private int maxLength;
        /// <summary>
        /// Both lists stay null until a group adds an entry. IsAllowed treats a null include list
        /// as allowing every character that is not excluded.
        /// </summary>
        private ItemList<CharPattern.CharRange> includedRanges;
        private ItemList<CharPattern.CharRange> excludedRanges;
        public CharPattern(string pattern)
        {
            this.minLength = -1;
            this.maxLength = -1;
            int num = 0;
            while (num < pattern.Length)
            {
                char c = pattern[num];
                if (c == '[')
                {
                    num++;
                    c = pattern[num];
                    bool flag = false;
                    // '^' counts as negation only directly after '['; the whole group then goes to
                    // the exclude list.
                    if (c == '^')
                    {
                        flag = true;
                        num++;
                    }
                    CharPattern.CharRange range = null;
                    bool flag3 = false;
                    while (num < pattern.Length)
                    {
                        c = pattern[num];
                        bool isEnd = c == ']';
                        if (isEnd)
                        {
                            break;
                        }
                        // A '-' only sets a flag; the next character becomes Last of the range
                        // just opened. So "a-z" yields one range a..z, while "abc" yields three
                        // single-character ranges. The loop stops on ']', and the outer num++
                        // steps past it.
                        if (c == '-')
                        {
                            flag3 = true;
                        }
                        else
                        {
                            if (flag3)
                            {
                                if (range != null)
                                {
                                    range.Last = c;
                                    range = null;
                                }
                            }
                            else
                            {
                                range = AddRange(flag);
                                range.First = c;
                            }
                            flag3 = false;
                        }
                        num++;
                    }
                }
                else
                {
                    // Without a closing '}' the group is ignored. The scan does not jump over the
                    // braces; their contents are skipped because they are neither '[' nor '{'. The
                    // text from StringSlicer.g is split on commas: one part sets both limits, and
                    // two parts set minimum and maximum separately. An empty part leaves its limit
                    // at -1, and a part that fails to parse gives -1.
                    if (c == '{')
                    {
                        int num2 = pattern.IndexOf('}', num + 1);
                        if (num2 > num)
                        {
                            string[] array = Utilities.SplitByCharOptions(StringSlicer.g(pattern, num + 1, num2), false, ',');
                            if (array.Length == 1)
                            {
                                if (!Utilities.IsNullOrEmpty(array[0]))
                                {
                                    this.minLength = Utilities.ParseIntOrDefault(array[0], -1);
                                    this.maxLength = this.minLength;
                                }
                            }
                            else
                            {
                                if (array.Length == 2)
                                {
                                    if (!Utilities.IsNullOrEmpty(array[0]))
                                    {
                                        this.minLength = Utilities.ParseIntOrDefault(array[0], -1);
                                    }
                                    if (!Utilities.IsNullOrEmpty(array[1]))
                                    {
                                        this.maxLength = Utilities.ParseIntOrDefault(array[1], -1);
                                    }
                                }
                            }
                        }
                    }
                }
                num++;
            }
        }
        /// <summary>
        /// Keeps each allowed character. A disallowed one is replaced by '_' when '_' itself is
        /// allowed and dropped otherwise; '\0' in c means no replacement. Example: with pattern
        /// "[a-z_]", "Ab-c" becomes "_b_c"; with "[a-z]" it becomes "bc".
        /// </summary>
        public string Sanitize(string value)
        {
            TextBuilder str = new TextBuilder();
            char c = default(char);
            if (this.IsAllowed('_'))
            {
                c = '_';
            }
            int length = value.Length;
            int num = 0;
            while (num < length)
            {
                char c2 = value[num];
                bool flag2 = this.IsAllowed(c2);
                if (flag2)
                {
                    str.uS(c2);
                }
                else
                {
                    if (c != '\0')
                    {
                        str.uS(c);
                    }
                }
                // The limit is tested after each append; a negative maxLength disables it.
                if (this.maxLength >= 0 && str.B() >= this.maxLength)
                {
                    break;
                }
                num++;
            }
            string result = str.ToString();
            return result;
        }
        /// <summary>
        /// Exclusions win: a character in any excluded range is rejected even if an included range
        /// also holds it. With no include list, every other character passes; with one, the
        /// character must fall in one of its ranges. For example, "[^0-9]" rejects only digits.
        /// </summary>
        private bool IsAllowed(char value)
        {
            bool flag = this.includedRanges == null;
            bool flag2;
            if (flag)
            {
                flag2 = true;
            }
            else
            {
                flag2 = false;
            }
            if (this.excludedRanges != null)
            {
                SourceEnumerator<CharPattern.CharRange> enumerator = this.excludedRanges.GetTypedEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CharPattern.CharRange range = enumerator.get_Current();
                        if (range.Contains(value))
                        {
                            bool result = false;
                            return result;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            if (this.includedRanges != null)
            {
                SourceEnumerator<CharPattern.CharRange> enumerator = this.includedRanges.GetTypedEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CharPattern.CharRange range = enumerator.get_Current();
                        if (range.Contains(value))
                        {
                            bool result = true;
                            return result;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return flag2;
        }
        /// <summary>
        /// Creates the target list on first use and returns the new range, so the caller can fill
        /// First and, after a '-', Last.
        /// </summary>
        private CharPattern.CharRange AddRange(bool exclude)
        {
            CharPattern.CharRange range = new CharPattern.CharRange();
            if (exclude)
            {
                if (this.excludedRanges == null)
                {
                    this.excludedRanges = new ItemList<CharPattern.CharRange>();
                }
                this.excludedRanges.Add(range);
            }
            else
            {
                if (this.includedRanges == null)
                {
                    this.includedRanges = new ItemList<CharPattern.CharRange>();
                }
                this.includedRanges.Add(range);
            }
            return range;
        }
        internal sealed class CharRange
        {
            public char First;
            public char Last;
            public CharRange()
            {
                this.First = '\0';
                this.Last = '\0';
            }
            /// <summary>
            /// A Last of '\0' marks a single character matched by equality. Otherwise the range is
            /// inclusive at both ends, so a..z holds both 'a' and 'z'.
            /// </summary>
            public bool Contains(char value)
            {
                bool flag = this.Last == '\0';
                bool result;
                if (flag)
                {
                    result = (value == this.First);
                }
                else
                {
                    result = (value >= this.First && value <= this.Last);
                }
                return result;
            }
        }
    }
}
