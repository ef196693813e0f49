/*
 * Returns the square root of a numeric value and supplies an info string describing that output.
 * Columns are not read.
 */
using System;

namespace SqlFunctions {
	internal class SquareRootFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Returns the square root of the numeric attribute value.'>"
				+ "<ns prefix=Math             name=http://www.formatters.example/formatters/math />"
				+ "<output desc='The square root of the attribute value.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// StringUtil.sf receives the text and 0d. Math.Sqrt returns NaN for negative input,
			// and the result is passed to StringUtil.Xb.
			return StringUtil.Xb(Math.Sqrt(StringUtil.sf(valueString, 0d)));
		}
	}
}
