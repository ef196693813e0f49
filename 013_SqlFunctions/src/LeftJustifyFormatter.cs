/*
 * Pads the attribute value to a requested width with a fill character, on the right for a positive
 * width and on the left for a negative one; JUST and LJUST both use it.
 */
using System;

namespace SqlFunctions {

    internal class LeftJustifyFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            char fillChar = ' ';

            // The width parameter is required. The optional second parameter supplies the fill
            // character, and only its first character is used, so "-*" pads with '-'.
            if (parameters.Length < 1) {
                throw new DetailedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }
            if (parameters.Length > 1) {
                fillChar = parameters[1][0];
            }

            // An unreadable width falls back to 0, which leaves the value unchanged.
            int width = Utilities.ParseIntOrDefault(parameters[0], 0);

            int absWidth = Math.Abs(width);

            // The absolute width is compared with the length, so a value already at or beyond the
            // width comes back untouched. For "ab" with width 5 and fill '*' the result is
            // "ab***"; with width -5 it is "***ab".
            if (value.Length < absWidth) {
                // pad the string
                int n = absWidth - value.Length;
                string pad = "";
                for (int i = 0; i < n; i++) {
                    pad += fillChar;
                }
                if (width >= 0) {
                    return value + pad;
                } else {
                    return pad + value;
                }
            }
            return value;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. "+
              "Padding is done using the fillchar specified by the second parameter.'>" +
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<input name='width'     desc='The total width of the output string.' required='true'/>" +
              "<input name='character' desc='The optional character used for padding. The default is a space.' default=' ' />" +
              "<output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>" +
              "</mirorel:info>";
        }

    }

}
