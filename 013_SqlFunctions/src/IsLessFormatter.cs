/*
 * Compares the attribute value numerically against one required parameter and returns a
 * caller-chosen string for less-than or for not-less-than, with "true" and "false" as defaults;
 * LESSTHAN reuses it unchanged.
 */
namespace SqlFunctions {

    internal class IsLessFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
            }

            // Both sides go through ParseDoubleOrDefault with 0 as the fallback. Comparing "3"
            // with "5" returns parameters[1] or "true", and equal values such as "5" and "5" take
            // the not-less branch.
            double val = Utilities.ParseDoubleOrDefault(value, 0);
            double op  = Utilities.ParseDoubleOrDefault(parameters[0], 0);
            string iftrue = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            string iffalse = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

            return val < op ? iftrue : iffalse;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(value[, ifless][, ifnotless])]' " +
              "desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'>" +
              "<ns prefix=Math             name=http://formatters.example/formatters/math />" +
              "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" +
              "<input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  />" +
              "<input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' />" +
              "<output desc='The string true/false or ifless/ifnotless as described.'/>" +
              "</mirorel:info>";
        }

    }

}
