/*
 * Escapes the attribute value through Utilities.EscapeSingleQuotes, passing it a flag that the
 * optional first parameter can switch on.
 */
namespace SqlFunctions {

    internal class JsEscapeFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            bool padWithQuotes = false;

            // Only a first parameter equal to "true", ignoring case, turns the flag on. "TRUE"
            // works, while "yes", "1" or no parameter at all leave it false.
            if (parameters != null && parameters.Length > 0 && "true".Equals(parameters[0].ToLower())) {
                padWithQuotes = true;
            }
            string rv = Utilities.EscapeSingleQuotes(value, padWithQuotes);
            return rv;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'>" +
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' />" +
              "<output desc='A JavaScript-escaped value.'/>" +
              "</mirorel:info>";
        }
    }

}
