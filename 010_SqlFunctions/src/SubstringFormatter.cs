/*
 * Extracts part of a value from a start position in the first column and an optional length in the
 * second, clamping out-of-range numbers instead of failing. A LogException is raised only when no
 * column is given.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace SqlFunctions {
	internal class SubstringFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | substring(integer_index[, integer_length])]' "
				+ "desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<input name='index' desc='The zero-based index at which the substring starts.' required='true' />"
				+ "<input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/>"
				+ "<output desc='The substring.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			if (!(columns.Length >= 1)) {
				throw new LogException(StringUtil.qu(this), "You must set one parameter.");
			}
			string result;
			int start;
			// When StringUtil.Xh accepts the value, the result is "" before any column is parsed.
			if (StringUtil.Xh(valueString)) {
				result = "";
			} else {
				start = StringUtil.sv(columns[0], 0);
				// A negative start is clamped to 0. A start at or past the end gives "" instead of
				// an exception.
				if (start < 0) {
					start = 0;
				}
				if (start >= valueString.Length) {
					result = "";
				} else {
					int length = -1;
					if (columns.Length > 1) {
						// StringUtil.sv receives -1 as its default here, and a negative length
						// means "to the end of the string".
						length = StringUtil.sv(columns[1], -1);
					}
					if (length == 0) {
						result = "";
					} else {
						if (length < 0) {
							result = StringUtil2.d(valueString, start);
						} else {
							// length becomes an end position clamped to the string length. For
							// "abcdef" with start 2 and length 10 it is min(6, 12) = 6, which
							// StringUtil2.U then receives.
							length = Math.Min(valueString.Length, start + length);
							result = StringUtil2.U(valueString, start, length);
						}
					}
				}
			}
			return result;
		}
	}
}
