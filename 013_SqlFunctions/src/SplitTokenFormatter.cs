/*
 * Splits the attribute value on a delimiter and returns a single token chosen by a 1-based index,
 * where negative indexes count back from the end; LSPLIT uses it.
 */
using System;

namespace SqlFunctions {

    internal class SplitTokenFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 2) {
                throw new DetailedException(Utilities.GetTypeName(this), "You must set two parameters.");
            }

            // An unreadable index falls back to 1, the first token. An index of 0 or an empty
            // value returns "" before any split, and an empty delimiter parameter is replaced by a
            // single space.
            int index = Utilities.ParseIntOrDefault(parameters[1], 1);  // index starts at 1
            if (index == 0 || Utilities.IsNullOrEmpty(value)) {
                return "";
            }

            string delim = Utilities.IsNullOrEmpty(parameters[0]) ? " " : parameters[0];
            string[] tokens = Utilities.SplitStringOptions(value, false, delim);

            int length = tokens.Length;
            // If the split of "a,b,c" on "," yields a, b and c: index 2 becomes slot 1 and gives
            // "b", index -1 becomes 3 + -1 = 2 and gives "c", and indexes 4 or -4 fall outside and
            // return "".
            if (index >= 1 && index <= length) {
                index--;
            } else if (index < 0 && length + index >= 0) {
                index = length + index;
            } else {
                return "";
            }
            return tokens[index];
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter "+
              "and returns the token at the index specified by the second parameter; counts from the left.'>" +
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />" +
              "<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />" +
              "<output desc='The requested token.'/>" +
              "</mirorel:info>";
        }

    }

}
