/*
 * Returns the value passed through StringUtil.Xu and supplies an info string that describes the
 * output as a lowercase version.
 */
using System;

namespace SqlFunctions {
	internal class ToLowerFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | tolower()]' "
				+ "desc='Returns the string represented by the attribute value with all characters converted to lowercase.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<output desc='A lowercase version of the attribute value.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// Columns are not read, and nothing here catches failures.
			return StringUtil.Xu(valueString);
		}
	}
}
