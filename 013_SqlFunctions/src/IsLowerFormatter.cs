/*
 * Returns the first optional parameter (default "true") when every character of the value is
 * lowercase, and the second (default "false") otherwise.
 */
using System;

namespace SqlFunctions {

    internal class IsLowerFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            string iftrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string iffalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // A null or empty value counts as not lowercase, so the loop below never runs on an
            // empty string.
            if (Utilities.IsNullOrEmpty(value)) {
                return iffalse;
            }
            // Any character that char.IsLower rejects ends the scan, including digits, spaces and
            // punctuation: "abc" gives the true result, while "ab c" and "abc1" give the false
            // one.
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                if (!char.IsLower(c)) {
                    return iffalse;
                }
            }
            return iftrue;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | islower([iflower][, ifnotlower])]'" +
              "desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'>" +
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' />" +
              "<input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' />" +
              "<output desc='The string true/false or iflower/ifnotlower as described.'/>" +
              "</mirorel:info>";
        }

    }

}
