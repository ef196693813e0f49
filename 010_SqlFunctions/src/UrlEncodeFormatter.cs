/*
 * Returns the value passed through StringUtil.XI and supplies an info string that describes the
 * output as URL-encoded.
 */
namespace SqlFunctions {
	internal class UrlEncodeFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | urlencode()]' "
				+ "desc='Converts the attribute value to a URL encoded string.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<output desc='The result of URL encoding.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// Columns are not read.
			string ret = StringUtil.XI(valueString);
			return ret;
		}
	}
}
