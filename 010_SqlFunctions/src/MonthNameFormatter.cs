/*
 * Maps a month number from 1 to 12 onto its English name and passes any other value through
 * unchanged. Columns are not read.
 */
namespace SqlFunctions {
	internal class MonthNameFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Returns the name of the month for the numeric value specified by the attribute value.'>"
				+ "<ns prefix='Date'           "
				+ "name=http://www.formatters.example/formatters/date />"
				+ "<output desc='The name of the month.' /></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string[] monthNames = new string[]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
			// StringUtil.sv receives the text and 1, and the 1-based result is shifted to a
			// 0-based table index.
			int index = StringUtil.sv(valueString, 1);
			index--;
			string result;
			// A result of 13 from StringUtil.sv becomes index 12, which is outside the table, so
			// the original text is returned. A result of 3 gives "March".
			if (index < 0 || index >= monthNames.Length) {
				result = valueString;
			} else {
				result = monthNames[index];
			}
			return result;
		}
	}
}
