/*
 * Holds the state and helpers shared by the XML stream classes: the stored callback error, path
 * normalization for configured keys, conversion of key collections and a stack of element names
 * with sibling indexes. NormalizePath gives configured paths and wildcard patterns one form, which
 * ConvertProperties applies to every key. NameStack tells repeated children of the same parent
 * apart by the order they appear in.
 */
using System;

namespace SqlFunctions
{
    internal class XmlStreamBase
    {
        /// <summary>
        /// Set by parser callbacks instead of throwing; ThrowIfError raises it later.
        /// </summary>
        public Exception LastError;

        protected internal string EncodingName = "utf-8";

        protected internal bool PreserveNames = true;

        /// <summary>
        /// Configured "*" wildcards are turned into this marker by NormalizePath.
        /// </summary>
        public static string WildcardMarker = "%";

        /// <summary>
        /// A stored LogException is rethrown as is; any other exception is wrapped in a new
        /// LogException.
        /// </summary>
        public void ThrowIfError()
        {
            bool flag = this.LastError != null;
            if (flag)
            {
                flag = this.LastError is LogException;
                if (flag)
                {
                    throw (LogException)this.LastError;
                }
                throw new LogException("JSON parsing error.", StringUtil.qD(this.LastError));
            }
        }

        /// <summary>
        /// Puts a path into one form; for example "ns:root\item*" first becomes "/ns:root/item%",
        /// and an empty path comes back empty.
        /// </summary>
        public static string NormalizePath(string path, bool stripZeroIndex)
        {
            string result;
            bool flag = path.Length > 0;
            if (!flag)
            {
                result = "";
            }
            else
            {
                path = path.Replace("\\", "/");
                path = path.Replace("*", WildcardMarker);
                flag = path.StartsWith("/");
                if (!flag)
                {
                    path = "/" + path;
                }
                // A lone "/" is returned as is, so the root path survives the trimming.
                flag = path.EndsWith("/");
                if (flag)
                {
                    flag = path.Length == 1;
                    if (flag)
                    {
                        return path;
                    }
                    path = StringUtil2.U(path, 0, path.Length - 1);
                }
                // With stripZeroIndex set, "[0]" is removed anywhere in the path.
                if (stripZeroIndex)
                {
                    path = path.Replace("[0]", "");
                }
                string[] parts = StringUtil.KJ(path, "/");
                path = "";
                for (int i = 0; i < parts.Length; i++)
                {
                    flag = StringUtil.Xh(parts[i]);
                    if (!flag)
                    {
                        // Any prefix up to the first colon of the name is cut from each segment. When
                        // there is no colon, IndexOf gives -1 and the segment is taken from index 0.
                        int colon = parts[i].IndexOf(':');
                        string part = parts[i];
                        // Only the last segment may carry a filter, and only when its '[' is past
                        // index 0.
                        flag = i == parts.Length - 1 && part.IndexOf('[') > 0;
                        if (flag)
                        {
                            int bracket = part.IndexOf('[');
                            // The prefix search is limited to the part before '[', so a colon
                            // inside the filter value is not taken for a prefix.
                            colon = part.IndexOf(':', 0, bracket);
                            path = path + "/" + StringUtil2.U(part, colon + 1, bracket);
                            // Whitespace and "&quot;" are removed from the filter, so [@id =
                            // &quot;x&quot;] becomes [@id=x].
                            string filter = StringUtil.og(StringUtil2.d(part, bracket), "\\s+|&quot;", "");
                            path += filter;
                        }
                        else
                        {
                            path = path + "/" + StringUtil2.U(part, colon + 1, part.Length);
                        }
                    }
                }
                result = path;
            }
            return result;
        }

