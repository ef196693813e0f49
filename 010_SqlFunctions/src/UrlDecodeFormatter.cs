/*
 * Returns the value passed through StringUtil.Xk and supplies an info string that describes the
 * output as URL-decoded.
 */
namespace SqlFunctions {
	internal class UrlDecodeFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | urldecode()]' "
				+ "desc='Converts the attribute value to a URL decoded string.'>"
				+ "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
				+ "<output desc='The result of URL decoding.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// Columns are not read.
			string ret = StringUtil.Xk(valueString);
			return ret;
		}
	}
}
