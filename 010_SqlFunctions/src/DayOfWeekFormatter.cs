/*
 * Turns a date-like value into a weekday number, with Monday as 0 and Sunday as 6. An optional
 * input format is read from the first column, and any failure is rethrown as a LogException.
 */
using System;

namespace SqlFunctions {
	internal class DayOfWeekFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "([inputformat])]' "
				+ "desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'>"
				+ "<ns prefix='Date'           "
				+ "name=http://www.formatters.example/formatters/date />"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='The day of the week as an integer.' /></mirorel:info>";
			return s;
		}

		public override string Evaluate(string  valueString, string[] columns) {
			string ret;
			try {
				string inputFormat = null;
				// A null or empty columns array leaves the input format null rather than failing.
				if (columns != null && columns.Length > 0) {
					inputFormat = columns[0];
				}
				// StringUtil.b receives the text, FlexibleDateTime.Now() and the possibly null
				// input format.
				FlexibleDateTime date = StringUtil.b(valueString, FlexibleDateTime.Now(), inputFormat);
				// Subtracting one and wrapping -1 to 6 maps a GetDayOfWeek value of 1 to 6 and 2
				// to 0, so Monday is 0 only if GetDayOfWeek returns 2 for it.
				int dayIndex =  date.GetDayOfWeek() - 1;
				if (dayIndex < 0) {
					dayIndex = 6;
				}
				ret = StringUtil.Xv(dayIndex);
			} catch (Exception oEX) {
				throw new LogException(StringUtil.qu(this), StringUtil.qD(oEX));
			}
			return ret;
		}
	}
}
