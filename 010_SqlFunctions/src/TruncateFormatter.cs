/*
 * Shortens a value to the character count in the first column and raises a LogException when no
 * column is given.
 */
using System;

namespace SqlFunctions {
	internal class TruncateFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | truncate(integer_count)]' "
				+ "desc='Truncates the attribute value to the number of characters specified by the parameter.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<input name='count' desc='The number of characters in the resulting string.' required='true' />"
				+ "<output desc='The truncated string.'/></mirorel:info>";
			return s;
		}
		public override string Evaluate(string valueString, string[] columns) {
			if (!(columns.Length >= 1)) {
				throw new LogException(StringUtil.qu(this), "You must set one parameter.");
			}
			// StringUtil.sv receives the column and 1.
			int count = StringUtil.sv(columns[0], 1);
			string truncVal;
			// A negative count, or a value no longer than the count, comes back unchanged.
			// "abcdef" with count 3 goes to StringUtil2.U with 0 and 3.
			if (count < 0 || valueString.Length <= count) {
				truncVal = valueString;
			} else {
				truncVal = StringUtil2.U(valueString, 0, count);
			}
			return truncVal;
		}
	}
}
