/*
 * Builds an HTML anchor whose href is the first column and whose text is the value, both
 * HTML-encoded. It raises a LogException when no column is given.
 */
namespace SqlFunctions {
	internal class HyperlinkFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "(url)]' "
				+ "desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<input name='url' desc='The location of the resource.' required='true' /> "
				+ "<output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string result;
			// Only the first column is used, and any extra columns are ignored.
			bool hasParameter = columns.Length >= 1;
			if (!hasParameter) {
				throw new LogException(StringUtil.qu(this), "You must set one parameter.");
			}
			// HtmlEncode turns quotes, ampersands and angle brackets into entities, so ("Home",
			// ["/x?a=1&b=2"]) gives <a href="/x?a=1&amp;b=2">Home</a>.
			result ="<a href=\"" + System.Net.WebUtility.HtmlEncode(columns[0]) + "\">" + System.Net.WebUtility.HtmlEncode(valueString) + "</a>";
			return result;
		}
	}
}
