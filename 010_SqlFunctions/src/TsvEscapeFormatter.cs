/*
 * Returns the value passed through StringUtil.qT and supplies an info string that describes the
 * output as a TSV-escaped single-line string.
 */
using System;

namespace SqlFunctions {
	internal class TsvEscapeFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | tsvescape()]' "
				+ "desc='Converts the attribute value to a TSV-escaped, single-line string.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<output desc='A TSV-escaped version of the attribute value.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// Columns are not read.
			return StringUtil.qT(valueString);
		}
	}
}
