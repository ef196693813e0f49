/*
 * Returns the value passed through StringUtil.nI and supplies an info string that describes the
 * result as trimmed of leading white space.
 */
using System;

namespace SqlFunctions {
	internal class TrimStartFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Trims leading white space from an attribute.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<output desc='The trimmed string.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// Columns are not read.
			return StringUtil.nI(valueString);
		}
	}
}
