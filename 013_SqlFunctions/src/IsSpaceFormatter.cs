/*
 * Returns the first optional parameter (default "true") when the value consists only of white
 * space, and the second (default "false") otherwise.
 */
namespace SqlFunctions {

    internal class IsSpaceFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            string iftrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string iffalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // An empty or null value is not treated as white space, so "" yields the false result
            // even though it holds no other character.
            if (Utilities.IsNullOrEmpty(value)) {
                return iffalse;
            }
            // char.IsWhiteSpace accepts tabs and line breaks as well as spaces, so " \t" gives the
            // true result, while " a " stops at the a and gives the false one.
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                if (!char.IsWhiteSpace(c)) {
                    return iffalse;
                }
            }
            return iftrue;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' " +
              "desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, "+
              "false (or ifnotspace) otherwise.'>"+
              "<ns prefix=String         name=http://formatters.example/formatters/string />" +
              "<input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' />" +
              "<input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' />" +
              "<output desc='The string true/false or ifspace/ifnotspace as described.'/>" +
              "</mirorel:info>";
        }

    }

}
