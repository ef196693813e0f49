/*
 * Provides shared path and error helpers for the JSON parsers. ToJsonPath rewrites dotted,
 * backslashed or $-prefixed paths into the /json/... form that JsonStream compares against its
 * path buffer, with NormalizePath handling the $ form first. FlattenToMap applies ToJsonPath to
 * every key of a property map. Handler exceptions are parked in PendingError and raised later by
 * ThrowIfError.
 */
using System;

namespace SqlFunctions
{
	internal class JsonParserBase
	{
		public static string WildcardMarker = "%";
		public static int NoFlags = 0;
		public static int StrictFlag = 1;
		/// <summary>
		/// FlattenToMap picks the first of these sizes that is larger than twice the entry count.
		/// </summary>
		internal static int[] PrimeSizes = new int[]{11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
		protected internal string EncodingName = "utf-8";
		protected internal bool LowerCaseNames = true;

		public Exception PendingError;

		public void ThrowIfError()
		{
			if (PendingError == null)
			{
				return;
			}
			DetailedException detailed = PendingError as DetailedException;
			if (detailed != null)
			{
				throw detailed;
			}
			// A DetailedException is rethrown as is; any other error is wrapped with its message
			// under a fixed title.
			throw new DetailedException("JSON parsing error.", Utilities.GetExceptionMessage(PendingError));
		}

		public static bool IsInArray(JsonReader reader, int depth)
		{
			return depth >= 1 && reader.l(depth - 1).Equals("[");
		}

		public static bool IsNestedInArray(JsonReader reader, int depth)
		{
			return depth >= 2 && reader.l(depth - 2).Equals("[");
		}

		public static string ToJsonPath(string path)
		{
			if (path == null)
			{
				return "";
			}
			TextBuilder result = new TextBuilder(1024);
			TextBuilder bracket = new TextBuilder(1024);
			if (path.Length <= 0)
			{
				return "";
			}
			try
			{
				// Only $-prefixed paths change here. If normalizing throws, the raw path is used
				// instead.
				path = NormalizePath(path, true);
			}
			catch (Exception)
			{
			}
			bool inBracket = false;
			for (int i = 0; i < path.Length; i++)
			{
				char ch = path[i];
				// A '[' opens a bracket segment only at the start or right after '/'. Elsewhere it
				// is kept literally, so book[2] passes through as typed.
				if (ch == '[')
				{
					if (i > 0 && path[i - 1] != '/')
					{
						result.uS(ch);
					}
					else
					{
						inBracket = true;
						bracket.U(0);
					}
				}
				else if (ch == ']')
				{
					if (!inBracket)
					{
						result.uS(ch);
					}
					else
					{
						inBracket = false;
						string content = bracket.ToString();
						// Digit-only or "i" content keeps its [n] form; any other content becomes
						// a bare path segment. For example, $['a'] normalizes to /[a] and ends as
						// /json/a.
						if (path[i - 1] == '\'')
						{
							result.uS(content);
						}
						else if (Utilities.IsAllDigits(content) || content.ToLower().Equals("i"))
						{
							result.uS("[").uS(content).uS("]");
						}
						else
						{
							result.uS(content);
						}
						bracket.U(0);
					}
				}
				else if (inBracket)
				{
					// Quotes right after '[' or right before ']' are dropped; quotes inside a name
					// are kept.
					if (ch != '\'' || (path[i - 1] != '[' && path[i + 1] != ']'))
					{
						bracket.uS(ch);
					}
				}
				else if (ch == '\\' || ch == '.')
				{
					result.uS("/");
				}
				else if (i > 0 && ch == '/' && path[i - 1] == '/')
				{
					continue;
				}
				else
				{
					result.uS(ch);
				}
			}
			// Example: $.store.book[*] becomes /store/book[*] after NormalizePath, then
			// /json/store/book[%] once the prefix is added and * is swapped for the wildcard
			// marker.
			path = result.ToString();
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			if (!path.ToLower().StartsWith("/json"))
			{
				path = "/json" + path;
			}
			if (path.EndsWith("/"))
			{
				path = StringSlicer.g(path, 0, path.Length - 1);
			}
			path = path.Replace("*", WildcardMarker);
			result.U(0);
			bracket.U(0);
			return path;
		}

		public PropertyMap FlattenToMap(PropertyMap map, bool lowerCase)
		{
			if (map == null)
			{
				return new PropertyMap(1);
			}
			// Example: 10 entries give 20 and a capacity of 23. From 201 entries on, no size
			// exceeds the doubled count, so it is used unchanged.
			int capacity = map.GetCount() * 2;
			for (int i = 0; i < PrimeSizes.Length; i++)
			{
				if (PrimeSizes[i] > capacity)
				{
					capacity = PrimeSizes[i];
					break;
				}
			}
			PropertyMap result = new PropertyMap(capacity);
			IObjectHolder keys = map.GetKeys();
			while (keys.IsDirty())
			{
				string key = (string) keys.GetObject();
				string value = (string) map.GetValue(key);
				// Keys that normalize to the same path collapse into one entry, and the later one
				// wins.
				result.ReplaceValue(ToJsonPath(key), lowerCase ? value.ToLower() : value);
			}
			return result;
		}

		public static string NormalizePath(string path, bool keepBrackets)
		{
			// Paths not starting with '$' are returned untouched; every other result starts with
			// '/'.
			if (path.IndexOf('$') != 0)
			{
				return path;
			}
			path = StringSlicer.c(path, 1);
			TextBuilder result = new TextBuilder("/");
			bool inBracket = false;
			char previous = '/';
			for (int i = 0; i < path.Length; i++)
			{
				char ch = path[i];
				if (ch == '.')
				{
					if (inBracket)
					{
						result.uS(".");
					}
					else if (result.B(result.B() - 1) != '/')
					{
						result.uS("/");
					}
				}
				else if (ch == '[')
				{
					// keepBrackets decides whether a quoted segment like ['a'] stays bracketed or
					// becomes a plain /a segment. Unquoted brackets such as [0] are always kept.
					if (path[i + 1] != '\'')
					{
						result.uS("[");
						inBracket = true;
					}
					else if (keepBrackets)
					{
						if (i > 1 && path[i - 1] == ']')
						{
							result.uS("/");
						}
						result.uS("[");
						inBracket = true;
					}
					else if (result.B(result.B() - 1) != '/')
					{
						result.uS("/");
					}
				}
				else if (ch != '\'')
				{
					if (ch == ']')
					{
						if (previous != '\'' || keepBrackets)
						{
							result.uS(']');
						}
						inBracket = false;
					}
					else
					{
						result.uS(ch);
					}
				}
				previous = ch;
			}
			return result.ToString();
		}
	}
}
