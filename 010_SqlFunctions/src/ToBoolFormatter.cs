/*
 * Maps a value to one of two strings taken from a comma-separated pair in the first column,
 * defaulting to "false,true". The false text comes first. Any failure, including a malformed pair,
 * is rethrown as a LogException.
 */
using System;

namespace SqlFunctions {
	internal class ToBoolFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | tobool([outputformat])]' "
				+ "desc='Returns the boolean as a string specified by the parameter outputformat.'>"
				+ "<input name='outputformat' desc='The output format specifier. <false value>,<true value> . e.g. yes,no" +
				"<output desc='The boolean value of the attribute formatted as specified.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string ret;
			try {
				string outputFormat = "false,true";
				// A null or empty columns array keeps the default pair.
				if (columns != null) {
					if (columns.Length > 0) {
						outputFormat = columns[0];
					} else {
						outputFormat = "false,true";
					}
				}
				// StringUtil.su receives the text and false, and its result chooses the part.
				bool value = StringUtil.su(valueString, false);
				string[] parts = outputFormat.Split(',');
				// Only the first two parts are used, each trimmed. With "no, yes" a true result
				// gives "yes", while a pair without a comma raises an error that the catch wraps
				// again.
				if (!(parts.Length >= 2)) {
					throw new LogException(StringUtil.qu(this), "The outputformat argument of tobool must be a comma separated string of <false value>,<true value>");
				}
				ret = (value) ? parts[1].Trim() : parts[0].Trim();
			} catch (Exception oEX) {
				throw new LogException(StringUtil.qu(this), StringUtil.qD(oEX));
			}
			return ret;
		}
	}
}
