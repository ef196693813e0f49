/*
 * Wraps the value in <i> and </i> tags and supplies an info string describing that output.
 */
namespace SqlFunctions {
	internal class ItalicFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Renders the text represented by the attribute value in italics.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<output desc='The text rendered in italic typeface.' /></mirorel:info>";
			return s;
		}
		public override string Evaluate(string valueString, string[] columns) {
			// For "Note" the result is "<i>Note</i>", and an empty value gives "<i></i>". Columns
			// are not read.
			string ret = "<i>" + valueString + "</i>";
			return ret;
		}
	}
}
