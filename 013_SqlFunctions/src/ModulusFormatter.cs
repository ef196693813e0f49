/*
 * Returns the floating-point remainder of the attribute value divided by one required parameter,
 * formatted through Utilities.DoubleToString.
 */
using System;

namespace SqlFunctions {
    internal class ModulusFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
            }

            // The value falls back to 0 and the divisor to 1 when unreadable. C# % keeps the sign
            // of the dividend, so -7 % 3 gives -1 and 7.5 % 2 gives 1.5, while a divisor of 0
            // gives NaN before formatting.
            double val = Utilities.ParseDoubleOrDefault(value, 0);
            double op  = Utilities.ParseDoubleOrDefault(parameters[0], 1);
            string rv  = Utilities.DoubleToString(val % op);

            return rv;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(value)]' "+
              "desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'>"+
              "<ns prefix=Math             name=http://formatters.example/formatters/math />" +
              "<input name='value' desc='The number to divide the attribute value by.' required='true' />" +
              "<output desc='The modulus of the attribute value divided by the specified parameter.'/>" +
              "</mirorel:info>";
        }

    }

}
