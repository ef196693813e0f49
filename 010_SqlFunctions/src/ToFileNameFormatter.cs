/*
 * Makes a value usable as a file name. Listed characters become underscores, the length is limited
 * to 255, and the result is lowercased. Null is returned as null.
 */
using System;
using System.Security.Permissions;

namespace SqlFunctions {
	internal class ToFileNameFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'>" +
				"<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
				"<output desc='A valid file name.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			string tempString = valueString;
			// The array holds the double quote and eight more characters given by code. Any of
			// them in the value is replaced with an underscore.
			char[] invalidChars = new char[]{'\"', Convert.ToChar(58), Convert.ToChar(47), Convert.ToChar(42), Convert.ToChar(60), Convert.ToChar(62), Convert.ToChar(63), Convert.ToChar(92), Convert.ToChar(124)};
			if (tempString == null) {
				return null;
			} else if (tempString.Replace(".", "") == "") {
				string s = "";
				for (int i = 0; i < tempString.Length; i++) {
					s = s + "_";
				}
				return s;
			} else {
				// Values longer than 255 characters go through StringUtil2.U with 0 and 255 before
				// the scan.
				if (tempString.Length > 255) {
					tempString = StringUtil2.U(tempString, 0, 255);
				}
				string result = "";
				int j = 0;
				for (int i = 0; i < tempString.Length; i++) {
					// j reaches the array length only when no character matched, which is what the
					// test below checks.
					for (j = 0; j < invalidChars.Length; j++) {
						if (tempString[i] == invalidChars[j]) {
							break;
						}
					}
					if (j != invalidChars.Length) {
						result += "_";
					} else {
						result = result + tempString[i];
					}
				}
				// Lowercasing happens after replacement, so "Report?.TXT" gives "report_.txt".
				return result.ToLower();
			}
		}
	}
}
