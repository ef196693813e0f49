using System;
using System.Linq;
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class CharPattern
    {
        private int minLength;
        private int maxLength;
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
                    bool flag2 = c == '^';
                    if (flag2)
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
                        bool flag4 = c == '-';
                        if (flag4)
                        {
                            flag3 = true;
                        }
                        else
                        {
                            bool flag5 = flag3;
                            if (flag5)
                            {
                                bool flag6 = range != null;
                                if (flag6)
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
                    bool flag7 = c == '{';
                    if (flag7)
                    {
                        int num2 = pattern.IndexOf('}', num + 1);
                        bool flag8 = num2 > num;
                        if (flag8)
                        {
                            string[] array = Utilities.SplitByCharOptions(StringSlicer.g(pattern, num + 1, num2), false, ',');
                            bool flag9 = array.Length == 1;
                            if (flag9)
                            {
                                bool flag10 = !Utilities.IsNullOrEmpty(array[0]);
                                if (flag10)
                                {
                                    this.minLength = Utilities.ParseIntOrDefault(array[0], -1);
                                    this.maxLength = this.minLength;
                                }
                            }
                            else
                            {
                                bool flag11 = array.Length == 2;
                                if (flag11)
                                {
                                    bool flag12 = !Utilities.IsNullOrEmpty(array[0]);
                                    if (flag12)
                                    {
                                        this.minLength = Utilities.ParseIntOrDefault(array[0], -1);
                                    }
                                    bool flag13 = !Utilities.IsNullOrEmpty(array[1]);
                                    if (flag13)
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
        public string Sanitize(string value)
        {
            TextBuilder str = new TextBuilder();
            char c = default(char);
            bool flag = this.IsAllowed('_');
            if (flag)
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
                    bool flag3 = c != '\0';
                    if (flag3)
                    {
                        str.uS(c);
                    }
                }
                bool flag4 = this.maxLength >= 0 && str.B() >= this.maxLength;
                if (flag4)
                {
                    break;
                }
                num++;
            }
            string result = str.ToString();
            return result;
        }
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
            bool flag3 = this.excludedRanges != null;
            if (flag3)
            {
                SourceEnumerator<CharPattern.CharRange> enumerator = this.excludedRanges.GetTypedEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CharPattern.CharRange range = enumerator.get_Current();
                        bool flag4 = range.Contains(value);
                        if (flag4)
                        {
                            bool result = false;
                            return result;
                        }
                    }
                }
                finally
                {
                    bool flag5 = enumerator != null;
                    if (flag5)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            bool flag6 = this.includedRanges != null;
            if (flag6)
            {
                SourceEnumerator<CharPattern.CharRange> enumerator = this.includedRanges.GetTypedEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CharPattern.CharRange range = enumerator.get_Current();
                        bool flag4 = range.Contains(value);
                        if (flag4)
                        {
                            bool result = true;
                            return result;
                        }
                    }
                }
                finally
                {
                    bool flag7 = enumerator != null;
                    if (flag7)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return flag2;
        }
        private CharPattern.CharRange AddRange(bool exclude)
        {
            CharPattern.CharRange range = new CharPattern.CharRange();
            bool flag = exclude;
            if (flag)
            {
                bool flag2 = this.excludedRanges == null;
                if (flag2)
                {
                    this.excludedRanges = new ItemList<CharPattern.CharRange>();
                }
                this.excludedRanges.Add(range);
            }
            else
            {
                bool flag3 = this.includedRanges == null;
                if (flag3)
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
