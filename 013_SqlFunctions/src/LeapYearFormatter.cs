/*
 * Returns one of two caller-chosen strings (defaults "true" and "false"), depending on whether the
 * attribute value, read as a year number, is a leap year according to FlexibleDateTime.IsLeapYear.
 */
namespace SqlFunctions {

    internal class LeapYearFormatter : AttributeFormatterBase, IAttributeFormatter {

        override public string Evaluate(string value, string[] parameters) {
            string iftrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string iffalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // An empty or null value short-circuits to the false result before any parsing.
            if (Utilities.IsNullOrEmpty(value)) {
                return iffalse;
            }
            // A value that ParseIntOrDefault cannot read falls back to year 1 rather than failing.
            int year = Utilities.ParseIntOrDefault(value, 1);
            return FlexibleDateTime.IsLeapYear(year) ? iftrue : iffalse;
        }

        public string GetDocumentation() {
            return
              "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([ifleap][, ifnotleap])]' " +
              "desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'>" +
              "<ns prefix='Date'           name=http://formatters.example/formatters/date />" +
              "<input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  />" +
              "<input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' />" +
              "<output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' />" +
              "</mirorel:info>";
        }

    }

}
