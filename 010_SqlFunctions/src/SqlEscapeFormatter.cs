/*
 * Turns a value into an SQL expression that joins quoted runs of ordinary characters with encoded
 * forms of tab, newline, carriage return, single quote and semicolon. A first column of "sqlite"
 * selects || with x'..' bytes instead of the default + with CHAR(n). A second column of "false"
 * drops the surrounding quotes. Evaluate tracks whether a quoted run is open as it scans the
 * value.
 */
using System;

namespace SqlFunctions {
	internal class SqlEscapeFormatter : FormatterBase, IPathResolver {
		/// <summary>
		/// Uppercase hex digits, indexed by a 4-bit value.
		/// </summary>
		private static char[] HEX_TABLE = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

		public new string GetFormatterInfo() {
			string str = "<mirorel:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'>"
				+ "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
				+ "<input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' />"
				+ "<output desc='An SQL-escaped version of the attribute value.'/></mirorel:info>";
			return str;
		}

		public override string Evaluate(string str, string[] columns) {
			int hashType = 0;
			if (columns != null && columns.Length > 0) {
				// The comparison lowercases the column first, so "SQLite" and "SQLITE" both select
				// the second style, and any other text keeps the default.
				if (columns[0].ToLower().Equals("sqlite")) {
					hashType = 1;
				}
			}

			bool useBorders = true;
			if (columns != null && columns.Length > 1) {
				if (columns[1].ToLower().Equals("false")) {
					useBorders = false;
				}
			}

			// An empty value gives an empty quoted literal, or nothing at all when quotes are
			// turned off.
			if (str.Length == 0)
				return (useBorders) ? "''" : "";

			string catSymbol = "";
			switch (hashType) {
				case 0: // SQL
					catSymbol = "+";
					break;
				case 1: // SQLite
					catSymbol = "||";
					break;
			}

			string output = "";
			bool insideString = false;
			for (int t = 0; t < str.Length; ++t) {
				char ch = str[t];
				// A special character closes any open quoted run, adds the joiner if output
				// already exists, then appends its encoded form. For "It's" in the default style
				// the result is 'It' + CHAR(39) + 's'.
				switch (ch) {
					case '\t':
					case '\n':
					case '\r':
					case '\'':
					case ';':
						if (insideString) {
							output += (useBorders) ? "' " : " ";
							insideString = false;
						}
						if (output.Length > 0) {
							output += catSymbol + " ";
						}
						output += this.Escape(ch, hashType) + " ";
						break;
					default:
						// An ordinary character opens a new quoted run only when none is open, so
						// consecutive ordinary characters share one literal.
						if (!insideString) {
							if (output.Length > 0) {
								output += catSymbol + " ";
							}
							if (useBorders) {
								output += "'";
							}
							insideString = true;
						}
						output += ch;
						break;
				}
			}
			// Closes the final quoted run if the value ended on an ordinary character.
			if (insideString && useBorders) {
				output += "'";
			}
			return output;
		}

		private string Escape(char ch, int hashType) {
			switch (hashType) {
				case 0:
					return "CHAR(" + (int)ch + ")";
				case 1:
					// The cast to byte keeps only the low 8 bits, which the two hex digits then
					// encode, so a tab, code 9, becomes x'09'.
					byte code = (byte)ch;
					return "x'" + HEX_TABLE[(code >> 4) & 15] + HEX_TABLE[code & 15] + "'";
			}
			return "";
		}
	}
}
