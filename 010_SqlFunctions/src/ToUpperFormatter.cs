/*
 * Returns the value passed through StringUtil.XS and supplies an info string that describes the
 * output as an uppercase version.
 */
using System;

namespace SqlFunctions {
	internal class ToUpperFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | toupper()]' "
				+ "desc='Returns the string represented by the attribute value with all characters converted to uppercase.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<output desc='An uppercase version of the attribute value.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// Columns are not read, and nothing here catches failures.
			return StringUtil.XS(valueString);
		}
	}
}
