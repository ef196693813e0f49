/*
 * Returns the current time, written through FormatInvariant with the flag true, using an optional
 * format from the first column. Unlike the other formatters here, it derives from
 * SystemFormatterBase.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace SqlFunctions {
	internal class UtcNowFormatter : SystemFormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			// The title lowercases the text returned by StringUtil.qu(this).
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this).ToLower() + "([outputformat])]' "
				+ "desc='Returns the current system UTC date and time.'>"
				+ "<ns prefix='Date'           "
				+ "name=http://www.formatters.example/formatters/date />"
				+ "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' />"
				+ "<output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			// The attribute value is not read. The format is the first column, or null when the
			// columns are null or empty.
			string ret = FlexibleDateTime.Now().FormatInvariant((columns != null && columns.Length > 0) ? columns[0] : null, true);
			{
				return ret;
			}
		}
	}
}