        /// <summary>
        /// Copies values with every key passed through NormalizePath and, when lowerCase is set,
        /// with lower-cased values; null input gives a new ColumnCollection(1).
        /// </summary>
        public ColumnCollection ConvertProperties(ColumnCollection values, bool lowerCase, bool stripZeroIndex)
        {
            ColumnCollection result;
            bool flag = values == null;
            if (flag)
            {
                result = new ColumnCollection(1);
            }
            else
            {
                // Twice e() is raised to the first listed prime above it, so 10 gives 20 and then
                // 23; past the last entry the doubled number is used.
                int capacity = values.e() * 2;
                for (int i = 0; i < HashPrimes.Length; i++)
                {
                    flag = HashPrimes[i] > capacity;
                    if (flag)
                    {
                        capacity = HashPrimes[i];
                        break;
                    }
                }
                ColumnCollection converted = new ColumnCollection(capacity);
                IValueSource keys = values.G();
                while (keys.YO())
                {
                    string key = (string)keys.Yi();
                    string value = (string)values.W(key);
                    string normalized = NormalizePath(key, stripZeroIndex);
                    converted.o(normalized, lowerCase ? value.ToLower() : value);
                }
                result = converted;
            }
            return result;
        }

      /// <summary>
      /// Keeps, for each depth, the names seen among the children of the open parent and how often
      /// each repeated, so every pushed name gets its position among same-named siblings.
      /// </summary>
      public sealed class NameStack
    {
        private string[] names = new string[16];
        private int[] indexes = new int[16];
        private StringSet[] siblingNames = new StringSet[16];
        private StringSet[] siblingCounts = new StringSet[16];
        private int capacity = 16;
        private int count = 0;

        public void Push(string s)
        {
            // Full arrays are doubled together so all four stay index-aligned.
            bool flag = this.count == this.capacity;
            if (flag)
            {
                this.capacity *= 2;
                string[] array = new string[this.capacity];
                Clock.X(this.names, 0, array, 0, this.count);
                this.names = array;
                int[] array2 = new int[this.capacity];
                Clock.X(this.indexes, 0, array2, 0, this.count);
                this.indexes = array2;
                StringSet[] array3 = new StringSet[this.capacity];
                Clock.X(this.siblingNames, 0, array3, 0, this.count);
                this.siblingNames = array3;
                StringSet[] array4 = new StringSet[this.capacity];
                Clock.X(this.siblingCounts, 0, array4, 0, this.count);
                this.siblingCounts = array4;
            }
            flag = this.siblingNames[this.count] == null;
            if (flag)
            {
                this.siblingNames[this.count] = new StringSet();
                this.siblingCounts[this.count] = new StringSet();
            }
            // The first "item" under a parent gets 0, the next "item" 1, the next 2.
            int num = 0;
            int num2 = this.siblingNames[this.count].IndexOf(s);
            flag = num2 >= 0;
            if (flag)
            {
                num = (int)this.siblingCounts[this.count].b(num2);
                num++;
                this.siblingCounts[this.count][num2] = num;
            }
            else
            {
                this.siblingNames[this.count].Add(s);
                this.siblingCounts[this.count].Add(num);
            }
            this.names[this.count] = s;
            this.indexes[this.count] = num;
            this.count++;
        }
        /// <summary>
        /// Drops the sibling lists of the level below the popped element, so a later element at the
        /// same depth starts its children at 0 again.
        /// </summary>
        public void Pop()
        {
            bool flag = this.count <= 0;
            if (!flag)
            {
                // When the stack is full there is no deeper level to clear.
                flag = this.count < this.siblingNames.Length;
                if (flag)
                {
                    this.siblingNames[this.count] = null;
                    this.siblingCounts[this.count] = null;
                }
                this.count--;
            }
        }

        public string NameAt(int i)
        {
            string result = this.names[i];
            return result;
        }

        /// <summary>
        /// Index of the top name, or -1 on an empty stack.
        /// </summary>
        public int TopValue()
        {
            bool flag = this.count == 0;
            int result;
            if (flag)
            {
                result = -1;
            }
            else
            {
                result = this.indexes[this.count - 1];
            }
            return result;
        }

        public int ValueAt(int i)
        {
            int result = this.indexes[i];
            return result;
        }

        public int Count()
        {
            int result = this.count;
            return result;
        }
    }

        /// <summary>
        /// Ascending table read by ConvertProperties.
        /// </summary>
        internal static int[] HashPrimes = new int[]
		{
			11,
			23,
			31,
			43,
			61,
			83,
			101,
			127,
			149,
			163,
			181,
			211,
			233,
			251,
			271,
			293,
			313,
			347,
			373,
			401
		};
    }
}
