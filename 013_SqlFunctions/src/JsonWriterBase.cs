/*
 * Provides shared state and helpers for the XML-to-row writers that derive from it. PathStack
 * tracks the chain of open element names and gives each one a sibling index. The Error field holds
 * an exception that the writers catch during event handling, and ThrowIfError rethrows it later.
 * NormalizePath turns a caller-supplied path into one canonical slash-separated form. BuildKeyMap
 * applies NormalizePath to every key of a filter map, producing the lookup table the writers match
 * element and attribute paths against.
 */
using System;

namespace SqlFunctions
{
    internal class JsonWriterBase
    {
        /// <summary>
        /// Keeps a stack of element names together with an occurrence index per name. For each
        /// depth, seenNames and seenCounts are parallel lists holding the names already pushed at
        /// that depth and how many times each has been seen. A name therefore gets index 0 the
        /// first time it appears among siblings, then 1, 2 and so on for repeats.
        /// </summary>
        public sealed class PathStack
        {
            private string[] names = new string[16];

            private int[] indexes = new int[16];

            /// <summary>
            /// Entry d of seenNames and seenCounts belongs to depth d; position p in one list pairs
            /// with position p in the other.
            /// </summary>
            private CountedList[] seenNames = new CountedList[16];

            private CountedList[] seenCounts = new CountedList[16];

            /// <summary>
            /// Shared capacity of all four arrays; Push doubles it when count reaches it.
            /// </summary>
            private int capacity = 16;

            private int count = 0;

            public void Push(string name)
            {
                string[] newNames;
                int[] newIndexes;
                CountedList[] newSeenNames, newSeenCounts;
                int index, position;
                // Growth doubles capacity and copies only the first count entries of each array,
                // so the slot at the new count is null and gets fresh lists below.
                bool check = this.count == capacity;
                if (check)
                {
                    capacity *= 2;
                    newNames = new string[capacity];
                    SystemUtil.CopyArray(this.names, 0, newNames, 0, this.count);
                    this.names = newNames;
                    newIndexes = new int[capacity];
                    SystemUtil.CopyArray(this.indexes, 0, newIndexes, 0, this.count);
                    this.indexes = newIndexes;
                    newSeenNames = new CountedList[capacity];
                    SystemUtil.CopyArray(seenNames, 0, newSeenNames, 0, this.count);
                    seenNames = newSeenNames;
                    newSeenCounts = new CountedList[capacity];
                    SystemUtil.CopyArray(seenCounts, 0, newSeenCounts, 0, this.count);
                    seenCounts = newSeenCounts;
                }
                // The lists for a depth are created lazily, because Pop nulls them when the
                // element one level up closes.
                check = seenNames[this.count] == null;
                if (check)
                {
                    seenNames[this.count] = new CountedList();
                    seenCounts[this.count] = new CountedList();
                }

                index = 0;

                // For a repeated name, the stored counter is incremented and used as the index;
                // for a new name, index stays 0 and the counter starts at 0.
                position = seenNames[this.count].IndexOf((object)name);
                check = position >= 0;
                if (check)
                {
                    index = (int)seenCounts[this.count].GetAt(position);
                    index++;
                    seenCounts[this.count][position] = (object)index;
                }
                else
                {
                    seenNames[this.count].Add((object)name);
                    seenCounts[this.count].Add((object)index);
                }

                this.names[this.count] = name;
                this.indexes[this.count] = index;
                this.count++;
            }

            /// <summary>
            /// Pop clears the sibling lists one level deeper than the element being removed, not
            /// the popped level itself. Example: pushing a, b, popping b, then pushing b again
            /// gives b index 1. Popping a then clears depth 1, so b under the next parent starts
            /// again at 0. On an empty stack Pop does nothing.
            /// </summary>
            public void Pop()
            {
                bool check = this.count > 0;
                if (!check)
                {
                    return;
                }

                // This guard avoids indexing past the arrays when count equals their length.
                check = this.count >= seenNames.Length;
                if (!check)
                {
                    seenNames[this.count] = null;
                    seenCounts[this.count] = null;
                }

                this.count--;
            }

            public string NameAt(int position)
            {
                string name = this.names[position];
                return name;
            }

            /// <summary>
            /// Returns -1 for an empty stack; otherwise returns the sibling index of the innermost
            /// element.
            /// </summary>
            public int CurrentIndex()
            {
                int index;
                bool empty = this.count == 0;
                if (empty)
                {
                    index = -1;
                }
                else
                {
                    index = this.indexes[this.count - 1];
                }

                return index;
            }

            public int IndexAt(int position)
            {
                int index = this.indexes[position];
                return index;
            }

            public int Depth()
            {
                int depth = this.count;
                return depth;
            }
        }

        /// <summary>
        /// The writers' event handlers store caught exceptions here and return early on later
        /// events while it is set.
        /// </summary>
        public Exception Error;

        public static string WildcardChar = "%";

