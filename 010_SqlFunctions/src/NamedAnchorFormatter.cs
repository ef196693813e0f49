/*
 * Builds an HTML named anchor, using the first column as the name attribute and the value as the
 * text, both HTML-encoded. It raises a LogException when no column is given.
 */
using System.Security;

namespace SqlFunctions {
	internal class NamedAnchorFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string info = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "(url)]' "
				+ "desc='Creates a named anchor.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<input name='url' desc='The location of the resource.' required='true' /> "
				+ "<output desc='The named anchor.' /></mirorel:info>";
			return info;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string result;
			if (!(columns.Length >= 1)) {
				throw new LogException(StringUtil.qu(this), "You must set one parameter.");
			}
			// ("Top", ["sec1"]) gives <a name="sec1">Top</a>. Quotes in the name become entities,
			// so they cannot end the attribute.
			result = "<a name=\"" + System.Net.WebUtility.HtmlEncode(columns[0]) + "\">" + System.Net.WebUtility.HtmlEncode(valueString) + ("</a>");
			return result;
		}
	}
}
