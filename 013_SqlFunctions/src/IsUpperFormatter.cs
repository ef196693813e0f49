/*
 * Returns the first optional parameter (default "true") when every character of the value is
 * uppercase, and the second (default "false") otherwise.
 */
using System;

namespace SqlFunctions {

    internal class IsUpperFormatter : AttributeFormatterBase, IAttributeFormatter {

		override public string Evaluate(string value, string[] parameters) {
			string iftrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
			string iffalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

			// A null or empty value short-circuits to the false result before the scan.
			if (Utilities.IsNullOrEmpty(value)) {
				return iffalse;
			}
			// Any character that char.IsUpper rejects ends the scan, digits and spaces included:
			// "ABC" gives the true result, while "AB1" and "A B" give the false one.
			for (int i = 0; i < value.Length; i++) {
			char c = value[i];
				if (!char.IsUpper(c)) {
					return iffalse;
				}
			}
			return iftrue;
		}

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'" +
              "desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'>" +
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' />" +
              "<input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' />" +
              "<output desc='The string true/false or ifupper/ifnotupper as described.'/>" +
              "</mirorel:info>";
        }

    }

}
