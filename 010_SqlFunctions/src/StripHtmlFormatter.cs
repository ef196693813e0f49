/*
 * Removes bracketed tag text from a value by repeatedly cutting out the span from the first '<' to
 * the first '>'. Empty input is returned as is.
 */
using System;
using System.Security.Permissions;

namespace SqlFunctions {
	internal class StripHtmlFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | " + StringUtil.qu(this) + "()]' "
				+ "desc='Returns the string with any HTML markup removed.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<output desc='Returns the original string with any HTML markup removed.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string ret = valueString;
			if (valueString.Length > 0) {
				int start = ret.IndexOf('<');
				int end = ret.IndexOf('>');
				// After each rebuild both brackets are searched for again. The loop stops once
				// either bracket is missing or the first '>' comes before the first '<', so "a > b
				// <i>c</i>" is returned unchanged.
				while ((start >= 0) && (end >= 0) && (end > start)) {
					ret = StringUtil2.U(ret, 0, start) + StringUtil2.d(ret, end + 1);
					start = ret.IndexOf('<');
					end = ret.IndexOf('>');
				}
			}
			return ret;
		}
	}
}