        /// <summary>
        /// BuildKeyMap sizes its map with the first entry greater than twice the source count.
        /// Beyond the last entry, the doubled count is used unchanged.
        /// </summary>
        internal static int[] PrimeSizes = new int[] {11,23,31,43,61,83,101,127,149,163,181,211,233,251,271,293,313,347,373,401};

        protected internal string Charset = "utf-8";

        protected internal bool LowerCaseKeys = true;


        public JsonWriterBase()
        {

        }

        /// <summary>
        /// A DetailedException is rethrown as is; any other stored exception is wrapped in a
        /// DetailedException carrying its message.
        /// </summary>
        public void ThrowIfError()
        {
            bool noError = this.Error == null;
            if (!noError)
            {
                if (this.Error is DetailedException)
                {
                    throw (DetailedException)this.Error;
                }

                throw new DetailedException("JSON parsing error.", Utilities.GetExceptionMessage(this.Error));
            }
        }

		/// <summary>
		/// The normalized form uses forward slashes, puts WildcardChar in place of '*', starts with
		/// '/', and has no trailing slash except for the bare root "/". Empty segments, such as
		/// those from "//", are dropped. For each segment, the text after the first ':' is kept; a
		/// segment without ':' has colon -1, so the slice starts at 0.
		/// </summary>
		public static string NormalizePath(string path, bool removeZeroIndex)
		{
			string[] segments;
			int i, colon;
			string segment;
			int bracket;
			string predicate, result;
			bool check = path.Length > 0;
			// An empty path yields "" rather than the root "/".
			if (!check) return "";

			path = path.Replace("\\", "/");
			path = path.Replace("*", WildcardChar);

			check = !path.StartsWith("/");
			if (check)
			{
				path = "/" + path;
			}

			check = path.EndsWith("/");
			if (check)
			{
				check = path.Length == 1;
				// A path that is only "/" (including a lone backslash after replacement) is
				// returned here, before the trailing slash is cut.
				if (check) { return path; }
				path = StringSlicer.g(path, 0, path.Length - 1);
			}

			check = removeZeroIndex;
			if (check)
			{
				// With removeZeroIndex set, every "[0]" is dropped, so "/a[0]/b" and "/a/b"
				// normalize to the same key.
				path = path.Replace("[0]", "");
			}

			segments = Utilities.SplitString(path, "/");

			// The path is rebuilt from the split segments, each nonempty one prefixed by "/".
			path = "";
			for (i = 0; i < segments.Length; i++) {
				check = !Utilities.IsNullOrEmpty(segments[i]);
				if (check)
				{
					colon = segments[i].IndexOf(':');
					segment = segments[i];
					// Only the last segment keeps a bracketed predicate, with whitespace and
					// &quot; stripped; a bracket in an earlier segment is cut only by the prefix
					// removal, not kept separately.
					check = i == segments.Length - 1 && segments[i].IndexOf('[') > 0;
					if (check)
					{
						bracket = segments[i].IndexOf('[');
						// The colon search is limited to the characters before the bracket, so a
						// ':' inside the predicate is not taken as a prefix separator.
						colon = segment.IndexOf(':', 0, bracket);

						path = path + "/" + StringSlicer.g(segment, colon + 1, bracket);

						predicate = Utilities.RegexReplace(StringSlicer.c(segment, bracket), "\\s+|&quot;", "");
						path += predicate;
					}
					else
					{
						path = path + "/" + StringSlicer.g(segment, colon + 1, segment.Length);
					}
				}
			}


			result = path;

			return result;
		}

		/// <summary>
		/// A null source gives an empty map. Otherwise the map is sized from PrimeSizes; for
		/// example, 7 entries give 14, and the first listed size above 14 is 23. Each key is
		/// normalized with NormalizePath while its value, used by the writers as the column name,
		/// is kept. ProcessRecord passes LowerCaseKeys as lowerCaseValues, so it is the column
		/// names that get lowercased, not the paths.
		/// </summary>
		public PropertyMap BuildKeyMap(PropertyMap source, bool lowerCaseValues, bool removeZeroIndex)
		{
			int size, i;
			PropertyMap map;
			IObjectHolder keys;
			string key, value, normalized;
			PropertyMap result;
			bool check = source == null;
			if (!check)
			{
				size = source.GetCount() * 2;
				for (i = 0; i < PrimeSizes.Length; i++)
				{
					check = PrimeSizes[i] > size;
					if (check)
					{
						size = PrimeSizes[i];
						break;
					}
				}

				map = new PropertyMap(size);

				for (keys = source.GetKeys(); keys.IsDirty(); )
				{
					key = (string)keys.GetObject();
					value = (string)source.GetValue((object)key);
					normalized = NormalizePath(key, removeZeroIndex);
					map.ReplaceValue(normalized, lowerCaseValues ? value.ToLower() : value);
				}

				result = map;
			}
			else
			{
				result = new PropertyMap(1);
			}

			return result;
		}
    }
}
