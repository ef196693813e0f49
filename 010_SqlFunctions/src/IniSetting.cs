/*
 * Parses one settings line of the form key=value into a key, a value and an optional bracketed
 * index, then converts the value on request to a bool, int or long. The constructor does all the
 * splitting: it trims both sides of the first '=', handles a value that opens with a double quote
 * and, when asked, resolves backslash escapes, and it takes the bracket part out of the key as
 * index text. GetIndex parses that index text lazily, and the conversion methods raise
 * CryptoException with code 202 on text they reject.
 */
using System;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
    internal sealed class IniSetting
    {
        private string key = "";
        private string value = "";
        /// <summary>
        /// True when the line has no '=', in which case the whole trimmed line is the key and value
        /// stays empty.
        /// </summary>
        private bool noAssignment = false;
        /// <summary>
        /// Stays -1 until GetIndex parses indexText into a number.
        /// </summary>
        private int index = -1;
        private string indexText = "";

        public IniSetting(string line)
            : this(line, false)
        {
        }

        public IniSetting(string line, bool unescape)
        {
            // A null or empty line leaves key and value empty and noAssignment false.
            if (line == null || line.Length == 0)
            {
                return;
            }

            int equalsPos = line.IndexOf("=");

            if (equalsPos == -1)
            {
                noAssignment = true;
                key = line.Trim();
            }
            else
            {
                key = StringHelper.J(line, 0, equalsPos).Trim();
                if (equalsPos < line.Length - 1)
                {
                    value = StringHelper.Cb(line, equalsPos + 1).Trim();
                }
                // Only a leading double quote triggers unquoting; end is reduced by one only when
                // the last character is also a quote.
                if (value.StartsWith("\""))
                {
                    int end = value.Length;
                    if (value[end - 1] == '"')
                    {
                        end--;
                    }
                    value = StringHelper.J(value, 1, end);
                    if (unescape)
                    {
                        TextBuilder builder = new TextBuilder();
                        for (int k = 0; k < value.Length; k++)
                        {
                            // A backslash followed by another character is consumed as a pair: r,
                            // n and t give CR, LF and tab, and any other character stands for
                            // itself, so a backslash before a quote yields just the quote; a
                            // backslash in the last position is passed on unchanged because k + 1
                            // is out of range.
                            if (value[k] == '\\' && k + 1 < value.Length)
                            {
                                k++;
                                if (value[k] == 'r')
                                {
                                    builder.Rk('\r');
                                }
                                else if (value[k] == 'n')
                                {
                                    builder.Rk('\n');
                                }
                                else if (value[k] == 't')
                                {
                                    builder.Rk('\t');
                                }
                                else
                                {
                                    builder.Rk(value[k]);
                                }
                            }
                            else
                            {
                                builder.Rk(value[k]);
                            }
                        }

                        value = builder.F();
                    }
                }
            }

            int openPos = key.IndexOf("[");
            if (openPos != -1)
            {
                // Parsing index
                int closePos = key.IndexOf("]", openPos);
                // A missing ']' is treated as if it sat just past the end of the key.
                if (closePos < 0)
                {
                    closePos = key.Length;
                }

                if (closePos != openPos)  // brackets can be empty, in which case the index is -1.
                {
                    indexText = StringHelper.J(key, openPos + 1, closePos).Trim();
                }

                key = StringHelper.J(key, 0, openPos) + ((closePos == key.Length) ? "" : StringHelper.Cb(key, closePos + 1));
            }
        }

        /// <summary>
        /// Empty or non-numeric index text makes int.Parse throw, and the exception is swallowed,
        /// so callers get -1; a parsed non-negative number is cached, while a negative one is
        /// returned but reparsed on every call because the cache test is index &lt; 0.
        /// </summary>
        public int GetIndex()
        {
            if (this.index < 0)
            {
                try
                {
                    this.index = int.Parse(indexText);
                }
                catch (Exception)
                {
                }
            }

            return this.index;
        }

        public bool HasNoAssignment()
        {
            return noAssignment;
        }

        public bool KeyMatches(string name)
        {
            bool matches = StringHelper.CK(key, name);
            return matches;
        }

        public string GetKey()
        {
            string result = key;
            return result;
        }

        public string GetValue()
        {
            return value;
        }

        public string GetStringValue()
        {
            return value;
        }

        /// <summary>
        /// Accepts 1/yes/true and 0/no/false regardless of case or surrounding spaces; anything
        /// else, including an empty value, throws code 202.
        /// </summary>
        public bool GetBool()
        {
            string text = value.ToLower().Trim();
            if (text.Equals("1") || text.Equals("yes") || text.Equals("true"))
            {
                return true;
            }
            else if (text.Equals("0") || text.Equals("no") || text.Equals("false"))
            {
                return false;
            }

            throw new CryptoException(202, "Error parsing boolean value \"" + key + "\": [" + value + "]");
        }

        /// <summary>
        /// The same boolean words map to 1 and 0 before any numeric parsing is tried.
        /// </summary>
        public int GetInt()
        {
            string text = value.ToLower().Trim();
            if (text.Equals("1") || text.Equals("yes") || text.Equals("true"))
            {
                return 1;
            }
            else if (text.Equals("0") || text.Equals("no") || text.Equals("false"))
            {
                return 0;
            }

            try
            {
                // Text after a leading 0x goes to StringHelper.tI and is cast to Int32; other text
                // goes to int.Parse, and any failure is rethrown as CryptoException 202.
                if (text.StartsWith("0x"))
                {
                    return (Int32)StringHelper.tI(StringHelper.Cb(text, 2));
                }
                else
                {
                    return int.Parse(text);
                }
            }
            catch (System.Exception)
            {
                throw new CryptoException(202, "Error parsing integer value \"" + key + "\": [" + value + "]");
            }
        }

        /// <summary>
        /// Unlike GetInt, accepts no boolean words, so a value of true throws here.
        /// </summary>
        public long GetLong()
        {
            string text = value.ToLower().Trim();
            try
            {
                if (text.StartsWith("0x"))
                {
                    return StringHelper.tM(StringHelper.Cb(text, 2));
                }
                else
                {
                    return long.Parse(text);
                }
            }
            catch (System.Exception)
            {
                throw new CryptoException(202, "Error parsing long value \"" + key + "\": [" + value + "]");
            }
        }

    } // IniSetting
} // SqlFunctions
