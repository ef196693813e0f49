/*
 * Builds an HTML mailto link from an address in the first column and an optional subject in the
 * second, with the value as the link text. It raises a LogException when no column is given.
 */
namespace SqlFunctions {
	internal class MailToFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "(email[, subject])]' "
				+ "desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<input name='email' desc='The email address of the recipient.' required='true' />"
				+ "<input name='subject' desc='The optional default subject to use for the email.' />"
				+ "<output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string targetUrl;
			// Any column beyond the second is ignored.
			bool hasParameter = columns.Length >= 1;
			if (!hasParameter) {
				throw new LogException(StringUtil.qu(this), "You must set at least one parameter.");
			}
			if (columns.Length > 1) {
				targetUrl = "<a href=\"mailto:" + System.Net.WebUtility.HtmlEncode(columns[0].ToString()) + "?subject=" + System.Uri.EscapeDataString(columns[1].ToString()) + "\">" + System.Net.WebUtility.HtmlEncode(valueString) + ("</a>");
			} else {
				targetUrl ="<a href=\"mailto:" + System.Net.WebUtility.HtmlEncode(columns[0]) + "\">" + System.Net.WebUtility.HtmlEncode(valueString) + "</a>";
			}
			return targetUrl;
		}
	}
}
