/*
 * Keeps only the ASCII letters of a value, dropping digits and every other character, and supplies
 * an info string describing that output.
 */
using System;

namespace SqlFunctions {
	internal class LettersOnlyFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info title='[rss:attr | " + StringUtil.qu(this) + "()]' desc='Returns only the letters in a string.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<output desc='A string of letters.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string ret = "";
			char[] chars = valueString.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				char ch = chars[i];
				// Only a-z and A-Z pass, so "R2-D2 é" gives "RD", and a value without letters
				// gives "".
				if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')) {
					ret += ch;
				}
			}
			return ret;
		}
	}
}
