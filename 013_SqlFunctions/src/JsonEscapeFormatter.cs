/*
 * Passes the attribute value straight to Utilities.EscapeJsonQuoted and returns its result
 * unchanged. Any parameters given to this formatter are ignored, and no null or empty check
 * happens here.
 */
namespace SqlFunctions {

    internal class JsonEscapeFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            string rv = Utilities.EscapeJsonQuoted(value);
            return rv;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'>" +
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<output desc='A JSON-escaped version of the attribute value.'/>" +
              "</mirorel:info>";
        }
    }

}
