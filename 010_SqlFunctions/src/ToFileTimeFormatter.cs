/*
 * Parses a date-like value, using an optional input format from the first column, and writes it
 * with the "file" format. Every failure is rethrown as a LogException.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace SqlFunctions {
	internal class ToFileTimeFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | tofiletime([inputformat])]' "
				+ "desc='Converts a valid datetime to a valid file time value.'>"
				+ "<ns prefix='Date'           "
				+ "name=http://www.formatters.example/formatters/date />"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='The datetime string converted to a valid file-time string.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string ret;
			try {
				string inputFormat = null;
				// A null or empty columns array leaves the input format null.
				if (columns != null && columns.Length > 0) {
					inputFormat = columns[0];
				}
				// StringUtil.b receives the text, FlexibleDateTime.Now() and the input format. The
				// output format is always "file".
				FlexibleDateTime date = StringUtil.b(valueString, FlexibleDateTime.Now(), inputFormat);
				ret = date.Format("file");
			} catch (Exception oEX) {
				throw new LogException(StringUtil.qu(this), StringUtil.qD(oEX));
			}
			return ret;
		}
	}
}
