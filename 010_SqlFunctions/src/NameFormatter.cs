/*
 * Builds a key from the part of a path that starts just past its final '/'. When stripping is
 * asked for and that part equals the wildcard, the path is cut back at that slash and the key is
 * taken from the new final '/' instead, with separator plus "child" appended when appendChild is
 * set. BuildKey and BuildKeyWithFlag only supply defaults for BuildKeyCore.
 */
using System;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal class NameFormatter
	{
		public static string Wildcard = "%";
		public static string BuildKey(string path, string separator, bool stripWildcard)
		{
			string key = BuildKeyWithFlag(path, separator, stripWildcard, false);
			return key;
		}

		public static string BuildKeyWithFlag(string path, string separator, bool stripWildcard, bool appendChild)
		{
			string key = BuildKeyCore(path, separator, stripWildcard, appendChild, Wildcard);
			return key;
		}

		public static string BuildKeyCore(string path, string separator, bool stripWildcard, bool appendChild, string wildcard)
		{
			// With no slash, LastIndexOf gives -1, so position + 1 starts at 0.
			int position = path.LastIndexOf('/');
			string last = StringUtil2.d(path, position + 1);
			if (stripWildcard && last.Equals(wildcard))
			{
				path = StringUtil2.U(path, 0, position);
				position = path.LastIndexOf('/');
				last = StringUtil2.d(path, position + 1);
				if (appendChild)
				{
					last = last + separator + "child";
				}
			}
			string key = last;
			return key;
		}
	}
}
