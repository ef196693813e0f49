/*
 * Tests whether the value begins with the text in the first column and returns one of two strings.
 * These default to "true" and "false" and can be replaced by the second and third columns. A
 * LogException is raised when no column is given.
 */
using System;

namespace SqlFunctions {
	internal class StartsWithFormatter : FormatterBase, IPathResolver {
		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' "
				+ "desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<input name='substring' desc='The string expected at the begining.' required='true' />"
				+ "<input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' />"
				+ "<input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' />"
				+ "<output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			if (!(columns.Length >= 1)) {
				throw new LogException(StringUtil.qu(this), "You must set one parameter.");
			}
			// ("abc", ["ab"]) gives "true", and ("abc", ["x", "yes", "no"]) gives "no". A second
			// column alone changes only the true result.
			string trueString = (columns != null && columns.Length > 1) ? columns[1] : "true";
			string falseString = (columns != null && columns.Length > 2) ? columns[2] : "false";
			// String.StartsWith with a single string argument compares using the current culture,
			// and an empty first column always matches.
			return (valueString.StartsWith(columns[0])) ? trueString : falseString;
		}
	}
}
