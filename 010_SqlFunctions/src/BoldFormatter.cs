/*
 * Wraps the value in <b> and </b> tags and supplies an info string describing that output.
 */
namespace SqlFunctions {
	internal class BoldFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Renders the text represented by the attribute value in bold typeface.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<output desc='The text rendered in bold typeface.' /></mirorel:info>";
			return s;
		}
		public override string Evaluate(string valueString, string[] columns) {
			// For "Total" the result is "<b>Total</b>", and an empty value gives "<b></b>".
			// Columns are not read.
			string ret = "<b>" + valueString + "</b>";
			return ret;
		}
	}
}
