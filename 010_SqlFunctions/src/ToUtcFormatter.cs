/*
 * Parses a date-like value and writes it through FormatInvariant with the flag true. The output
 * format comes from the first column and the input format from the second. Every failure is
 * rethrown as a LogException.
 */
using System;

namespace SqlFunctions {
	internal class ToUtcFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | toutc([outputformat][, inputformat])]' "
				+ "desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'>"
				+ "<ns prefix='Date'           "
				+ "name=http://www.formatters.example/formatters/date />"
				+ "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' />"
				+ "<output desc='The date converted to UTC and formatted as specified.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string ret;
			try {
				string outputFormat = null;
				string inputFormat = null;
				// With a null columns array both formats stay null.
				if (columns != null) {
					if (columns.Length > 0) {
						outputFormat = columns[0];
					}
					if (columns.Length > 1) {
						inputFormat = columns[1];
					}
					// When StringUtil.Xh accepts the output format, the input format takes its
					// place.
					if (StringUtil.Xh(outputFormat)) {
						outputFormat = inputFormat;
					}
				}
				// StringUtil.b receives the text, FlexibleDateTime.Now() and the possibly null
				// input format.
				FlexibleDateTime date = StringUtil.b(valueString, FlexibleDateTime.Now(), inputFormat);
				// Unlike the plain date formatter, this calls FormatInvariant and passes true, and
				// the info text ties that call to UTC conversion.
				ret = date.FormatInvariant(outputFormat, true);
			} catch (Exception oEX) {
				throw new LogException(StringUtil.qu(this), StringUtil.qD(oEX));
			}
			return ret;
		}
	}
}
