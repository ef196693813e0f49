/*
 * Keeps only the ASCII letters and digits of a value and supplies an info string describing the
 * formatter's title, namespace and output. The result is built one character at a time.
 */
using System;
using System.Security.Permissions;

namespace SqlFunctions {
	internal class AlphanumericFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string info = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Returns only the alphanumeric characters in a string.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<output desc='An alphanumeric string.'/></mirorel:info>";
			return info;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string ret = "";
			char[] chars = valueString.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				char ch = chars[i];
				// A character survives only if it falls in a-z, A-Z or 0-9, so "Ab-1 é" gives
				// "Ab1", and a value with none of these gives "".
				if ((ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z') && (ch < '0' || ch > '9')) {
					continue;
				}
				ret += ch;
			}
			return ret;
		}
	}
}
