/*
 * Helpers for JSON paths and parse state. ConvertToJsonPath first runs a path through
 * NormalizePath, then through its own character state machine, and then adds the /json prefix.
 * RehashEntries rebuilds a ColumnCollection keyed by those paths. ThrowIfError and
 * EnsureJsonContentType check the ParseError and ContentType fields, and EnsureJsonContentType
 * clears ContentType once it passes.
 */
using System;
using System.Data.Common;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions
{
	internal class JsonHandler
	{
		public JsonHandler()
		{
		}

		/// <summary>
		/// A stored LogException is rethrown as is. Any other stored exception is wrapped, with
		/// StringUtil.qD of it as the detail. With nothing stored, no exception is thrown.
		/// </summary>
		public void ThrowIfError()
		{
			if(ParseError != null)
			{
				if(ParseError is LogException)
					throw (LogException)ParseError;

				throw new LogException("JSON parsing error.", StringUtil.qD(ParseError));
			}
		}

		public static bool IsAfterArrayBracket(TextSession session, int position)
		{
			bool result;
			// Positions below 1 return false before GetString(position - 1) is reached, so
			// position 0 never asks for index -1.
			if(position < 1)
				result = false;
			else if(session.GetString(position - 1).Equals("["))
				result = true;
			else
				result = false;

			return result;
		}
		public static bool IsTwoBeforeArrayBracket(TextSession session, int position)
		{
			bool result;
			if(position < 2)
				result = false;
			else if(session.GetString(position - 2).Equals("["))
				result = true;
			else
				result = false;

			return result;
		}

		public static string ConvertToJsonPath(string path)
		{
			SqlTextBuilder builder;
			int state, index;
			bool hasNext;
			char current, next;
			string result;

			if(path == null)
			{
				result = "";
			}
			else
			{
				// If NormalizePath throws, the exception is dropped and the unnormalized path goes
				// through the state machine below.
				try
				{
					path = NormalizePath(path, true);
				}
				catch(System.Exception) // ignored
				{ }
				
				builder = new SqlTextBuilder("/");
				// States: 1 is the start of a segment, 2 is inside a name, 4 is a bare bracket at
				// segment start, 5 is a quoted ['...'] bracket, 3 is a bracket after a name, and 6
				// is just after a closing bracket. For example, a['b c'].d[2] hands a, /, b c, /,
				// d, [, 2, ] to the builder: the quoted bracket becomes a plain segment, while the
				// index keeps its brackets.
				state = 1;
				for(index=0; index < path.Length; index++)
				{
					hasNext = index+1 < path.Length;
					current = path[index];
					next = hasNext ? path[index+1] : '?';

					switch(state)
					{
						case 1:
							if(hasNext && current == '[' && next == '\'')
							{
								state = 5;
								index++;
							}
							else if(current == '[')
							{
								state = 4;
							}
							else if(current == '/' || current == '.')
							{
								// We don't include a forward slash if we already have one.
							}
							else
							{
								state = 2;
								builder.Ym(current);
							}
							break;
						case 2:
							if(hasNext && current == '[' && next == '\'')
							{
								state = 5;
								builder.Ym('/');
								index++;
							}
							else if(current == '[')
							{
								// Stepping the index back makes the loop re-read '[' in state 6,
								// which enters state 3 and keeps the bracket.
								state = 6; // Previous character state.
								index--;
							}
							else if(current == '/' || current == '.')
							{
								state = 1;
								builder.Ym('/');
							}
							else
							{
								builder.Ym(current);
							}
							break;
						case 4:
							if(current == ']')
							{
								state = 6; // Previous character state.
							}
							else
							{
								builder.Ym(current);
							}
							break;
						case 5:
							if(hasNext && current == '\'' && next == ']')
							{
								state = 6; // Previous character state.
								index++;
							}
							else
							{
								builder.Ym(current);
							}
							break;
						case 6:
							if(current == '[')
							{
								state = 3;
								builder.Ym('[');
							}
							else if(current == '/' || current == '.' || current == '\\')
							{
								state = 1;
								builder.Ym("/");
							}
							else
							{
								state = 2;
								builder.Ym(current);
							}
							break;
						case 3:
							if(current == ']')
							{
								state = 6; // Previous character state.
								builder.Ym(']');
							}
							else
							{
								builder.Ym(current);
							}
							break;
					}
				}

				switch(state)
				{
					case 5:
						builder.Ym("]");
						break;
				}
				
				path = builder.ToString();
				// The lower-cased path is compared with "/json" and "/json/" so an existing prefix
				// is not doubled. Afterwards, '*' wildcards become '%'.
				if(!path.ToLower().Equals("/json") && !path.ToLower().StartsWith("/json/"))
					path = "/json" + path;
				if(path.EndsWith("/"))
					path = StringUtil2.U(path, 0, path.Length - 1);
				result = path.Replace("*", "%");
			}
			return result;
		}

		public ColumnCollection RehashEntries(ColumnCollection entries, bool lowerCase)
		{
			int size, index;
			ColumnCollection rehashed;
			IValueSource keys;
			string key, value, path;
			ColumnCollection result;

			if(entries == null)
			{
				result = new ColumnCollection(1);
			}
			else
			{
				// The capacity is twice entries.e(), raised to the first larger HashSizes entry.
				// For example, 10 doubles to 20, which becomes 23. Past 401, the doubled count is
				// kept.
				size = entries.e() * 2;
				for(index=0; index < HashSizes.Length; index++)
				{
					if(HashSizes[index] > size)
					{
						size = HashSizes[index];
						break;
					}
				}

				rehashed = new ColumnCollection(size);
				keys = entries.G();
				while(keys.YO())
				{
					key = (string)keys.Yi();
					value = (string)entries.W(key);

					path = ConvertToJsonPath(key);
					rehashed.o(path, lowerCase ? value.ToLower() : value);
				}
				result = rehashed;
			}
			return result;
		}

		public static string NormalizePath(string path, bool keepBrackets)
		{
			SqlTextBuilder builder;
			int state, index;
			bool hasNext;
			char current, next;
			string result;

			// Only paths starting with '$' are rewritten; any other path comes back unchanged. A
			// null path throws on IndexOf.
			if(path.IndexOf('$') == 0)
			{
				path = StringUtil2.d(path, 1);

				builder = new SqlTextBuilder("/");
				// Dots become '/', and extra dots at a segment start are skipped. keepBrackets
				// matters only for a bracket at a segment start; a '[' after a name always
				// re-enters through state 6 and is kept. For example, remaining text a.b[0] hands
				// a, /, b, [, 0, ] to the builder.
				state = 1;
				for(index=0; index < path.Length; index++)
				{
					hasNext = index+1 < path.Length;
					current = path[index];
					next = hasNext ? path[index+1] : '?';

					switch(state)
					{
						case 1:
							if(keepBrackets && hasNext && current == '[' && next == '\'')
							{
								state = 5;
								builder.Ym("['");
								index++;
							}
							else if(keepBrackets && current == '[')
							{
								state = 4;
								builder.Ym("[");
							}
							else if(current == '.')
							{
								// We don't include a forward slash if we already have one.
							}
							else
							{
								state = 2;
								builder.Ym(current);
							}
							break;
						case 2:
							if(current == '[')
							{
								state = 6; // Previous character state.
								index--;
							}
							else if(current == '.')
							{
								state = 1;
								builder.Ym('/');
							}
							else
							{
								builder.Ym(current);
							}
							break;
						case 3:
						case 4:
							if(current == ']')
							{
								state = 6; // Previous character state.
								builder.Ym(']');
							}
							else
							{
								builder.Ym(current);
							}
							break;
						case 5:
							if(hasNext && current == '\'' && next == ']')
							{
								state = 6; // Previous character state.
								index++;
								builder.Ym("']");
							}
							else
							{
								builder.Ym(current);
							}
							break;
						case 6:
							if(current == '[')
							{
								state = 3;
								builder.Ym('[');
							}
							else if(current == '.')
							{
								state = 1;
								builder.Ym("/");
							}
							else
							{
								state = 2;
								builder.Ym(current);
							}
							break;
					}
					
				}

				// Brackets left open are closed: "]" for states 3 and 4, and "']" for a quoted
				// bracket.
				switch(state)
				{
					case 3:
					case 4:
						builder.Ym("]");
						break;
					case 5:
						builder.Ym("']");
						break;
				}
				
				result = builder.ToString();
			}
			else
			{
				result = path;
			}
			return result;
		}

		protected internal bool HasSameSlashCount(string first, string second)
		{
			// Both counters start at -1, so the offsets cancel and the raw slash counts are
			// compared. For example, "/a/b" and "/c/d" both count 2 and match. Null arguments
			// throw.
			int firstCount = -1;
			int secondCount = -1;
			for(int index=0; index < first.Length; index++)
			{
				if(first[index] == '/')
				{
					firstCount++;
				}
			}
			for(int index=0; index < second.Length; index++)
			{
				if(second[index] == '/')
				{
					secondCount++;
				}
			}

			bool result = firstCount == secondCount;
			return result;
		}

		protected internal void EnsureJsonContentType()
		{
			// A null ContentType passes. A non-null one must contain StringUtil.sR(BasePath,
			// "json"), or a "500" error is thrown. A passing value is then cleared, so a repeat
			// call without a new value also passes.
			if(ContentType != null && !ContentType.Contains(StringUtil.sR(BasePath, "json")))
			{
				string code = "500";
				string message = "Invalid JSON markup. Expected json, but instead found [{0}].";
				object[] args = {ContentType};
				throw NameResolver.CreateError(code, message, args);
			}

			if(ContentType != null)
				ContentType = null;
		}

		public static string WildcardReplacement = "%";
		public static int FirstIndex = 0;
		public static int DefaultStartIndex = 1;

		protected internal String DefaultEncoding = "utf-8";
		protected internal bool UseIndentation = true;
		protected internal string ContentType = null;
		protected internal string BasePath = "";

		internal static int[] HashSizes = {11, 23, 31, 43, 61, 83, 101, 127,
									149, 163, 181, 211, 233, 251, 271,
									293, 313, 347, 373, 401};

		/// <summary>
		/// Read by ThrowIfError; null means there is no error to report.
		/// </summary>
		public System.Exception ParseError;
	}
}
